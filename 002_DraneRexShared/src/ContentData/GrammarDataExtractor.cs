/*
 * Turns one unit's raw sentence data into QuestionModelGrammar items. GenerateSentences picks a
 * single RawSentenceData and splits it into conversation lines, phrase sections, phrase options
 * and question/answer halves. It resolves each chosen half into a finished phrase plus false
 * options and hands the result to the sentence builders that GrammarBuilderAdapter created for
 * that line. ShuffleManager makes every random choice, and linking keys let sections that share a
 * letter reuse one option index. Carried words and phrases set in one phrase are stored in static
 * dictionaries and substituted into later phrases, so the order in which phrases are processed
 * decides what each getter can resolve.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;

namespace DraneRex.Shared.ContentData
{
    ///* SVOA format maps sentence parts to Question-Answer setups
    /// Each SVOA type has its own QA ref parts + order type= (AQQAQA)(ABABAB)(AABBAB) etc
    internal class GrammarDataExtractor
    {
        /// <summary>
        /// The delimiters nest from outer to inner: '~' splits conversation lines, '_' splits
        /// phrase sections, '|' splits phrase options, '/' splits an option into its Q and A
        /// halves, '%' splits a phrase into sub-parts, and '#' splits a sub-part into alternatives.
        /// </summary>
        private const char conversationLineDelimiter = '~';
        public const char phraseSectionDelimiter = '_';
        public const char phraseOptionDelimiter = '|';
        private const char subPhraseJoinDelimiter = '%';
        public const char subPhraseOptionDelimiter = '#';
        private const char qaPartsDelimiter = '/';
        /// <summary>
        /// Captures the text between '&lt;' and '&gt;' when an asterisk comes earlier, so
        /// "*go&lt;went,gone&gt;" yields "went,gone", which is later split on commas into false
        /// options.
        /// </summary>
        private const string falseOptionsPattern2 = @"(?<=\*.+<).+(?=>)";
        private const string keyPatternLinking = @"[A-Z]";
        private const string setterPatternCarriedWords = @"\(@@\d+[A-Za-z ',]+\)";
        private const string getterPatternCarriedWords = @"\(@@\d+\)";
        private const string keyPatternCarriedWords = @"\d+";
        private const string valuePatternCariedWords = @"[A-Za-z ',]+";
        private const string setterPatternPhrases = @"\(@\d+\)";
        private const string getterPatternPhrases = @"\^\d+";
        private const string keyPatternPhrases = @"\d+";

        public static List<QuestionModelGrammar> GenerateSentences(UnitData unitData, UnitData? parentUnitData, ShuffleManager shuffleManager)
        {
            // Starts a new output list with room for two items, matching a usual Q and A pair.
            return GenerateSentences(new List<QuestionModelGrammar>(2), unitData, parentUnitData, shuffleManager);
        }

        /// <summary>
        /// Appends to outputSentenceList and never clears it, so a caller can gather several runs
        /// into one list; the dummy-data branch instead returns a fresh list and leaves the passed
        /// list untouched.
        /// </summary>
        public static List<QuestionModelGrammar> GenerateSentences(List<QuestionModelGrammar> outputSentenceList,
            UnitData unitData, UnitData? parentUnitData, ShuffleManager shuffleManager)
        {
            if (MainConfig.Debug.UseDummyGrammarData)
            {
                return GetDummyData(unitData, parentUnitData);
            }

            // Allocate once - except for linkingDict since we need to .Clear() it between runs
            linkingDict.Clear();
            carriedWordsDict.Clear();
            carriedPhrasesDict.Clear();
            sentenceList.Clear();
            falseOptionsList.Clear();

            // Only one raw sentence per call is used, picked by a shuffled index over the unit's
            // SentenceData.
            RawSentenceData rawSentenceData = unitData.SentenceData[shuffleManager.Shuffle(unitData.SentenceData.Count)];

            // NOTE: Conversation consists of multiple "lines" delimited by conversationLineDelimiter
            int conversationLineCount = StringHelper.TokenCount(rawSentenceData.DataItem, conversationLineDelimiter);

            int numberOfConversationLoops = conversationLineCount;
            // Review of SSSS units, and listening on QAQA or SSSS units, build only the first
            // conversation line; every other case walks all lines, for example three for
            // "l0~l1~l2".
            if ((unitData.IsDataCurrentlyBeingUsedForReview && unitData.TypeOfConversation == Conversation.SSSS) ||
                (unitData.IsDataCurrentlyBeingUsedForListening &&
                 (unitData.TypeOfConversation == Conversation.QAQA || unitData.TypeOfConversation == Conversation.SSSS)))
            {
                numberOfConversationLoops = 1;
            }

            for (int conversationlineIndex = 0; conversationlineIndex < numberOfConversationLoops; conversationlineIndex++)
            {
                sentenceList.Clear();

                // With one line the whole DataItem is used, so no '~' token lookup is needed.
                ReadOnlyMemory<char> conversationLineData = conversationLineCount == 1
                    ? rawSentenceData.DataItem.AsMemory()
                    : StringHelper.TokenAt(rawSentenceData.DataItem.AsMemory(), conversationLineDelimiter, conversationlineIndex);

                // AddSentenceBuildersToList has to run before the two IsPhraseSection checks,
                // because for VERB_DATA it fills the adapter's used-phrase and chosen-option key
                // strings that those checks search; for SEN_DATA both checks always return true.
                GrammarBuilderAdapter adapter = new GrammarBuilderAdapter(unitData);
                adapter.AddSentenceBuildersToList(sentenceList, shuffleManager, rawSentenceData, conversationLineData,
                    numberOfConversationLoops, conversationlineIndex);

                // NOTE: We use the number of phrases provided in the data class to iterate through the conversation and fill in the blanks
                int totalPhrases = StringHelper.TokenCount(conversationLineData, phraseSectionDelimiter);
                for (int phraseSectionIndex = 0; phraseSectionIndex < totalPhrases; phraseSectionIndex++)
                {
                    // Sections that are empty, or that the VSE builder did not pick, are skipped
                    // without consuming any shuffle calls.
                    if (adapter.IsPhraseSectionUsedInConversation(phraseSectionIndex)
                        && StringHelper.TokenContainsData(conversationLineData, phraseSectionDelimiter, phraseSectionIndex))
                    {
                        // The option chosen in this section decides both halves at once, so the
                        // question half and the answer half always come from the same option.
                        ReadOnlyMemory<char> phraseSectionData = StringHelper.TokenAt(conversationLineData, phraseSectionDelimiter, phraseSectionIndex);
                        // Phrase sections are prefixed with the question/answer indicator ("A/Q|A1/Q1|A2/Q2") so must extract the correct "half" with this function
                        ReadOnlyMemory<char>[] qaHalfPhraseSections =
                            _ExtractQAHalvesFromSVOAPhraseColumn(shuffleManager, linkingDict, rawSentenceData.PhraseLinking, conversationlineIndex, phraseSectionIndex, phraseSectionData);
                        // A half-list of length one means the option had no '/', and
                        // _IsPhraseUsedInSentence then sends that single half to every builder.
                        for (int qaHalfIndex = 0; qaHalfIndex < qaHalfPhraseSections.Length; qaHalfIndex++)
                        {
                            string outputWord = string.Empty;
                            ReadOnlyMemory<char> phraseData = qaHalfPhraseSections[qaHalfIndex];
                            // The list is cleared for each half, so the false options passed to
                            // AddPhases are only those built for this half.
                            falseOptionsList.Clear();

                            // When this is false, no false options are extracted and only the
                            // finished phrase is produced.
                            bool isExtractOptions = adapter.IsPhraseSectionCanBeUsedInFalseOptionsForConversation(phraseSectionIndex);
                            _ExtractAndProcessPhrasesAndFalseOptions(isExtractOptions, shuffleManager, ref carriedWordsDict, ref carriedPhrasesDict, ref outputWord,
                                phraseData, ref falseOptionsList, phraseSectionData, phraseSectionIndex, unitData);

                            // An empty outputWord, such as one blanked by an unresolved carried
                            // getter, is added to no builder.
                            for (int z = 0; z < sentenceList.Count; z++)
                            {
                                if (outputWord.Length > 0 &&
                                    _IsPhraseUsedInSentence(z, sentenceList.Count, qaHalfIndex, qaHalfPhraseSections.Length))
                                {
                                    sentenceList[z].AddPhases(outputWord, phraseSectionIndex, falseOptionsList, unitData);
                                }
                            }
                        }
                    }
                }

                for (int c = 0; c < sentenceList.Count; c++)
                {
                    // Each builder becomes one model, so a two-builder line adds two items to the
                    // output.
                    outputSentenceList.Add(sentenceList[c].ToGrammarModel(shuffleManager, rawSentenceData, unitData));
                }
            }

            // Clear all data structures for re-use
            sentenceList.Clear();
            linkingDict.Clear();
            carriedWordsDict.Clear();
            carriedPhrasesDict.Clear();
            sentenceList.Clear();
            falseOptionsList.Clear();

            // Runs once, after every line has been built.
            shuffleManager.LastElementReached();
            return outputSentenceList;
        }

        /// <summary>
        /// Given the internal counters for loops through lines/halves,
        /// this function returns true when the internal phrase extraction logic indicates that
        /// the current string has data that should be set into the final GrammarModel
        /// </summary>
        private static bool _IsPhraseUsedInSentence(int currentSentenceIndex, int totalSentences, int qaHalfIndex, int totalQaHalves)
        {
            // With two builders, builder 0 takes half 0 and builder 1 takes half 1; for
            // "Where/There" that gives Q "Where" and A "There", and a single half goes to both.
            // With one builder it takes half 1 ("There"), or half 0 only when that is the only
            // half.
            return (totalSentences > 1 && currentSentenceIndex == 0 && qaHalfIndex == 0) 
                   || (totalSentences > 1 && currentSentenceIndex == 0 && totalQaHalves == 1) 
                   || (totalSentences > 1 && currentSentenceIndex == 1 && qaHalfIndex == 1) 
                   || (totalSentences > 1 && currentSentenceIndex == 1 && totalQaHalves == 1) 
                   || (totalSentences == 1 && currentSentenceIndex == 0 && qaHalfIndex == 1) 
                   || (totalSentences == 1 && currentSentenceIndex == 0 && qaHalfIndex == 0 && totalQaHalves == 1);
        }

        /// <summary>
        /// Splits optionString, resolves carried words and cleans each token, and keeps only
        /// non-empty results; unlike the listening path, it does not filter duplicates here.
        /// </summary>
        private static void _ExtractFalseWords(ref Dictionary<string, string> d, ref Dictionary<string, string> d2, string optionString, ref List<string> falseOptions, char delimiter )
        {
            foreach (string f in StringHelper.TokenSplit(optionString, delimiter, StringSplitOptions.RemoveEmptyEntries))
            {
                string word = f;
                if (word != "")
                {
                    word = _StoreOrInsertCarriedWords(d, d2, word);
                    word = ContentHelper.CleanWord(word);
                    if (word != "")
                    {
                        falseOptions.Add(word);
                    }
                }
            }
        }
        ///Cache List<RawSentenceData> For UnitId -1 "Verb false options"
        public static List<RawSentenceData> RawVerbSentenceFalseOptionsList => rawVerbSentenceFalseOptionsList.Value;

        /// <summary>
        /// False options are extracted before outputWord is built, so a carried setter inside the
        /// options registers first, and because the first setter per key wins, it shadows a later
        /// setter in the phrase itself.
        /// </summary>
        private static void _ExtractAndProcessPhrasesAndFalseOptions(bool IsExtractOptions, ShuffleManager shuffleManager, ref Dictionary<string, string> d,
            ref Dictionary<string, string> d2, ref string outputWord, ReadOnlyMemory<char> wordAsSpan, ref List<string> falseOptions, 
            ReadOnlyMemory<char> phraseSectionData, int phraseSectionIndex, UnitData unitData)
        {
            if (IsExtractOptions)
            {
                MatchCollection optionMatches = Regex.Matches(wordAsSpan.ToString(), falseOptionsPattern2);
                foreach (Match s in optionMatches)
                {
                    string optionString = s.ToString();

                    // The "@R" marker takes its false options from other tenses: each key in
                    // FalseTenseKeys, split on ';', selects a FALSE_OPTIONS verb row with that
                    // TenseKey.
                    if (optionString == "@R" && unitData.FalseTenseKeys != null)
                    {
                        string[] falseTenses = StringHelper.TokenSplit(unitData.FalseTenseKeys, ';');
                        for (int i = 0; i < falseTenses.Length; i++)
                        {
                            // A tense key with no matching row is skipped and adds nothing.
                            string? falseTenseOptionsString = RawVerbSentenceFalseOptionsList
                                .Find(x => x.TenseKey == falseTenses[i])?.DataItem;

                            string falseTenseOption;

                            if(falseTenseOptionsString != null)
                            {
                                // The FALSE_OPTIONS row is read with the same '_' column layout,
                                // so the token at this section index holds the comma-separated
                                // wrong forms for this phrase.
                                falseTenseOption = StringHelper.TokenAt(falseTenseOptionsString, '_', phraseSectionIndex);
                                _ExtractFalseWords(ref d, ref d2, falseTenseOption, ref falseOptions, ',');
                            }
                        }
                    }
                    else
                    {
                        _ExtractFalseWords(ref d, ref d2, optionString, ref falseOptions, ',');
                    }
                }

                outputWord = _OutputFinalProcessedPhrase(wordAsSpan, shuffleManager, ref d, ref d2);

                //_extractFalseOptions already processed all options for SEN type lines
                //we'll need to extract the listening/grammar options for all other data sources
                if (optionMatches.Count == 0 && unitData.IsDataCurrentlyBeingUsedForListening)
                {
                    // When the data has no "<...>" options and the unit is used for listening,
                    // every option and half in the section becomes a candidate, and
                    // ExtractFalseListeningOptions drops the one equal to outputWord.
                    int phrases = StringHelper.TokenCount(phraseSectionData, phraseOptionDelimiter);

                    for (int i = 0; i < phrases; i++)
                    {
                        // Process words
                        ReadOnlyMemory<char>[] words =
                            StringHelper.TokenAtAndSplitInTwo(phraseSectionData, phraseOptionDelimiter, i, qaPartsDelimiter);

                        foreach (ReadOnlyMemory<char> w in words)
                        {
                            if (w.Length > 0)
                            {
                                falseOptions = ExtractFalseListeningOptions(
                                    falseOptions,
                                    w,
                                    outputWord,
                                    ref d, ref d2);
                            }
                        }
                    }
                }
            }
            else
            {
                // This still uses the same shuffle and carried-word steps, so carried setters in
                // the phrase are stored even when no options are extracted.
                outputWord = _OutputFinalProcessedPhrase(wordAsSpan, shuffleManager, ref d, ref d2);
            }
        }

        /// <summary>
        /// This string column represents phrase options in form of Q/A|Q1/A1|Q2/A2 <para />
        /// Note: words are delimited by #, phrases by |, and the Q/A delimited by / <para />
        /// </summary>
        /// <returns>The chosen phrase option split into its question and answer halves</returns>
        private static ReadOnlyMemory<char>[] _ExtractQAHalvesFromSVOAPhraseColumn(ShuffleManager shuffleManager, Dictionary<string, int> linkingDict, string linkingInfo,
            int conversationLineIndex, int phraseIndex, ReadOnlyMemory<char> phraseBlob)
        {
            // The option count is the number of '|' tokens, so "Q1/A1|Q2/A2" gives two options to
            // choose between.
            int phraseOptionIndex = _GetWordListsLinkingIndex(shuffleManager, linkingDict, linkingInfo, conversationLineIndex, phraseIndex,
                StringHelper.TokenCount(phraseBlob, phraseOptionDelimiter));
            return StringHelper.TokenAtAndSplitInTwo(phraseBlob, phraseOptionDelimiter, phraseOptionIndex, qaPartsDelimiter);
        }

        /// <summary>
        /// Returns a random option index, unless linkingInfo assigns a key to this line and
        /// section; the first section with a key shuffles and stores its index, and every later
        /// section with the same key reuses it.
        /// </summary>
        private static int _GetWordListsLinkingIndex(ShuffleManager shuffleManager, Dictionary<string, int> linkingDict,
            string linkingInfo, int conversatationLine, int phraseIndex, int optionCount)
        {
            int wordListIndex;
            if (linkingInfo != null)
            {
                string _p = $"{conversatationLine},{phraseIndex}=[A-Z]+";
                Match m = Regex.Match(linkingInfo, _p);
                if (m.Success)
                {
                    // Only the first capital letter after '=' is used as the key, so "0,2=BC"
                    // links under "B".
                    string key = Regex.Match(m.ToString(), keyPatternLinking).ToString();
                    if (linkingDict.ContainsKey(key))
                    {
                        wordListIndex = linkingDict[key];
                    }
                    else
                    {
                        // A reused index is not checked against this section's optionCount, so
                        // linked sections must have the same number of options.
                        wordListIndex = shuffleManager.Shuffle(optionCount);
                        linkingDict.Add(key, wordListIndex);
                    }
                }
                else
                {
                    wordListIndex = shuffleManager.Shuffle(optionCount);
                }
            }
            else
            {
                wordListIndex = shuffleManager.Shuffle(optionCount);
            }
            return wordListIndex;
        }

        /// <summary>
        /// Processes '@' setters and getters first, then '^' phrase getters, so a phrase stored in
        /// this word can already be inserted into the same word.
        /// </summary>
        private static string _StoreOrInsertCarriedWords(Dictionary<string, string> dWords, Dictionary<string, string> dPhrases, string word)
        {
            if (word.IndexOf('@') > -1)
            {
                // Carried words
                MatchCollection matches = Regex.Matches(word, setterPatternCarriedWords);
                foreach (Match m in matches)
                {
                    string key = Regex.Match(m.ToString(), keyPatternCarriedWords).ToString();
                    // Only the first setter for a key is stored; later setters with that key are
                    // ignored.
                    if (!dWords.ContainsKey(key))
                    {
                        string value = Regex.Match(m.ToString(), valuePatternCariedWords).ToString();
                        dWords.Add(key, value);
                    }
                }

                // Setter text is removed before getters are resolved, so "(@@3)" cannot match
                // inside a setter's own text.
                word = Regex.Replace(word, setterPatternCarriedWords, "");
                foreach (Match m in Regex.Matches(word, getterPatternCarriedWords))
                {
                    string wordSetter = m.ToString();
                    string key = Regex.Match(wordSetter, keyPatternCarriedWords).ToString();
                    if (dWords.ContainsKey(key))
                    {
                        string value = dWords[key];
                        word = word.Replace(wordSetter, value);
                        continue;
                    }
                    // A getter whose key has not been stored blanks the whole word, and later
                    // getters then find nothing to replace in the empty string.
                    word = string.Empty;
                }

                // Carried phrases
                foreach (Match m in Regex.Matches(word, setterPatternPhrases))
                {
                    string key = Regex.Match(m.ToString(), keyPatternPhrases).ToString();
                    if (!dPhrases.ContainsKey(key))
                    {
                        // The stored phrase is the word with only this setter removed, so other
                        // markers in the word go into the stored value too.
                        string value = word.Replace(m.ToString(), "");
                        dPhrases.Add(key, value);
                    }
                }

                word = Regex.Replace(word, setterPatternPhrases, "");
            }

            // ^0^1^0~
            if (word.IndexOf('^') > -1)
            {
                //Get carried phrases
                foreach (Match m in Regex.Matches(word, getterPatternPhrases))
                {
                    string phraseSetter = m.ToString();
                    string key = Regex.Match(phraseSetter, keyPatternPhrases).ToString();
                    if (dPhrases.ContainsKey(key))
                    {
                        string value = dPhrases[key];
                        word = word.Replace(phraseSetter, value);
                    }
                    else
                    {
                        // As with carried words, any unknown phrase key blanks the result.
                        word = string.Empty;
                    }
                }
            }
            return word;
        }

        /// <summary>
        /// Picks one '#' alternative in each '%' sub-part and joins the picks with spaces, so
        /// "go#walk%to school" becomes "go to school" or "walk to school". It returns the shared
        /// static builder, which the caller must read before the next use.
        /// </summary>
        private static StringBuilder _BuildPhraseFromSubParts(ReadOnlyMemory<char> phraseInParts,
            ShuffleManager shuffleManager)
        {
            _phraseBuilder.Clear();
            // Plain phrases with no '%' or '#' are copied as they are, and no shuffle call is
            // used.
            if (phraseInParts.TokenCount(subPhraseJoinDelimiter) <= 1 && phraseInParts.TokenCount(subPhraseOptionDelimiter) <= 1)
            {
                return _phraseBuilder.Append(phraseInParts);
            }

            // Empty entries are removed here, and each remaining sub-part uses exactly one shuffle
            // call.
            ReadOnlyMemory<char>[] subParts = phraseInParts.TokenSplit(subPhraseJoinDelimiter, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < subParts.Length; i++)
            {
                if (subParts[i].Length > 0)
                {
                    if (_phraseBuilder.Length > 0)
                    {
                        _phraseBuilder.Append(" ");
                    }
                    _phraseBuilder.Append(_GetRandomToken(subParts[i], subPhraseOptionDelimiter, shuffleManager));
                }
                else
                {
                    // Shuffle(0) is still called for an empty sub-part, so each sub-part uses one
                    // Shuffle call whichever branch runs.
                    shuffleManager.Shuffle(0);
                }
            }

            // Perform whitespace cleanup
            while (_phraseBuilder.IndexOf("  ") > -1)
            {
                // Repeated replacement collapses runs of spaces, for example those left by an
                // empty alternative, into single spaces.
                _phraseBuilder = _phraseBuilder.Replace("  ", " ");
            }
            return _phraseBuilder;
        }

        /// <summary>
        /// Picks one delimited token at a shuffled index over the token count.
        /// </summary>
        private static string _GetRandomToken(ReadOnlyMemory<char> s, char delimiter, ShuffleManager shuffleManager)
        {
            return StringHelper.TokenAt(s, delimiter, shuffleManager.Shuffle(StringHelper.TokenCount(s, delimiter)))
                .ToString();
        }

        /// <summary>
        /// Builds the phrase from its sub-parts, strips markup, resolves carried values and cleans
        /// it, so the output is the final text given to the builders.
        /// </summary>
        private static string _OutputFinalProcessedPhrase(ReadOnlyMemory<char> wordAsSpan, ShuffleManager shuffleManager,
            ref Dictionary<string, string> d, ref Dictionary<string, string> d2)
        {
            return ContentHelper.CleanWord(_CleanPhraseOfTagsAndCarriedWords(_BuildPhraseFromSubParts(wordAsSpan, shuffleManager), ref d, ref d2));
        }

        private static string _CleanPhraseOfTagsAndCarriedWords(StringBuilder wordRaw, ref Dictionary<string, string> d, ref Dictionary<string, string> d2)
        {
            // Removing '*' and then the "<...>" tags strips the false-option markup, so
            // "*go<went,gone>" leaves "go".
            wordRaw = wordRaw.Replace("*", string.Empty);
            wordRaw = ContentHelper.TagCleaner(wordRaw, '<', '>');
            return ContentHelper.CleanWord(_StoreOrInsertCarriedWords(d, d2, wordRaw.ToString()));
        }

        /// <summary>
        /// Adds the phrase as a false option, or when it has '%' or '#', every combination of its
        /// alternatives. Any candidate that is empty, equals correctWord or is already listed is
        /// left out.
        /// </summary>
        private static List<string> ExtractFalseListeningOptions(List<string> falseOptions,
            ReadOnlyMemory<char> phraseInParts, string correctWord, ref Dictionary<string, string> d, ref Dictionary<string, string> d2)
        {
            _phraseBuilder.Clear();
            // For a plain phrase there is only one candidate, which is the phrase itself.
            if (phraseInParts.TokenCount(subPhraseJoinDelimiter) <= 1 && phraseInParts.TokenCount(subPhraseOptionDelimiter) <= 1)
            {
                _phraseBuilder.Append(phraseInParts);
                string phrase = _CleanPhraseOfTagsAndCarriedWords(_phraseBuilder, ref d, ref d2);
                if (phrase != correctWord && phrase.Length > 0 && !falseOptions.Contains(phrase))
                {
                    falseOptions.Add(phrase);
                }
                return falseOptions;
            }

            // Build false options
            ReadOnlyMemory<char>[] originalParts = phraseInParts.TokenSplit(subPhraseJoinDelimiter, StringSplitOptions.RemoveEmptyEntries);
            List<ReadOnlyMemory<char>[]> partsContainingOptions = new List<ReadOnlyMemory<char>[]>(originalParts.Length);
            List<int> partIndexes = new List<int>(partsContainingOptions.Count);
            // count is the product of the alternative counts, for example 2 × 2 = 4 for
            // "a#the%cat#dog"; a sub-part with no alternatives makes it 0, and then no combination
            // is built.
            int count = 1;
            for (int i = 0; i < originalParts.Length; i++)
            {
                ReadOnlyMemory<char>[] parts = originalParts[i].TokenSplit(subPhraseOptionDelimiter, StringSplitOptions.RemoveEmptyEntries);
                partsContainingOptions.Add(parts);
                partIndexes.Add(0);
                count *= parts.Length;
            }

            // NOTE: This is an algorithm to produce all possible SEN false options from a SEN. Only takes words and word separations as different
            for (int c = 0; c < count; c++) // count = n x m x... where n is the number of "variable" words in SEN and m is the # of false options per word
            {
                // partIndexes works like an odometer: the last digit advances after each
                // combination and carries into the previous digit when it overflows. For
                // "a#the%cat#dog" this gives "a cat", "a dog", "the cat", "the dog".
                _phraseBuilder.Clear();
                for (int i = 0; i < partIndexes.Count; i++)
                {
                    if (_phraseBuilder.Length > 0)
                    {
                        _phraseBuilder.Append(" ");
                    }
                    ReadOnlyMemory<char> s = partsContainingOptions[i][partIndexes[i]];
                    _phraseBuilder.Append(s);

                    if (i == partIndexes.Count - 1)
                    {
                        partIndexes[i]++;
                        if (partIndexes[i] >= partsContainingOptions[i].Length)
                        {
                            // The carry loop resets each overflowing digit to 0 and advances the
                            // digit before it, stopping once an advanced digit stays in range; the
                            // final wrap after the last combination resets all digits.
                            bool changeNextIndex = true;
                            for (int j = partIndexes.Count - 1; j >= 0; j--)
                            {
                                if (changeNextIndex)
                                {
                                    partIndexes[j] = 0;
                                    if (j - 1 >= 0)
                                    {
                                        partIndexes[j - 1]++;
                                        if (partIndexes[j - 1] >= partsContainingOptions[j - 1].Length)
                                        {
                                            changeNextIndex = true;
                                        }
                                        else
                                        {
                                            changeNextIndex = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Perform whitespace cleanup
                while (_phraseBuilder.IndexOf("  ") > -1)
                {
                    _phraseBuilder = _phraseBuilder.Replace("  ", " ");
                }
                // Each combination goes through the same tag and carried-word cleanup as the
                // correct phrase, so the comparison with correctWord sees both phrases in the same
                // form.
                string phrase = _CleanPhraseOfTagsAndCarriedWords(_phraseBuilder, ref d, ref d2);
                if (phrase != correctWord && phrase.Length > 0 && !falseOptions.Contains(phrase))
                {
                    falseOptions.Add(phrase);
                }
            }

            return falseOptions;
        }

        /// <summary>
        /// Returns two fixed SEG builders as one Q and A pair, each with the correct answer at item
        /// index 2, converted through CreateGrammarModel and with no data or shuffle access.
        /// </summary>
        private static List<QuestionModelGrammar> GetDummyData(UnitData unitData, UnitData? parentUnitData)
        {
            // SEG data
            List<GrammarSentenceBuilder> sentenceList = new List<GrammarSentenceBuilder>();

            sentenceList.Add(new GrammarSentenceBuilderSEG(2, 0, ConversationLineType.Q, unitData.UnitId)
            {
                CorrectSentenceItems = new List<string>() { "Are you", "reading in", "a", "sauna?" },
                CorrectOptionIndex = 2,
                FalseOptions = new List<string>() { "an", "the" }
            });

            sentenceList.Add(new GrammarSentenceBuilderSEG(2, 1, ConversationLineType.A, unitData.UnitId)
            {
                CorrectSentenceItems = new List<string>() { "In the US", "she uses", "their", "UFO", "on Monday." },
                CorrectOptionIndex = 2,
                FalseOptions = new List<string>() { "We'd", "not" }
            });

            // Convert model into proper API format
            List<QuestionModelGrammar> output = new List<QuestionModelGrammar>(sentenceList.Count);
            for (int i = 0; i < sentenceList.Count; i++)
            {
                output.Add(sentenceList[i].CreateGrammarModel());
            }

            return output;
        }

        /// <summary>
        /// Maps a linking letter to the option index chosen for it, and is kept for the whole
        /// GenerateSentences call across all conversation lines.
        /// </summary>
        private static Dictionary<string, int> linkingDict = new Dictionary<string, int>(3);

        /// <summary>
        /// This dictionary is used to store new words found in sentences
        /// in the form of '(@@*****) so that they can be referenced later
        /// </summary>
        private static Dictionary<string, string> carriedWordsDict = new Dictionary<string, string>(5);

        /// <summary>
        /// This dictionary is used to store new phrasesfound in sentences
        /// in the form of '(@*); so that they can be referenced later
        /// </summary>
        private static Dictionary<string, string> carriedPhrasesDict = new Dictionary<string, string>(5);

        /// <summary>
        /// The builders for the current conversation line only; the list is cleared at the start of
        /// each line.
        /// </summary>
        private static List<IGrammarSentenceBuilder> sentenceList = new List<IGrammarSentenceBuilder>(2);

        private static List<string> falseOptionsList = new List<string>(5);

        /// <summary>
        /// The FALSE_OPTIONS verb rows are loaded once on first access by blocking on the async
        /// query. With PublicationOnly, threads that touch it first at the same time may each run
        /// the query, and the first result to finish is kept.
        /// </summary>
        private static Lazy<List<RawSentenceData>> rawVerbSentenceFalseOptionsList = new Lazy<List<RawSentenceData>>(() =>
                Task.Run(() =>
                    DatabaseManager.GetFromOpenDatabaseAsync<RawSentenceData>(DataBaseType.CONTENT_DATA,
                        "Select * From [VERB_DATA] Where Verb = 'FALSE_OPTIONS' ")).Result,
                LazyThreadSafetyMode.PublicationOnly
        );

        /// <summary>
        /// The same builder is used by _BuildPhraseFromSubParts and ExtractFalseListeningOptions,
        /// so each caller must finish with its contents before calling the other.
        /// </summary>
        private static StringBuilder _phraseBuilder = new StringBuilder(128);
    }
}
