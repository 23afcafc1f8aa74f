using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using System.Text.RegularExpressions;
using DraneRex.Shared.Helpers;

namespace DraneRex.Shared.ContentData
{
    public static class ContentHelper
    {
        const string patternGB = @"(?<=\(@GB\)).*?(?=\(@US\))"; //Word
        const string patternUS = @"(?<=\(@US\)).*?(?=\])"; //Cat
        const string patternWhole = @"\[\(@GB\).*?\]"; //[(@GB)Word(@US)Cat]

        const string GB = "@GB";

        const string patternWithPronunciation = @"(?<=\[.+\[).+(?=\]\])"; //cap[kap]
        const string patternWholeWithPronunciation = @"\[.+\[.+\]\]"; //[cap[kap]]
        const string pronunciationMarker = "]]";

        const string patternWithoutPronunciation = @"(?<=\[).+(?=\[.+\]\])"; //cap
        const string patternWholeWithoutPronunciation = @"\[.+\[.+\]\]"; //[cap[kap]] 

        /// <summary>
        /// One shared builder, so the span method is not safe to call from several threads at once.
        /// </summary>
        private static StringBuilder stringBuilder = new StringBuilder(128);

        //applies to vocab mode, smashwords, and launcher
        public static string CleanWord(string word)
        {
            word = CleanBackSlashes(word);
            word = CleanEnglishDialectMarkers(word);

            word = word.Trim();

            return word;
        }

        public static string CleanBackSlashes(string word)
        {
            return word.Replace(@"\", "");
        }

        //languages may contain English dialect markers in the data.  used only for en to en languages
        //modifies the correct and display words according to GB vs US English

        //remove markers and prefer GB or US dependign on Content property
        public static string CleanEnglishDialectMarkers(string word)
        {
            // Cheap check that skips the regex work when no marker is present.
            if (word.IndexOf(GB) > -1)
            { //ensure there's a GB english marker before running the RegExs

                var ed = AppDataViewModel.EnglishDialect;

                foreach (Match m in Regex.Matches(word, patternWhole))
                {
                    // An empty or missing variant removes the whole marker; for example, US turns
                    // [(@GB)Word(@US)Cat] into Cat.
                    var m2 = Regex.Match(m.ToString(), ed == EnglishDialect.GB ? patternGB : patternUS, RegexOptions.None);
                    word = word.Replace(m.ToString(), ((m2.Success && m2.Length > 0) ? m2.ToString() : ""));
                }
            }

            return word;
        }

        //modifies the correct and display words according to GB vs US English
        public static void CleanEnglishDialectMarkersWithSpanData(TutorialDataCell td)
        {
            // Span starts and lengths are shifted by how much each marker's replacement changes
            // the text length.
            if (td.ContentData.IndexOf(GB) > -1)
            { //ensure there's a GB english marker before running the RegExs

                stringBuilder.Clear();
                stringBuilder = stringBuilder.Append(td.ContentData);
                var ed = AppDataViewModel.EnglishDialect;
                MatchCollection mc = Regex.Matches(td.ContentData, patternWhole, RegexOptions.None);
                var l = mc.Count;

                // Reverse order keeps the indices of earlier matches valid after later ones are
                // replaced.
                for (int i = l - 1; i >= 0; i--)
                { // loop in reverse order to avoid adjusting indices

                    var m = mc.ElementAt(i);
                    var matchStart = m.Index;
                    var matchLength = m.Length;

                    int oldStringBuilderLength = stringBuilder.Length;
                    var m2 = Regex.Match(m.ToString(), ed == EnglishDialect.GB ? patternGB : patternUS, RegexOptions.None);
                    string m2String = (m2.Success && m2.Length > 0) ? m2.ToString() : string.Empty;

                    stringBuilder = stringBuilder.Remove(matchStart, matchLength).Insert(matchStart, m2String);

                    // Negative when the replacement is shorter than the marker.
                    var delta = stringBuilder.Length - oldStringBuilderLength;

                    if (td.Spans is object) // collection may be null
                    {
                        // Spans at or after the marker's last character move by delta; overlapping
                        // spans grow or shrink by it instead.
                        foreach (var spn in td.Spans.FindAll(x => x.Start >= (matchStart + matchLength - 1) || !((x.Start + x.Length - 1) < matchStart)))
                        { // ensures all span objects that need to will update according to change in word sizing

                            // if occur after (does not intersect the change)
                            if (spn.Start >= (matchStart + matchLength - 1))
                            { // ( equals is meant to account for the @<insert lang code> in the selectable char
                                spn.Start += delta;
                            }
                            else
                            { // ensures all span objects that need to will update according to change in word sizing
                                spn.Length += delta;
                            }
                        }
                    }
                }

                if (l > 0)
                {
                    td.ContentData = stringBuilder.ToString();
                }
            }
        }

        public static string SetWithPronunciation(string text)
        {

            // Only the first pronunciation marker is matched, but Replace removes every identical
            // copy of its text.
            if (text.IndexOf(pronunciationMarker) > -1)
            { //ensure there's a pronunication marker before running the RegExs

                var m1 = Regex.Match(text, patternWholeWithPronunciation, RegexOptions.None);
                if (m1.Success)
                {
                    var m2 = Regex.Match(text, patternWithPronunciation, RegexOptions.None);
                    return text.Replace(
                        m1.ToString(),
                        m2.Success ? m2.ToString() : "");
                }

                return text;
            }

            return text;
        }

        //may need for some teaching pages
        public static string SetWithoutPronunciation(string text)
        {

            if (text.IndexOf(pronunciationMarker) > -1)
            { //ensure there's a pronunication marker before running the RegExs

                var m1 = Regex.Match(text, patternWholeWithPronunciation, RegexOptions.None);
                if (m1.Success)
                {
                    var m2 = Regex.Match(text, patternWithoutPronunciation, RegexOptions.None);
                    return text.Replace(
                        m1.ToString(),
                        m2.Success ? m2.ToString() : "");
                }

                return text;
            }

            return text;
        }

        /// <summary>
        /// Removes every run of characters from an open tag up to and including the next close tag,
        /// searching from the specified starting index.
        /// </summary>
        /// <param name="sb">Current characters.</param>
        /// <param name="openTag">Open Tag.</param>
        /// <param name="closeTag">Close Tag</param>
        /// <param name="startIndex">The index of the start of the search.</param>
        public static StringBuilder TagCleaner(this StringBuilder sb, char openTag, char closeTag, int startIndex = 0)
        {
            // After each removal the search resumes at the same index, because later text shifts
            // into that place.
            var tagOpenIndex = StringHelper.IndexOf(sb, openTag, startIndex);

            while (tagOpenIndex != -1)
            {
                var tagCloseIndex = StringHelper.IndexOf(sb, closeTag, tagOpenIndex + 1);
                // An open tag with no close tag after it is left in place and ends the search.
                if (tagCloseIndex == -1)
                {
                    break;
                }
                else
                {
                    sb.Remove(tagOpenIndex,
                        tagCloseIndex - tagOpenIndex + 1);

                    tagOpenIndex = StringHelper.IndexOf(sb, openTag, tagOpenIndex);

                }
            }
            return sb;
        }
    }
}
