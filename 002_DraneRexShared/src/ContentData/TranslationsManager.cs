/*
 * Translates bracketed key markup in tutorial text using one language's column of the
 * MENU_GRAMMAR_TRANS content table, and picks a default English dialect from the device locale.
 * Init chooses the language code from a forced debug locale or, failing that, the first device
 * locale whose two-letter prefix is supported. It then sets the support flags and loads the
 * translation rows once into a shared static list. The plain-string and span-aware substitution
 * methods both read that list. While it is empty, every lookup yields an empty string, so plain
 * bracketed keys are removed rather than translated. All state is static and shared by every
 * caller, including one reused StringBuilder.
 */
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using System;
using System.Collections.Generic;

using EnglishDialect = DraneRex.Shared.ViewModels.EnglishDialect;
using System.Text;

namespace DraneRex.Shared.ContentData
{
    public static class TranslationsManager
    {

        /// <summary>
        /// Uppercase two-letter code that is also spliced in as the column name of the translation
        /// query. It is set to empty when a forced locale is unsupported, and left unchanged when
        /// no device locale matches.
        /// </summary>
        public static string DatabaseLanguageString;
        /// <summary>
        /// The languages with a column in MENU_GRAMMAR_TRANS (see MenuGrammarTrans).
        /// </summary>
        public static List<string> SupportedLanguages = new List<string> { "DE", "RU", "UK" };
        /// <summary>
        /// Rows loaded from MENU_GRAMMAR_TRANS. A non-empty list doubles as the sign that loading
        /// has happened, which turns later calls to Init and LoadTranslationsIntoMenuData into
        /// no-ops.
        /// </summary>
        static List<MenuGrammarTrans> _menuGrammarTransList = new List<MenuGrammarTrans>();
        public static bool SupportsMenuTranslations { get; set; }
        public static bool SupportsGrammarTranslations { get; set; }

        /// <summary>
        /// Lazily matches from an opening bracket to the nearest closing bracket, e.g. "[house]" or
        /// "[noun{plural}]".
        /// </summary>
        const string transKeyPattern = @"\[[A-Za-z""_\+-\{\}]+?\]";
        /// <summary>
        /// Takes the first run of letters, quotes, underscores, plus and minus signs, which is the
        /// key of a plain block without its brackets.
        /// </summary>
        private const string transKeyPatternContents = @"[A-Za-z""_\+-]+";
        /// <summary>
        /// Each piece between braces, so "[noun{a}{b}]" yields "a" and "b".
        /// </summary>
        private const string complexSubstitutionPattern = @"(?<=\{).+?(?=\})";
        /// <summary>
        /// The key between the opening bracket and the first brace, e.g. "noun" in
        /// "[noun{plural}]".
        /// </summary>
        private const string mainItemInComplexSubstitutionPattern = @"(?<=\[)[A-Za-z_]+(?=\{)";
        /// <summary>
        /// Marks where the brace pieces go in a main translation: after the text when the marker
        /// appears past its first character, otherwise before it.
        /// </summary>
        private const string replaceMarker = "XYZ";
        /// <summary>
        /// Cleared at the start of each DoTranslationsInTextWithSpanData call, so its contents have
        /// no meaning between calls.
        /// </summary>
        static StringBuilder stringBuilder = new StringBuilder(256);

