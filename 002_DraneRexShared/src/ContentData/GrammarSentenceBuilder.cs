using System;
using System.Collections.Generic;
using System.Text;
using DraneRex.Shared.Config;
using DraneRex.Shared.Models;

namespace DraneRex.Shared.ContentData
{
    internal abstract class GrammarSentenceBuilder
    {
        /// <summary>
        /// This single static Random is not thread-safe.
        /// </summary>
        protected static Random rand = new Random();

        private int _indexInBatch;
        private int _countOfBatch;
        private int _unitId;

        protected ConversationLineType ConversationLine;
        public int CorrectOptionIndex { get; set; }
        public List<string> CorrectSentenceItems { get; set; }
        public List<string> FalseOptions { get; set; }

        public GrammarSentenceBuilder(int countOfBatch, int indexInBatch, ConversationLineType conversationLine, int unitId)
        {
            this._countOfBatch = countOfBatch;
            this._indexInBatch = indexInBatch;
            this._unitId = unitId;
            this.ConversationLine = conversationLine;
            this.CorrectSentenceItems = new List<string>();
            this.FalseOptions = new List<string>(2);
        }

        /// <summary>
        /// The static builders are shared by every instance, so model creation must not run on two
        /// threads at once.
        /// </summary>
        protected static StringBuilder _phraseBuilder = new StringBuilder(128);

        private static StringBuilder sentenceAppender = new StringBuilder(128);

        #region Create Grammar Model
        /// <summary>
        /// This was implemented with how DQ works hence the existence of the class variables ... which need to be changed to local if we make a per thread sentence builder
        /// </summary>
        /// <returns>A spoken text value to be synthesized sans phonetic information</returns>
        private static string _GenerateSpokenSentenceWithPronunciation(List<string> correctSentenceItems)
        {
            sentenceAppender.Clear();
            for (int j = 0; j < correctSentenceItems.Count; j++)
            {
                string item = correctSentenceItems[j];

                // abc, def.
                // xxx xxx (extra white space appended that doesn't get handled in StringHelper since potential for word wrap (for lang ??) is hard to detect
                if (sentenceAppender.Length > 0 && item.Substring(0, 1) != "'" && item.Substring(0, 1) != "’")
                {
                    sentenceAppender.Append(" ");
                }

                sentenceAppender.Append(ContentHelper.SetWithPronunciation(item));
            }

            return sentenceAppender.ToString();
        }

        /// <summary>
        /// Used to perform logic required for writtenText the expected answer in the API model
        /// </summary>
        /// <returns>A written text value sans phonetic information to be used to present the answer to the user in a nice format</returns>
        private static string _GenerateWrittenSentenceWithoutPronunciation(List<string> CorrectSentenceItems, int CorrectOptionIndex, ref int maskStart, ref int maskEnd)
        {
            sentenceAppender.Clear();
            for (int j = 0; j < CorrectSentenceItems.Count; j++)
            {
                string item = CorrectSentenceItems[j];
                
                // abc, def.
                // xxx xxx (extra white space appended that doesn't get handled in StringHelper since potential for word wrap (for lang ??) is hard to detect
                if (sentenceAppender.Length > 0 && item[0] != '\'')
                {
                    sentenceAppender.Append(" ");
                }

                // This is only for 1 occurance of a HTML tag being present per line, index is tracked and set in the API model for html insertion by front-end
                if (j == CorrectOptionIndex)
                {
                    maskStart = sentenceAppender.Length;
                }

                sentenceAppender.Append(ContentHelper.SetWithoutPronunciation(item));
                
                // This is only for 1 occurance of a HTML tag being present per line, index is tracked and set in the API model for html insertion by front-end
                if (j == CorrectOptionIndex)
                {
                    maskEnd = sentenceAppender.Length;
                }
            }

            return sentenceAppender.ToString();
        }

        /// <summary>
        /// Sets spoken text as a pair of arrays (speech and written), and if under single line / single sentence mode
        /// (i.e. test script data sets vs standard data sets) merges overlapping lines to output a valid 1 line response
        /// for TTS on the front-end / server (locale only disply)
        /// </summary>
        private static (string[] spokenText, string[] writtenText) _SetPronunication(List<string> correctSentenceItems, List<string> falseOptions)
        {
            // The layout is the sentence items first, followed by the false options at offset
            // correctSentenceItems.Count.
            int dataCount = correctSentenceItems.Count + falseOptions.Count;
            string[] writtenText = new string[dataCount];
            string[] spokenText = new string[dataCount];
            for (int i = 0; i < correctSentenceItems.Count; i++)
            {
                writtenText[i] = ContentHelper.SetWithoutPronunciation(correctSentenceItems[i]);
                string pronunciation = ContentHelper.SetWithPronunciation(correctSentenceItems[i]);

                // NOTE: Sentences that begin with an apostrophe initially will not set spoken text
                if (i > 0 && pronunciation.Length > 0)
                {
                    if ((pronunciation.Substring(0, 1) == "'" || pronunciation.Substring(0, 1) == "’"))
                    {
                        spokenText[i] = spokenText[i - 1] + pronunciation;
                        continue;
                    }
                }
                spokenText[i] = pronunciation;
            }

            for (int i = 0; i < falseOptions.Count; i++)
            {
                writtenText[correctSentenceItems.Count + i] =
                    ContentHelper.SetWithoutPronunciation(falseOptions[i]);
                spokenText[correctSentenceItems.Count + i] =
                    ContentHelper.SetWithPronunciation(falseOptions[i]);
            }

            return (spokenText, writtenText);
        }

