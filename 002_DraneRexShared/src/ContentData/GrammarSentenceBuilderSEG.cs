using DraneRex.Shared.Helpers;
using System.Collections.Generic;

namespace DraneRex.Shared.ContentData
{
    /// <summary>
    /// Description: Sentence builder when SEG loop type is being used. 
    /// </summary>
    class GrammarSentenceBuilderSEG : GrammarSentenceBuilder, IGrammarSentenceBuilder
    {
        /// <summary>
        /// Each builder covers one line; countOfBatch is the total line count and indexInBatch this
        /// line's position, both passed straight to the base.
        /// </summary>
        public GrammarSentenceBuilderSEG(int countOfBatch, int indexInBatch, ConversationLineType conversationLine, int unitId)
            : base(countOfBatch, indexInBatch, conversationLine, unitId)
        {
        }

        public void AddPhases(string phrase, int phraseSectionIndex, List<string> falseOptionsList, UnitData unitData)
        {
            // The phrase is appended, so the newest phrase is always the last correct item and
            // becomes the option index below.
            CorrectSentenceItems.Add(phrase);
            // An empty false option list leaves FalseOptions and CorrectOptionIndex untouched.
            if (falseOptionsList.Count > 0)
            {
                _AddSegFalseOptionsToSentences(falseOptionsList, unitData);
            }
        }

        /// <summary>
        /// Description: Copy the false options and whittle them against the correct option.
        /// </summary>
        private void _AddSegFalseOptionsToSentences(List<string> falseOptions, UnitData unitData)
        {
            // Copied so that removals while whittling do not change the caller's list.
            FalseOptions = TableHelper.ShallowCopyList(falseOptions);

            // The option to fill in is the phrase just added; e.g. with three items the index is
            // 2.
            CorrectOptionIndex = CorrectSentenceItems.Count - 1; //-1 Because index is 0-based
            string correctOption = CorrectSentenceItems[CorrectOptionIndex];
            _WhittleFalseOptions(correctOption, unitData);
        }

        /// <summary>
        /// Description: Whittle options down to a point of fairness. Removes the correct option if a false options contains it.
        /// </summary>
        private void _WhittleFalseOptions(string correctOption, UnitData unitData)
        {
            //Remove correct option from false option list if exists. "A False Option should NOT be the same as the correct Option".
            for (int i = FalseOptions.Count - 1; i >= 0; i--)
            {
                if (FalseOptions[i] == correctOption)
                {
                    FalseOptions.RemoveAt(i);
                }
            }
            //Whittle List Down
            while (FalseOptions.Count > unitData.NumFalseOptions && FalseOptions.Count > 1)
            {
                // The lower bound of 1 keeps the first false option from being removed, and the
                // loop stops at one option even if NumFalseOptions is 0.
                FalseOptions.RemoveAt(rand.Next(1, FalseOptions.Count));
            }

        }

        /// <summary>
        /// Description: Create correct and false options.
        /// </summary>
        public static void CreateSentenceBuilders(List<IGrammarSentenceBuilder> sentenceList, int numberOfConversationLoops, int conversationIndex, UnitData unitData)
        {
            // Non-S conversations give two lines per loop, so counts and indexes are doubled; e.g.
            // loop index 3 gives lines 6 and 7.
            const int NUM_OF_EXPECTED_CONVERSATIONS = 2;

            if (unitData.TypeOfConversation == Conversation.S)
            {
                sentenceList.Add(new GrammarSentenceBuilderSEG(numberOfConversationLoops, conversationIndex, ConversationLineType.S, unitData.UnitId));
            }
            else
            {
                // The first line of a pair is the question for Q_A and QAQA, otherwise a plain
                // sentence.
                sentenceList.Add(new GrammarSentenceBuilderSEG(numberOfConversationLoops * NUM_OF_EXPECTED_CONVERSATIONS, conversationIndex * NUM_OF_EXPECTED_CONVERSATIONS, (unitData.TypeOfConversation == Conversation.QA || unitData.TypeOfConversation == Conversation.QAQA) ? ConversationLineType.Q : ConversationLineType.S, unitData.UnitId));
                // The odd index (2n+1) is the second line of the pair: the answer for Q_A and
                // QAQA, otherwise a plain sentence.
                sentenceList.Add(new GrammarSentenceBuilderSEG(numberOfConversationLoops * NUM_OF_EXPECTED_CONVERSATIONS, (conversationIndex * NUM_OF_EXPECTED_CONVERSATIONS) + 1, (unitData.TypeOfConversation == Conversation.QA || unitData.TypeOfConversation == Conversation.QAQA) ? ConversationLineType.A : ConversationLineType.S, unitData.UnitId));
            }
        }

        public QuestionModelGrammar ToGrammarModel(ShuffleManager shuffleManager, RawSentenceData rawSentenceData, UnitData unitData)
        {
            // Punctuation is added before the model is built so the model holds the finished
            // sentence.
            AddPunctuation();
            QuestionModelGrammar grammarModel = CreateGrammarModel();

            return grammarModel;
        }
    }
}
