/*
 * Holds the sentence list from one GrammarDataExtractor.GenerateSentences call as one batch for
 * QuestionManagerGrammarBatch.
 */
using System.Collections.Generic;

namespace DraneRex.Shared.ContentData
{
    public class QuestionModelGrammarBatch
    { public List<QuestionModelGrammar> SentenceList;
        public QuestionModelGrammarBatch(List<QuestionModelGrammar> sentenceList)
        {
            SentenceList = sentenceList;
        }
    }
}
