/*
 * Turns a unit's IntroItems string into tutorial question models: sentences are separated by ';',
 * a sentence's groups by '|', and the words inside a group by '#'. The grammar methods pass each
 * sentence's words and correct option index to a GrammarSentenceBuilderSEG and collect the models
 * it creates. The phrase-pair method reads two '#'-separated words per sentence.
 * GetGrammarGapFillData wraps the GetGrammarData list in a batch.
 */
using System;
using System.Collections.Generic;
using DraneRex.Shared.Models;
using DraneRex.Shared.Helpers;

namespace DraneRex.Shared.ContentData
{
    public static class GameplayTutorialDataGenerator
    {
        /// <summary>
        /// These delimiters are shared by every method here, so changing one changes the IntroItems
        /// format all of them expect.
        /// </summary>
        static char _wordDelimeter = '#';
        static char _groupDelimeter = '|';
        static char _sentenceDelimiter = ';';

        public static List<QuestionModelGrammar> GetGrammarData(UnitData uData)
        {
            var sentences = uData.IntroItems.AsMemory().TokenSplit(_sentenceDelimiter);
            var m = new List<QuestionModelGrammar>(sentences.Length);

            for (int i = 0; i < sentences.Length; i++)
            {
                var sentenceAndFalseOption = sentences[i].TokenAt(_groupDelimeter, 0);
                var sentenceWords = new List<string>(sentenceAndFalseOption.ToString().TokenSplit(_wordDelimeter));
                // The second '|' group holds the correct option index; when it does not convert to
                // an int, the index falls back to 0.
                var correctOptionIndex = StringHelper.TokenAt(sentences[i], _groupDelimeter, 1).ToString().ConvertStringToInt() ?? 0;

                for (int j = 0; j < sentenceWords.Count; j++)
                {
                    // CleanWord removes backslashes and English dialect markers and trims each
                    // word before the builder sees it.
                    sentenceWords[j] = ContentData.ContentHelper.CleanWord(sentenceWords[j]);
                }

                GrammarSentenceBuilder gsb = new GrammarSentenceBuilderSEG(1, 0, ConversationLineType.S, uData.UnitId)
                { CorrectSentenceItems = sentenceWords, CorrectOptionIndex = correctOptionIndex };
                m.Add(gsb.CreateGrammarModel());
            }

            return m;
        }

        public static List<QuestionModelGrammar> GetGrammarCorrectionsData(UnitData uData)
        {
            var sentences = uData.IntroItems.TokenSplit(_sentenceDelimiter);
            var m = new List<QuestionModelGrammar>(sentences.Length);

            for (int i = 0; i < sentences.Length; i++)
            {
                // Words here reach the builder as split, without the CleanWord pass that
                // GetGrammarData applies.
                var sentenceWords = new List<string>(StringHelper.TokenAt(sentences[i], _groupDelimeter, 0).TokenSplit(_wordDelimeter));
                var correctOptionIndex = StringHelper.TokenAt(sentences[i], _groupDelimeter, 1).ConvertStringToInt() ?? 0;

                GrammarSentenceBuilder gsb = new GrammarSentenceBuilderSEG(1, 0, ConversationLineType.S, uData.UnitId)
                { CorrectSentenceItems = sentenceWords, CorrectOptionIndex = correctOptionIndex };
                // The third '|' group becomes the only false option: for "I#am#here|1|is" the
                // words are I, am and here, the index is 1 and the false option is "is".
                gsb.FalseOptions.Add(StringHelper.TokenAt(sentences[i], _groupDelimeter, 2));
                m.Add(gsb.CreateGrammarModel());
            }

            return m;
        }

        public static QuestionModelGrammarBatch GetGrammarGapFillData(UnitData uData)
        {
            return new QuestionModelGrammarBatch(GetGrammarData(uData));
        }

        public static List<QuestionModelPhrasePair> GetPhrasePairData(UnitData uData)
        {

            var intro = uData.IntroItems;
            var lst = new List<QuestionModelPhrasePair>();

            var sentences = new List<string>(intro.TokenSplit(_sentenceDelimiter));
            for (int i = 0; i < sentences.Count; i++)
            {
                var s = sentences[i];
                // Each sentence is split on '#', not '|': the first word becomes wordA, the second
                // becomes wordB, and the sentence's position becomes the pair's group, so groups
                // run 0, 1, 2 in input order.
                var wordA = StringHelper.TokenAt(s, _wordDelimeter, 0);
                var wordB = StringHelper.TokenAt(s, _wordDelimeter, 1);

                lst.Add(new QuestionModelPhrasePair { wordA = wordA, wordB = wordB, group = i });
            }

            return lst;
        }
    }
}
