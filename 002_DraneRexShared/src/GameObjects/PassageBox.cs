/*
 * Two plain data holders: GapFillLineInfo keeps one line's text, its left substrings, a target
 * flag and an icon string, and PassageBoxDimensionsConfig keeps three layout floats set by its
 * constructor.
 */
using System.Collections.Generic;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;

namespace DraneRex.Shared.GameObjects
{
	public class GapFillLineInfo
	{
		/// <summary>
		/// Starts as an empty list so entries can be added without a null check.
		/// </summary>
		public List<string> LeftSubstringList = new List<string>();
		public string LineText = "";
		public bool ContainsTheTarget;
		public string Icon;
	}

	public class PassageBoxDimensionsConfig
	{
		public PassageBoxDimensionsConfig(float posTextsY, float lineGap, float initialBlankCardHeight)
		{
			this.PosTextsY = posTextsY;
			this.LineGap = lineGap;
			this.InitialBlankCardHeight = initialBlankCardHeight;
		}

		public float PosTextsY { get; set; }
		public float LineGap { get; set; }
		public float InitialBlankCardHeight { get; set; }
	}
}