        /// <summary>
        /// Always completes with true, so callers learn whether a language was found only from the
        /// support flags.
        /// </summary>
        public static async Task<bool> Init()
        {
            // Returns early once translations are loaded, so repeated calls neither re-read the
            // locale nor query the database.
            if (_menuGrammarTransList.Count > 0)
            {
                return await Task.FromResult(true);
            }
            if (MainConfig.Debug.ForcedLocale != null)
            {
                // Only the first two letters are used, e.g. a forced "de-AT" becomes "DE". A
                // forced locale shorter than two characters makes Substring throw here.
                DatabaseLanguageString = MainConfig.Debug.ForcedLocale.Substring(0, 2).ToUpper();
                if (SupportedLanguages.IndexOf(DatabaseLanguageString) != -1)
                {
                    SupportsMenuTranslations = true;
                    SupportsGrammarTranslations = true;
                }
                else
                {
                    DatabaseLanguageString = string.Empty;
                }
            }
            else
            {
                // Device locales are checked in order and the first supported one wins. If none
                // matches, the support flags are not set and LoadTranslationsIntoMenuData loads
                // nothing.
                foreach (var lang in ThisDevice.ResourceHelper.GetLocaleArray())
                {
                    var languageCode = lang.Substring(0, 2).ToUpper();
                    if (SupportedLanguages.IndexOf(languageCode) != -1)
                    {
                        DatabaseLanguageString = languageCode;
                        SupportsMenuTranslations = true;
                        SupportsGrammarTranslations = true;
                        break;
                    }
                }
            }
            await LoadTranslationsIntoMenuData();
            return await Task.FromResult(true);
        }

        public static async Task<bool> LoadTranslationsIntoMenuData()
        {
            // Queries only when a supported language was chosen and nothing is cached yet. The
            // query returns Id, Key and the text of that one language.
            if (SupportsMenuTranslations && _menuGrammarTransList.Count == 0)
            {
                _menuGrammarTransList = await DatabaseManager.GetFromOpenDatabaseAsync<MenuGrammarTrans>(DataBaseType.CONTENT_DATA, $"SELECT Id, Key, {DatabaseLanguageString} FROM [MENU_GRAMMAR_TRANS]");
            }
            return await Task.FromResult(true);
        }

        static string GetTranslationFromTransTable(string key)
        {
            // The list is non-empty only after a supported language code was set, so the length
            // check is never reached with a null code.
            if (_menuGrammarTransList.Count > 0 && DatabaseLanguageString.Length > 0)
            {
                // Linear scan on the lowercased key, so only rows whose Key is stored in lower
                // case can match. With duplicate keys the first row wins.
                var item = _menuGrammarTransList.Where(u => u.Key == key.ToLower()).FirstOrDefault();
                if (item != null)
                {
                    return item.GetTranslation(DatabaseLanguageString);
                }
            }
            // An empty string means no translation; callers test for it either to fall back to the
            // raw key or to drop the block.
            return string.Empty;
        }

        public static string DoTranslationsInString(string s)
        {
            // Null strings and strings without a bracket are returned unchanged.
            if (s != null && s.IndexOf('[') != -1)
            {
                var matches = Regex.Matches(s, transKeyPattern);
                foreach (var ms in matches)
                {
                    var m = ms.ToString();
                    // A brace marks a compound block: each brace piece is translated on its own,
                    // and the pieces are then combined with the translation of the main key.
                    if (m.IndexOf('{') > -1)
                    {
                        var r = Regex.Matches(m, complexSubstitutionPattern);
                        if (r.Count > 0)
                        {
                            var complexes = string.Empty;
                            foreach (var c in r)
                            {
                                var trans = GetTranslationFromTransTable(c.ToString());
                                // An untranslated piece keeps its raw key text, and underscores
                                // then become spaces, e.g. "{big_red}" with no row gives "big
                                // red".
                                complexes += (trans != string.Empty) ? trans : c.ToString();
                            }
                            complexes = complexes.Replace('_', ' ');
                            Match mc = Regex.Match(m, mainItemInComplexSubstitutionPattern);
                            if (mc.Success)
                            {
                                var main = GetTranslationFromTransTable(mc.ToString());
                                // Worked case: main "a XYZ" with complexes "b" gives "a b". A main
                                // of "XYZc", with the marker at index 0, or a main with no marker
                                // gives "b" + main. An untranslated main key yields just the
                                // complexes.
                                if (main.IndexOf(replaceMarker) > 0)
                                {
                                    main = main.Replace(replaceMarker, string.Empty) + complexes;
                                }
                                else
                                {
                                    main = complexes + main.Replace(replaceMarker, string.Empty);
                                }
                                // String.Replace swaps every copy of the block at once, so
                                // identical blocks repeated in s are all handled at their first
                                // match.
                                s = s.Replace(m, main);
                            }
                            else
                            {
                                // Without a recognisable main key, the whole block is dropped.
                                s = s.Replace(m, string.Empty);
                            }
                        }
                        else
                        {
                            // A block whose braces hold no content is treated like a plain key.
                            s = _PerformReplacement(s, m);
                        }
                    }
                    else
                    {
                        s = _PerformReplacement(s, m);
                    }
                }
            }
            return s;
        }

