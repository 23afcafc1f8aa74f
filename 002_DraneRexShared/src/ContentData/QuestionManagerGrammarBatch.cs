/*
 * Hands out grammar question batches for a unit and tops up the list as play nears its end.
 * PreloadStaticDataAsync constructs the manager, awaits the base LoadData to collect unit data,
 * then generates preloadDataCount batches into questionData. LoadQuestionData is called with the
 * current index and does nothing until that index is within bufferMinSpareDataCount of the end.
 * Then it either merges a finished background buffer into questionData, starts a background fill
 * of bufferDataLoadCount batches, or, while a fill is still running and the last batch is reached,
 * adds one batch synchronously. All batch generation runs under the base class's static lock.
 */
using DraneRex.Shared.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DraneRex.Shared.ContentData
{
    public class QuestionManagerGrammarBatch : QuestionManagerGrammarDataLoader, IQuestionManager
    {
        /// <summary>
        /// Filled by the background task that LoadQuestionData starts. Each fill replaces it with a
        /// fresh list. A later call merges it into questionData and then clears it.
        /// </summary>
        List<QuestionModelGrammarBatch> bufferedQuestionData = null;
        bool isBufferingData = false;

        int bufferMinSpareDataCount;
        int preloadDataCount;
        int bufferDataLoadCount;

        public Models.GameLoopType GameType { get; private set; }
        public int UnitId { get; private set; }

        public List<QuestionModelGrammarBatch> questionData = new List<QuestionModelGrammarBatch>(2);

        public QuestionManagerGrammarBatch(UnitData uData, int preloadDataCount, int bufferDataLoadCount, int bufferMinSpareDataCount) : base(uData)
        {
            bufferedQuestionData = new List<QuestionModelGrammarBatch>(bufferDataLoadCount);

            this.preloadDataCount = preloadDataCount;
            this.bufferDataLoadCount = bufferDataLoadCount;
            this.bufferMinSpareDataCount = bufferMinSpareDataCount;

            GameType = uData.GameLoop;
            UnitId = uData.UnitId;
        }
        public static async Task<QuestionManagerGrammarBatch> PreloadStaticDataAsync(UnitData unitData, int preloadDataCount, int bufferDataLoadCount, int bufferMinSpareDataCount)
        {
            var questionManager = new QuestionManagerGrammarBatch(unitData, preloadDataCount, bufferDataLoadCount, bufferMinSpareDataCount);
            await questionManager.LoadData();
            questionManager.questionData = questionManager.GetGrammarBatchList(preloadDataCount);
            return await Task.FromResult(questionManager);
        }

        public List<QuestionModelGrammarBatch> GetGrammarBatchList(int numBatches)
        {
            var questionDataList = new List<QuestionModelGrammarBatch>(numBatches);
            lock (_generatorLock)
            {
                for (var i = 0; i < numBatches; i++)
                {
                    // Each batch comes from one unit that shuffleManager picks from unitDataList,
                    // so LoadData must have filled that list first.
                    questionDataList.Add(new QuestionModelGrammarBatch(GrammarDataExtractor.GenerateSentences(unitDataList[shuffleManager.Shuffle(unitDataList.Count)], parentUnit, shuffleManager)));
                }
            }
            
            return questionDataList;
        }

        public void LoadQuestionData(int currentQuestionIndex)
        {
            // Example: with 10 batches and bufferMinSpareDataCount 3, indexes 0 to 6 return here,
            // and index 7 onward starts the top-up.
            if (currentQuestionIndex < (questionData.Count - bufferMinSpareDataCount)) { return; }

            if (!isBufferingData && bufferedQuestionData.Count > 0)
            {
                questionData = TableHelper.CopyFromListToList(bufferedQuestionData, questionData);
                bufferedQuestionData.Clear();
                return;
            }
            if (!isBufferingData)
            {
                Task.Run(() =>
                {
                    return _BufferQuestionData();
                });
                return;
            }
            // While a fill is still running, only reaching the last batch generates a batch
            // synchronously instead of waiting for the fill.
            if (currentQuestionIndex >= questionData.Count - 1)
            {
                questionData = TableHelper.CopyFromListToList(GetGrammarBatchList(1), questionData);
            }
        }
        private async Task<bool> _BufferQuestionData()
        {
             isBufferingData = true;
             bufferedQuestionData = GetGrammarBatchList(bufferDataLoadCount);
             isBufferingData = false;
            return await Task.FromResult(true);
        }
        public QuestionModelGrammarBatch GetQuestionDataByIndex(int questionIndex)
        {
            // One batch is generated on demand when the index is at or past the end, before the
            // list is read.
            if (questionIndex >= questionData.Count)
            {
                questionData = TableHelper.CopyFromListToList(GetGrammarBatchList(1), questionData);
            }
            return questionData[questionIndex];
        }
        public void Destroy()
        {
            questionData.Clear();
        }
    }
}