        /// <summary>
        /// Used for the testing console to view expected answers
        /// </summary>
        private static string _GenerateWrittenSentenceWithoutAnswerMarked(List<string> correctSentenceItems, int correctOptionIndex)
        {
            string writtenSentenceValue = "";
            for (int j = 0; j < correctSentenceItems.Count; j++)
            {
                string item = correctSentenceItems[j];
                // abc, def.
                // xxx xxx (extra white space appended that doesn't get handled in StringHelper)
                if (writtenSentenceValue != "" && item.Substring(0, 1) != "'" && item.Substring(0, 1) != "’")
                {
                    writtenSentenceValue += " ";
                }
                writtenSentenceValue +=
                    ContentHelper.SetWithoutPronunciation(j == correctOptionIndex
                        ? "[ " + item + " ]"
                        : item);
            }
            return writtenSentenceValue;
        }

        #endregion

        /// <summary>
        /// Requires at least one item and a non-empty last item, otherwise indexing throws.
        /// </summary>
        protected void AddPunctuation()
        {
            string lastWordFromLastPhrase = this.CorrectSentenceItems[this.CorrectSentenceItems.Count - 1];
            switch (lastWordFromLastPhrase[lastWordFromLastPhrase.Length - 1])
            {
                case '.':
                case '?':
                // A trailing comma is treated as final punctuation, so no period is added.
                case ',':
                    // Already has ending punctuation
                    break;
                default:
                    // Add punctuation if we found a specified character
                    char? characterValueOrNull;
                    characterValueOrNull = null;

                    // Statement and answer lines end with '.', question lines with '?', and any
                    // other line type gets nothing.
                    if (this.ConversationLine == ConversationLineType.S ||
                        this.ConversationLine == ConversationLineType.A)
                    {
                        characterValueOrNull = '.';
                    }
                    else if (this.ConversationLine == ConversationLineType.Q)
                    {
                        characterValueOrNull = '?';
                    }

                    if (characterValueOrNull.HasValue)
                    {
                        this.CorrectSentenceItems[CorrectSentenceItems.Count - 1] += characterValueOrNull.ToString();
                        // When the blank is the last item, the false options get the same ending
                        // so they still match the answer format.
                        if (this.CorrectOptionIndex == this.CorrectSentenceItems.Count - 1)
                        {
                            for (int i = 0; i < this.FalseOptions.Count; i++)
                            {
                                this.FalseOptions[i] += characterValueOrNull.ToString();
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Creates a grammar model for returning from API to client / server (locale based)
        /// </summary>
        public QuestionModelGrammar CreateGrammarModel()
        {
            // The mask stays 0..0 if CorrectOptionIndex is outside the item range.
            int maskStart = 0;
            int maskEnd = 0;
            string spokenSentenceValue = _GenerateSpokenSentenceWithPronunciation(this.CorrectSentenceItems);
            string writtenSentenceValue =
                    _GenerateWrittenSentenceWithoutPronunciation(this.CorrectSentenceItems, this.CorrectOptionIndex, ref maskStart, ref maskEnd);

            History historyItem = new History()
            {
                Sentence = writtenSentenceValue,
                SpokenText = spokenSentenceValue,
                MaskStart = maskStart,
                MaskEnd = maskEnd
            };

            var faceVal = _SetPronunication(this.CorrectSentenceItems, this.FalseOptions);

            return new QuestionModelGrammar(
                this._unitId,
                this._indexInBatch,
                this._countOfBatch,
                this.CorrectOptionIndex,
                this.ConversationLine,
                this.CorrectSentenceItems.Count,
                this.FalseOptions.Count,
                faceVal.spokenText,
                faceVal.writtenText,
                historyItem,
                spokenSentenceValue,
                writtenSentenceValue,
                MainConfig.Debug.RunDataTestScripts
                ? _GenerateWrittenSentenceWithoutAnswerMarked(CorrectSentenceItems, CorrectOptionIndex)
                : null);
        }
    }
}