        // Performs translation substitution from the MENU_GRAMMAR_TRANS table.
        // It also corrects the span positions (so that the translations will be correctly styled).
        public static void DoTranslationsInTextWithSpanData(TutorialDataCell td)
        {
            if (td.ContentData.IndexOf('[') != -1)
            {
                stringBuilder.Clear();
                stringBuilder.Append(td.ContentData);
                var matches = Regex.Matches(td.ContentData, transKeyPattern);
                var r = matches.Count;
                // Matches are handled from last to first, so each edit changes only text after the
                // offsets of the matches still to come. All indices come from the original
                // ContentData.
                for (var i = r-1; i >= 0; i--)
                {
                    var match = matches.ElementAt(i);
                    var matchStart = match.Index;
                    var matchLength = match.Length;
                    // The length before the edit gives the size change of this one replacement,
                    // which is used below to move the spans.
                    var originalBuilderLength = stringBuilder.Length;
                    var m = match.ToString();
                    if (m.IndexOf('{') > -1)
                    {
                        var subMatches = Regex.Matches(m, complexSubstitutionPattern);
                        if (subMatches.Count > 0)
                        {
                            var complexes = string.Empty;
                            foreach (var complexMatch in subMatches)
                            {
                                var trans = GetTranslationFromTransTable(complexMatch.ToString());
                                complexes += (trans != string.Empty) ? trans : complexMatch.ToString();
                            }
                            complexes = complexes.Replace('_', ' ');
                            Match mainKeyMatch = Regex.Match(m, mainItemInComplexSubstitutionPattern);
                            if (mainKeyMatch.Success)
                            {
                                var main = GetTranslationFromTransTable(mainKeyMatch.ToString());
                                if (main.IndexOf(replaceMarker) > 0)
                                {
                                    main = main.Replace(replaceMarker, string.Empty) + complexes;
                                }
                                else
                                {
                                    main = complexes + main.Replace(replaceMarker, string.Empty);
                                }
                                // Remove and Insert edit the shared builder in place at the
                                // match's original offset, which is still correct because only
                                // later text has changed so far.
                                stringBuilder = stringBuilder.Remove(matchStart, matchLength).Insert(matchStart, main);
                            }
                            else
                            {
                                stringBuilder = stringBuilder.Remove(matchStart, matchLength).Insert(matchStart, string.Empty);
                            }
                        }
                        else
                        {
                            stringBuilder = _PerformReplacementAtPosition(stringBuilder, m, matchStart);
                        }
                    }
                    else
                    {
                        stringBuilder = _PerformReplacementAtPosition(stringBuilder, m, matchStart);
                    }
                    var increase = stringBuilder.Length - originalBuilderLength;   // Lengden økn eller en reduksjon av antall tegn
                    //
                    // Vi skanner alle spenn som enten starter etter, eller fortsetter etter.
                    // Hvis spennet starter etter inkrementerer vi start (med "increase")
                    // eller vi utvider lengden (med "increase").
                    //
                    var spansThatNeedAdjustments = td.Spans.FindAll((x) => 
                        x.Start >= matchStart + matchLength - 1 || ((x.Start + x.Length - 1) >= matchStart));

                    foreach (var x in spansThatNeedAdjustments)
                    {
                        // Spans starting at or after the block's last character are shifted by the
                        // delta, while spans reaching into the block grow or shrink. Example:
                        // "[haus]" at 10 (length 6) replaced by "home" gives -2, so a span
                        // starting at 20 moves to 18 and a span at 5 with length 10 becomes length
                        // 8.
                        if (x.Start >= matchStart + matchLength - 1)
                        {
                            x.Start += increase;
                        }
                        else
                        {
                            x.Length += increase;
                        }
                    }
                }
                // Content is written back only when at least one block matched.
                if (r > 0)
                {
                    td.ContentData = stringBuilder.ToString();
                }
            }
        }

