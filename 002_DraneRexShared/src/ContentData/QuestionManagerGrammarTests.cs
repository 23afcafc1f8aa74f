/*
 * Diagnostic subclass of the grammar loader that generates sentences for each loaded unit. It
 * writes text and statistics files through the IFileAccessHelper resolved from ServiceContainer.
 * The base LoadData has to be awaited first, since both methods loop over unitDataList, which
 * starts empty. GetRandomisedGrammarSentenceList measures how many sentences RemoveDupicates
 * discards per unit. FullDataExport switches the shuffle manager to non-random mode and exports
 * every sentence per unit. Both reset the shuffle manager after each unit and share one static
 * output builder.
 */
using DraneRex.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Text;

namespace DraneRex.Shared.ContentData
{
    public class QuestionManagerGrammarTests : QuestionManagerGrammarDataLoader
    {
        /// <summary>
        /// Static and sized for two million characters. It is cleared at the start of each unit, so
        /// it only ever holds one unit's text.
        /// </summary>
        static StringBuilder textOutput = new StringBuilder("", 2000000);

        public QuestionManagerGrammarTests(UnitData uData) : base(uData)
        {
        }

        public List<QuestionModelGrammar> GetRandomisedGrammarSentenceList(int numSentences)
        {
            var numTimeReSuffleReAttemptedLog = "";

            var qList = new List<QuestionModelGrammar>(numSentences);
            for (var ii = 0; ii < unitDataList.Count; ii++)
            {
                textOutput.Clear();

                qList.Clear();
                // Runs numSentences + 1 generation calls per unit; for example, 10 requested gives
                // 11 calls.
                for (var i = 0; i <= numSentences; i++)
                {
                    UnitData uData = unitDataList[shuffleManager.Shuffle(unitDataList.Count, ii)];
                    qList = GrammarDataExtractor.GenerateSentences(qList, uData, parentUnit, shuffleManager);
                }

                var countBeforeRemoveDuplicates = qList.Count;

                qList = RemoveDupicates(qList, numSentences);

                for (var i = 0; i < qList.Count; i++)
                {
                    if (qList[i].WrittenTextValueWithAnswerMarked != null)
                    {
                        textOutput.Append(qList[i].WrittenTextValueWithAnswerMarked + "\n");
                    }

                }


                // Flags units where fewer than 80% survive. Example: 100 generated and 75 kept
                // gives 0.75, a warning, and "Wasted: 25/100".
                if (((double)qList.Count / countBeforeRemoveDuplicates) < 0.8)
                {
                    numTimeReSuffleReAttemptedLog += unitDataList[ii].UnitKey + "*********************************************** WARNING (>20% wasted): ";
                }
                numTimeReSuffleReAttemptedLog += unitDataList[ii].UnitKey + " Reshuffle attempts: " + _reshuffleAttemptsLastForDebug.ToString() + ", Wasted: " + (countBeforeRemoveDuplicates - qList.Count).ToString() + "/" + countBeforeRemoveDuplicates.ToString() + "\n";


                shuffleManager.Reset();
            }

            ServiceContainer.Resolve<Interfaces.IFileAccessHelper>().WriteDataToAccessibleFolder("AA_Sentence_Log_Stats.txt", numTimeReSuffleReAttemptedLog);
            // Only the list from the last unit processed is returned, while the log covers all
            // units.
            return qList;
        }
        public void FullDataExport()
        {
            var lastTestLog = "";

            var qList = new List<QuestionModelGrammar>(100);

            shuffleManager.SetToNonRandomMode(true);

            var totalSentences = 0;
            for (var ii = 0; ii < unitDataList.Count; ii++)
            {
                textOutput.Clear();
                qList.Clear();

                System.GC.Collect(2);

                int memCleanCount = 0;
                int countSentences = 0;
                // Generation repeats until the non-random shuffle reports IsAtEndOfWind. Reset
                // then prepares it for the next unit.
                while (!shuffleManager.IsAtEndOfWind)
                {
                    qList.Clear();
                    memCleanCount++;
                    // Forces a full collection every 1001 iterations, because the counter must
                    // exceed 1000 before it is reset.
                    if (memCleanCount > 1000)
                    {
                        System.GC.Collect(2);
                        memCleanCount = 0;
                    }
                    UnitData uData = unitDataList[shuffleManager.Shuffle(unitDataList.Count, ii)];
                    qList = GrammarDataExtractor.GenerateSentences(qList, uData, parentUnit, shuffleManager);

                    for (var i = 0; i < qList.Count; i++)
                    {
                        if (qList[i].WrittenTextValueWithAnswerMarked != null)
                        {
                            textOutput.Append(qList[i].WrittenTextValueWithAnswerMarked + "\n");
                            countSentences++;

                            // Sentences with no false options are logged as errors against the
                            // unit.
                            if (qList[i].CountFalsePhrases == 0)
                            {
                                lastTestLog += unitDataList[ii].UnitKey + string.Format(" No options Error in {0} with sentence {1}", unitDataList[ii].UnitKey, qList[i].WrittenTextValueWithAnswerMarked) + "\n";
                            }
                        }
                    }
                }
                lastTestLog += unitDataList[ii].UnitKey + " Number of Sentences: " + countSentences.ToString() + "\n";

                totalSentences += countSentences;

                // File name example: UnitId -7 and UnitKey U1 give Sentence_Output_007_U1.txt,
                // with the absolute value padded to three digits.
                _WriteData(textOutput.ToString(), unitDataList[ii], string.Format("Sentence_Output_{0:000}_", Math.Abs(unitDataList[ii].UnitId)));
                shuffleManager.Reset();
            }

            // The grand total is placed at the top of the log before it is written.
            lastTestLog = " Total Number of Sentences: " + totalSentences.ToString() + "\n" + lastTestLog;

            ServiceContainer.Resolve<Interfaces.IFileAccessHelper>().WriteDataToAccessibleFolder("AA_Full Export Stats.txt", lastTestLog);
        }
        private void _WriteData(string textOutput, UnitData uData, string prefix)
        {
            ServiceContainer.Resolve<Interfaces.IFileAccessHelper>().WriteDataToAccessibleFolder(prefix + uData.UnitKey + ".txt", textOutput);
        }
    }
}
