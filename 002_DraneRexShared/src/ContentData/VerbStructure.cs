/*
 * Holds one verb structure pattern as plain strings: tense category, sentence type, polarity,
 * contraction, adverb and open or closed choices, plus phrase codes to prepend, insert or append.
 * It has no logic and is internal to its assembly.
 */
using System;

using DraneRex.Shared.Helpers;
using DraneRex.Shared.ViewModels;
using DraneRex.Shared.Models;

#pragma warning disable CS1998 // Async method lacks 'await' operators and will run synchronously

namespace DraneRex.Shared.ContentData
{
	class VerbStructure
	{
		public string TenseCategory { get; set; }
		public string SentenceType { get; set; }
		public string WithAdverbs { get; set; }
		public string PosNeg { get; set; }
		public string Contraction { get; set; }
		public string PrependString { get; set; }
		public string PhraseCodes { get; set; }
		public string InsertPhraseCodesRef { get; set; }
		public string AppendPhraseCodes { get; set; }
		public string OpenOrClosed { get; set; }
	}
}