        /// <summary>
        /// Replaces every occurrence of the block in s with the translation of its inner key, or
        /// with nothing when no row is found.
        /// </summary>
        private static string _PerformReplacement(string s, string wholeTransBlock)
        {
            // We gather all inside [ ... ]
            var key = Regex.Match(wholeTransBlock, transKeyPatternContents);
            var trans = GetTranslationFromTransTable(key.ToString());
            return (trans != string.Empty) ? s.Replace(wholeTransBlock, trans) : s.Replace(wholeTransBlock, string.Empty);
        }

        /// <summary>
        /// Same as _PerformReplacement, but edits only the one block at pos in the given builder,
        /// which is returned for chaining. The caller must pass the offset where wholeTransBlock
        /// starts.
        /// </summary>
        private static StringBuilder _PerformReplacementAtPosition(StringBuilder s, string wholeTransBlock, int pos)
        {
            // We gather all inside [ ... ]
            var key = Regex.Match(wholeTransBlock, transKeyPatternContents);
            var trans = GetTranslationFromTransTable(key.ToString());
            return (trans != string.Empty) ? s.Remove(pos, wholeTransBlock.Length).Insert(pos, trans) : 
                s.Remove(pos, wholeTransBlock.Length).Insert(pos, string.Empty);
        }

        /// <summary>
        /// Returns "US" when the locale's country or its bare language is listed in the content
        /// database, otherwise "GB".
        /// </summary>
        public static async Task<string> GetDefaultEnglishDialect()
        {
            var defaultLanguage = EnglishDialect.GB.ToString();
            var locales = ThisDevice.ResourceHelper.GetLocaleArray();
            // With no device locales the answer is GB even when a forced locale exists, because
            // this check comes first.
            if (locales.Length == 0)
            {
                return defaultLanguage;
            }
            var localeString = MainConfig.Debug.ForcedLocale ?? locales[0];

            // A hyphenated locale is judged by its last two characters as the country, e.g.
            // "en-US" gives "US". A bare locale such as "es" is judged by the whole lowercased
            // string as the language.
            if (localeString.IndexOf('-') > -1)
            {
                if (localeString.Length >= 2)
                {
                    // Looks like myLocale = en-GB
                    var country = localeString.Substring(localeString.Length - 2, 2).ToUpper().Replace("'", "''");
                    // Doubling the single quotes above keeps the value inside the quoted SQL
                    // literal.
                    var query = $"Select * From [COUNTRIES_EN_US] Where Country = '{country}'";
                    var r = await DatabaseManager.GetFromOpenDatabaseAsync<CountriesUsingEnUS>(DataBaseType.CONTENT_DATA, query);
                    if (r.Count > 0)
                    {
                        return EnglishDialect.US.ToString();
                    }
                }
            }
            else
            {
                // Same quote doubling as in the country branch, but the lookup here is by
                // language.
                var language = localeString.ToLower().Replace("'", "''");
                var query = $"Select * From [LANGUAGES_EN_US] Where Language = '{language}'";
                var r = await DatabaseManager.GetFromOpenDatabaseAsync<LanguagesUsingEnUS>(DataBaseType.CONTENT_DATA, query);
                if (r.Count > 0)
                {
                    return EnglishDialect.US.ToString();
                }
            }
            return defaultLanguage;
        }
    }
}
