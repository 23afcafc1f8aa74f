/*
 * UnitData carries one row of the UNITS table. It turns its string columns into enum values:
 * unknown strings fall back to a default, and false-option words are parsed from a key:word list.
 * UnitDataManager builds SQL over UNITS for a range of ids or a single id. It keeps one static
 * cached unit, which is used and replaced only when a caller asks for a cached read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using DraneRex.Shared.Helpers;
using DraneRex.Shared.ViewModels;
using DraneRex.Shared.Models;

#pragma warning disable CS1998 // Async method lacks 'await' operators and will run synchronously

namespace DraneRex.Shared.ContentData
{
	public class UnitData
	{
        // loaded from Database
        public int ChapterId { get; set; }
		public int UnitId { get; set; }
		public int UnitOrder { get; set; }

		public string UnitKey { get; set; }
		public string UnitTitle { get; set; }
		public string TitleTransKeys { get; set; }

		public bool IsChallenge { get; set; }
		public bool IsListening { get; set; }
		public bool IsOptional { get; set; }

		public int StreakRequired { get; set; }
		public string TutorialMain { get; set; }
        public int? TutorialHints { get; set; }
		/// <summary>
		/// Maps the GameType column. Null or unrecognised strings give SMASH, so a typo in the data
		/// silently plays as SMASH.
		/// </summary>
		public GameLoopType GameLoop
		{
			get {
                GameLoopType gType;
                switch (GameType) {
                    case "SMASH": gType = GameLoopType.SMASH; break;
                    case "LINK": gType = GameLoopType.LINK; break;
                    case "CORRECT": gType = GameLoopType.CORRECT; break;
                    case "PHRASE_PAIRS": gType = GameLoopType.PHRASE_PAIRS; break;
                    case "LISTEN_AND_LINK": gType = GameLoopType.LISTEN_AND_LINK; break;
                    case "GAP_FILL": gType = GameLoopType.GAP_FILL; break;
                    case "QA_GAP_FILL": gType = GameLoopType.QA_GAP_FILL; break;
                    case "VOCAB_MATCH": gType = GameLoopType.VOCAB_MATCH; break;
                    case "VOCAB_GROW": gType = GameLoopType.VOCAB_GROW; break;
                    default: gType = GameLoopType.SMASH; break;
                }
                return gType;
            }
		}
		public string GameType { get; set; }
		public GameFamilyType GameFamily
		{
			// Only a DataSource of exactly "PHRASE_PAIRS_DATA" gives WORD_MATCH; every other
			// value, null included, gives GRAMMAR_SENTENCE.
			get { return (DataSource == "PHRASE_PAIRS_DATA") ? GameFamilyType.WORD_MATCH : GameFamilyType.GRAMMAR_SENTENCE; }
		}
		public string DataSource { get; set; }
		public string IntroItems { get; set; }
		public string SubUnitReferences { get; set; }

		public string ConversationType { get; set; }
		public string TenseKeys { get; set; }
		public string SentenceTypeQ { get; set; }
		public string SentenceTypeA { get; set; }
		public string PosNeg { get; set; }
		public string ContractedPos { get; set; }
		public string ContractedNeg { get; set; }
		public string WithAdverbs { get; set; }
		public string FalseTenseKeys { get; set; }
		public string FalseOptionPhraseCodes { get; set; }
		public string SpecifiedOptionString { get; set; }
		public string ObjectsAsOptions { get; set; }

        /// <summary>
        /// SpecifiedOptionString is a ';' list of key:word pairs, and the first pair whose key
        /// equals phraseKey wins. With "A:cat;B:dog" and 'B', the result is "dog". No match or a
        /// null string gives an empty string.
        /// </summary>
        public string GetSpecifiedFalseOptionWord(char phraseKey)
        {
            if (SpecifiedOptionString != null)
            {
                string[] optionPhraseKeys = StringHelper.TokenSplit(SpecifiedOptionString, ';', StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < optionPhraseKeys.Length; i++)
                {
                    string[] s = StringHelper.TokenSplit(optionPhraseKeys[i], ':', StringSplitOptions.RemoveEmptyEntries);
                    if (s.Length > 0 && s[0] == phraseKey.ToString())
                    {
                        return s[1];
                    }
                }
                return string.Empty;
            }
            else
            {
                return string.Empty;
            }
        }

		public string CategoryIsSpoken { get; set; }
		/// <summary>
		/// Null or unrecognised conversation types fall back to a single-sentence conversation.
		/// </summary>
		public Conversation TypeOfConversation
		{
			get {
				switch(ConversationType)
				{
					case "QA": return Conversation.QA;
					case "QAQA": return Conversation.QAQA;
					case "S": return Conversation.S;
					case "SS": return Conversation.SS;
					case "SSSS": return Conversation.SSSS;
					default:return Conversation.S;
				}
			}
		}

		// Not loaded from Database -- dyanmic/runtime only
		public bool IsDataCurrentlyBeingUsedForListening { get; set; }
		public bool IsDataCurrentlyBeingUsedForReview { get; set; }
		public List<RawSentenceData> SentenceData { get; set; }

		/// <summary>
		/// Defaults to 2 for every new instance; database rows that do not set it keep that value.
		/// </summary>
		public int NumFalseOptions { get; set; } = 2;
	}

	public static class UnitDataManager
	{
		/// <summary>
		/// Holds the last unit loaded with getAsCached true. Uncached reads neither consult nor
		/// replace it.
		/// </summary>
		private static UnitData currentUnitData { get; set; }


		/// <summary>
		/// Both ends are inclusive: 3 and 5 give "Select * From [UNITS] Where (UnitId = '3' Or
		/// UnitId = '4' Or UnitId = '5')".
		/// </summary>
		public static async Task<List<UnitData>> GetUnitListAsync(int unitStartIndex, int unitEndIndex)
		{
			string _QUERY_RANGE = "Select * From [UNITS] Where (";
			for (int i = unitStartIndex; i <= unitEndIndex; i++)
			{
				// build selection string
				_QUERY_RANGE += "UnitId = '" + i + "'";
				_QUERY_RANGE += (i < unitEndIndex) ? " Or " : ")";
			}

			List<UnitData> tutorialContentLine = await DatabaseManager.GetFromDatabaseAsync<UnitData>(DataBaseType.CONTENT_DATA, _QUERY_RANGE);
			return tutorialContentLine;
		}

		/// <summary>
		/// Returns the cached unit only when getAsCached is true and its id, as a string, equals
		/// unitId. A cached read of another id queries the database and replaces the cache.
		/// </summary>
		public static async Task<UnitData> GetUnitDataAsync(string unitId, bool getAsCached = false)
		{
			if (currentUnitData != null)
			{
				if (getAsCached)
				{
					if (currentUnitData.UnitId.ToString() == unitId) return currentUnitData;
				}
			}
			
			// Quotes in unitId are doubled so the id cannot end the SQL string literal.
			string _QUERY_SINGLE = "Select * From [UNITS] Where UnitId='" + unitId?.Replace("'", "''") + "'";

			if (getAsCached)
			{
				currentUnitData = (await DatabaseManager.GetFromDatabaseAsync<UnitData>(DataBaseType.CONTENT_DATA, _QUERY_SINGLE))[0];
				return currentUnitData;
			}

			return (await DatabaseManager.GetFromDatabaseAsync<UnitData>(DataBaseType.CONTENT_DATA, _QUERY_SINGLE))[0];
		}
	}
}
