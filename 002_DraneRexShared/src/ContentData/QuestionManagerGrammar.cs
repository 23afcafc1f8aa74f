using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static DraneRex.Shared.Helpers.TableHelper;
using static DraneRex.Shared.Helpers.StringHelper;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;
using System;

namespace DraneRex.Shared.ContentData
{
    /// <summary>
    /// Description: Generates grammar sentences from the loaded unit data.
    /// Note: Extract/Transform/Clean the data into a QuestionModel object.
    /// </summary>
    public class QuestionManagerGrammar : QuestionManagerGrammarDataLoader, IQuestionManager
    {
        public GameLoopType GameType { get; private set; }

        public int UnitId { get; private set; }

        /// <summary>
        /// Description: Main Question Data.
        /// </summary>
        public List<QuestionModelGrammar> questionData = new List<QuestionModelGrammar>(14);

        /// <summary>
        /// Description: Buffer Student Questions in advance when he/she is a few after QuestionGroupLength.
        /// </summary>
        private List<QuestionModelGrammar> bufferedQuestionData;
        private bool isBufferingData;
        private int bufferMinSpareDataCount;//A few questions left before buffering. Can Bufffer without hitting this index through user rushing.
        private int preloadDataCount;
        private int bufferDataLoadCount;

        public QuestionManagerGrammar(UnitData uData, int preloadDataCount, int bufferDataLoadCount, int bufferMinSpareDataCount) : base(uData)
        {
            bufferedQuestionData = new List<QuestionModelGrammar>(bufferDataLoadCount);
            this.preloadDataCount = preloadDataCount;
            this.bufferDataLoadCount = bufferDataLoadCount;
            this.bufferMinSpareDataCount = bufferMinSpareDataCount;

            GameType = uData.GameLoop;
            UnitId = uData.UnitId;
        }

        /// <summary>
        /// Description: Load some data then buffer data upon future requests.
        /// </summary>
        public static async Task<QuestionManagerGrammar> PreloadStaticDataAsync(UnitData unitData, int preloadDataCount, int bufferDataLoadCount, int bufferMinSpareDataCount)
        {
            QuestionManagerGrammar questionManager = new QuestionManagerGrammar(unitData, preloadDataCount, bufferDataLoadCount, bufferMinSpareDataCount);
            await questionManager.LoadData();
            questionManager.questionData = questionManager.GetGrammarSentenceList(preloadDataCount);
            return await Task.FromResult(questionManager);
        }

        /// <summary>
        /// Description: Load GrammarSentneceList based on number of sentences.
        /// Transform and extract all of grammar data down to conversation/sentences.
        /// </summary>
        private List<QuestionModelGrammar> GetGrammarSentenceList(int numSentences, List<QuestionModelGrammar> grammarList = null)
        {
            //Handle recursive calls
            List<QuestionModelGrammar> GrammarList = grammarList ?? new List<QuestionModelGrammar>(numSentences);
            int previousCount = GrammarList.Count;

            // Every generator shares one shuffleManager, so generation is serialised.
            lock (_generatorLock)
            {//Need this lock because, all singles/tasks are sharing Shuffler object as data source to generate random numbers.

                //(1)The "UnitData" contains data that's however for QuestionManagerVocab class. In this class, we need to get them down to "Sentence". So you will find some references to 'parentUnit' and 'unitDataList'
                //(2)Create a list of Chapters and select one randomly from the list.(the reason is to ensure that those with more data won't have higher chance of being selected depending on the type of the data and number generator used.)
                List<int> chapterIdList = new List<int>();
                // Distinct chapters are listed so each chapter is equally likely whatever its unit
                // count.
                foreach (UnitData eachUnit in unitDataList)
                {
                    if (!chapterIdList.Contains(eachUnit.ChapterId))
                    {
                        chapterIdList.Add(eachUnit.ChapterId);
                    }
                }

                // The loop runs numSentences + 1 times; GenerateSentences may add several items
                // each time.
                for (int i = 0; i <= numSentences; i++)
                {
                    //Select random Chapter, Pick all Data sets in that Chapter and finally Pick random data set.
                    //Ensures chapter selection has a uniform distribution rather than being affected by data count in Chapter.
                    int randomUnitIndex = shuffleManager.Shuffle(chapterIdList.Count);

                    List<UnitData> chapterUnitDataList = unitDataList.FindAll(x => x.ChapterId == chapterIdList[randomUnitIndex]);

                    UnitData element = chapterUnitDataList[shuffleManager.Shuffle(chapterUnitDataList.Count)];
                    GrammarList = GrammarDataExtractor.GenerateSentences(GrammarList, element, parentUnit, shuffleManager);

                }
            }

            // Duplicates are removed outside the lock; a shortfall starts another pass that keeps
            // the list gathered so far.
            GrammarList = RemoveDupicates(GrammarList, numSentences);
            if (GrammarList.Count < numSentences && GrammarList.Count > previousCount)
            {
                // Recursion continues only while a pass adds new distinct sentences.
                GrammarList = GetGrammarSentenceList(numSentences, GrammarList);
            }


            return GrammarList;
        }

        /// <summary>
        /// Description: Add more data buffers to questionData when user has reached close to the end.
        /// </summary>
        public void LoadQuestionData(int currentQuestionIndex)
        {

            // Refill starts once fewer than bufferMinSpareDataCount questions remain ahead.
            if (currentQuestionIndex >= questionData.Count - bufferMinSpareDataCount)
            {
                // Finished buffer data is moved in first; a new buffer run starts only on a later
                // call.
                if (isBufferingData == false && bufferedQuestionData.Count > 0) /*If false && buffered data exist*/
                {
                    questionData = bufferedQuestionData.CopyFromListToList(questionData);
                    bufferedQuestionData.Clear();
                }
                else if (isBufferingData == false)//Go get more and set it to the bufferedQuestionData.
                {
                    // Runs in the background without being awaited; isBufferingData is set inside
                    // the task, so two calls in a row may both start one.
                    _ = Task.Run(() => _BufferQuestionData());
                }
                else if (currentQuestionIndex >= questionData.Count - 1) //Wait for buffered data!
                {
                    // The learner has reached the last question while buffering is still running,
                    // so one is built at once.
                    questionData = GetGrammarSentenceList(1).CopyFromListToList(questionData); //Create one immediately because it seems like students are working faster than can buffer data.
                }
            }
        }
        private async Task<bool> _BufferQuestionData()
        {
            isBufferingData = true;
            bufferedQuestionData = GetGrammarSentenceList(bufferDataLoadCount);
            isBufferingData = false;

            return await Task.FromResult(true);
        }


        public QuestionModelGrammar GetQuestionDataByIndex(int questionIndex)
        {
            if (questionIndex >= questionData.Count)
            {
                // Adds one question when the index is past the end; an index more than one past
                // the end still throws.
                questionData = GetGrammarSentenceList(1).CopyFromListToList(questionData);
            }
            return questionData[questionIndex];
        }

        /// <summary>
        /// Description: Add the given questions, 'A', to questionData and return it.
        /// </summary>
        public List<QuestionModelGrammar> _AddToQuestionDataList(List<QuestionModelGrammar> A)
        {
            for (int i = 0; i < A.Count; i++)
            {
                questionData.Add(A[i]);
            }
            return questionData;
        }

        /// <summary>
        /// Description: Dimiss all data.
        /// </summary>
        public void Destroy()
        {
            questionData.Clear();
        }
    }
}
