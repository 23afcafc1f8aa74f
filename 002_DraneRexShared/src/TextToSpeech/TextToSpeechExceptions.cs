using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DraneRex.Shared.TextToSpeech
{
	/// <summary>
	/// Rewrites display text into spellings that speech engines pronounce as intended. The text
	/// shown to the user is unaffected.
	/// </summary>
	public static class TextToSpeechExceptions
	{
		static Dictionary<string, string> ExactMatchExceptions = new Dictionary<string, string>
		{
			{ "I", "i" },
			{ "A", "a" }
		};
		static Dictionary<string, string> generalPhraseExceptions = new Dictionary<string, string>
		{
			{ "Is that", "Is, that" },
			{ "...", "" }
		};
		static Dictionary<string, string> generalWordExceptions = new Dictionary<string, string>
		{
			{ "uses", "yuzes" }, // yuuz = multi-line, problem seems to occur with lower letters too !!
			{ "reading", "reeding" },
			{ "Reading", "reeding" },
			{ "present", "prezent" }, // problem with British TTS
			{ "Monday", "Munday" }, // also a problem with British TTS
			{ "sauna", "sorner" }, // Android does strange representation of the special character inical sauna.
			{ "ostriches", "ostrages" },
			{ "ostrich", "ostrage" },
			{ "OK", "okay" },
			{ "putting", "put ing" }, // pronounced "putt ing" incorrectly
			{ "their", "there" }, // because the TTS sometimes incorrectly pronounces this word I prefer the text is change. I am not so worried about changing their to there.. the word I need to keep the pronunciation correct for.
			{ "CDs", "sea Ds" }, // pronounces CDs as Cards
			{ "So", "Sew" }, // pronounces sew does home
			{ "UFO", "U F O" }, // pronounces as one word
			{ "Flies", "Flys" }, // pronounces as fleas
			{ "US", "U S" }, //sounds a capital "bub" after us
			{ "They're", "There" }, // pronounces they rel
			{ "they're", "there" }, // pronounces they rel
			{ "not", "knot" }, // pronounce note as not
			{ "we'd", "weed" },
			{ "We'd", "weed" }
		};

		const string wordStart = @"\b(";
		const string wordEnd   =  @")\b";
		const string doublespace = "  ";
		const string singlespace = " ";

		public static string FixIssuesWithTtsEngine(string s)
		{
			// Order matters: whole-string match, then single words, then phrases, then collapsing
			// spaces that the earlier passes may leave.
			s = s.Trim();

			s = _FilterExactMatches(s);
			s = _FilterIndividualWords(s);
			s = _FilterPhrases(s);
			s = _FilterRepeatedCharacters(s);
			return s;
		}

		static string _FilterExactMatches(string s)
		{
			if (ExactMatchExceptions.ContainsKey(s))
			{
				// The whole string is replaced by its mapped value.
				s = s.Replace(s, ExactMatchExceptions[s]);
			}

			return s;
		}

		static string _FilterPhrases(string s)
		{
			foreach (KeyValuePair<string, string> x in generalPhraseExceptions)
			{
				// Plain substring replacement with no word boundaries, so "..." is removed
				// wherever it appears.
				s = s.Replace(x.Key, x.Value);
			}

			return s;
		}

		static string _FilterIndividualWords(string s)
		{
			foreach (KeyValuePair<string, string> x in generalWordExceptions)
			{
				// Cheap case-sensitive pre-check. The regex then replaces whole words only, so
				// "not" leaves "nothing" untouched and "Not" is not matched.
				if (s.Contains(x.Key))
				{
					// Keys become regex text as they stand, so a new key must not contain regex
					// special characters.
					string pattern = wordStart + x.Key + wordEnd;
					s = Regex.Replace(s, pattern, x.Value);
				}
			}
			return s;
		}

		static string _FilterRepeatedCharacters(string s)
		{
			// Fix an artifact where double white chars stop the next display
			// item displaying but the caption is created.
			while (s.Contains(doublespace))
			{ 
				// A single pass is not enough: four spaces become two, which need a second pass to
				// become one.
				s = s.Replace(doublespace, singlespace);
			}

			return s;
		}
	}
}
