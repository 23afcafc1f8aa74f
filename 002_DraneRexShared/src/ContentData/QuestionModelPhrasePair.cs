/*
 * Holds a pair of raw phrases, A and B, with a group number, and derives written and pronounced
 * forms of each through ContentHelper. The written form of B serves as the pair's unique key and
 * the written form of A as its match key. The joined forms put A before B, either as one written
 * string or as a spoken string built from each slash-separated variant of A.
 */
using DraneRex.Shared.Helpers;
using System;

namespace DraneRex.Shared.ContentData
{
    public class QuestionModelPhrasePair
    {
        public string wordA { get; set; } = String.Empty;
        public string wordB { get; set; } = String.Empty;
        public int group { get; set; } = -1;


        public string UniquePairKey { get { return BPhraseAsWritten; } }

        public string MatchKey { get { return APhraseAsWritten; } }

        public string APhraseAsWritten
        {
            get { return ContentHelper.SetWithoutPronunciation(wordA); }
        }

        public string APhraseAsPronounced
        {
            get { return ContentHelper.SetWithPronunciation(wordA); }
        }

        public string BPhraseAsWritten
        {
            get { return ContentHelper.SetWithoutPronunciation(wordB); }
        }

        public string BPhraseAsPronounced
        {
            get { return ContentHelper.SetWithPronunciation(wordB); }
        }


        public string JoinedPhrasesAsWritten
        {
            get { return _GetMergedText(APhraseAsWritten, BPhraseAsWritten); }
        }

        private string _GetMergedText(string s1, string s2)
        {
            // B must be non-empty, because Substring(0, 1) throws on an empty string. A B that
            // starts with an apostrophe is attached to A with no space. Ellipsis marks are then
            // removed and double spaces collapsed, e.g. A "go" with B "... home" gives "go ...
            // home" and then "go home".
            return ((s2.Substring(0, 1) == "'") ? s1 + s2 : s1 + " " + s2).Replace("... ", "").Replace("...", "").Replace("  ", " ");
        }




        public string GetJoinedPhrasesAsPronounced(string categoryIsSpoken)
        {
            // Null or "YES" marks the category as spoken. Each token that StringHelper.TokenSplit
            // yields from pronounced A for '/' is followed by pronounced B, and the tokens are
            // joined with ", ". If the tokens are "he" and "she" and B is "runs", the result is
            // "he runs, she runs". "NO" returns pronounced B alone, and any other value returns an
            // empty string.
            if (categoryIsSpoken == null || categoryIsSpoken == "YES")
            {
                string output = "";
                var PossibleA = APhraseAsPronounced;
                string[] parts = StringHelper.TokenSplit(PossibleA, '/');
                for (int N = 0; N < parts.Length; N++)
                {
                    output += (N > 0 ? ", " + parts[N] + " " + BPhraseAsPronounced : parts[N] + " " + BPhraseAsPronounced);
                }
                return output;
            }
            else if (categoryIsSpoken != null && categoryIsSpoken == "NO")
            {
                return (BPhraseAsPronounced);
            }
            else { return ""; }
        }
    }
}
