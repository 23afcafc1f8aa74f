/*
 * Builds category and word pairs for a unit from rows in PHRASE_PAIRS_DATA. PreloadStaticDataAsync
 * loads the rows, which also closes the content database, and generates preloadDataCount pairs
 * into QuestionData. GetQuestionData returns that list, generating a new one whenever its size
 * differs from the preload count. Each row's DataItem holds groups separated by '_', whose words
 * are separated by '|'. Each pair joins the row's Category with one cleaned word.
 */
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DraneRex.Shared.ContentData
{
    public class QuestionManagerPhrasePairs : IQuestionManager
    {
        List<RawPhrasePairData> blobList;
        ShuffleManager shuffleManager;
        UnitData unitData;

        public List<QuestionModelPhrasePair> QuestionData;

        int _preloadDataCount;

        public GameLoopType GameType { get; private set; }
        public int UnitId { get; private set; }

        public QuestionManagerPhrasePairs(UnitData uData, int preloadDataCount)
        {
            unitData = uData;
            _preloadDataCount = preloadDataCount;
            QuestionData = new List<QuestionModelPhrasePair>(preloadDataCount); 
            shuffleManager = new ShuffleManager();

            GameType = uData.GameLoop;
            UnitId = uData.UnitId;
        }

        private async Task<List<RawPhrasePairData>> LoadData()
        {
            blobList = await DatabaseManager.GetFromOpenDatabaseAsync<RawPhrasePairData>( DataBaseType.CONTENT_DATA, _GetPhrasePairDataBlobQuery(unitData));
            await DatabaseManager.CloseDatabase(DataBaseType.CONTENT_DATA);
            return blobList;
        }
        private List<QuestionModelPhrasePair> GenerateData(int requestedNumberOfPairs)
        {
            var pList = new List<QuestionModelPhrasePair>();

            // If preloading did not run, the rows are loaded on first use by waiting on LoadData's
            // result.
            blobList = blobList ?? LoadData().Result;

            // No more pairs can be requested than the blobs hold as distinct category/word pairs.
            var distinctPairs = new HashSet<(string, string)>();
            foreach (var b in blobList)
                foreach (var g in b.DataItem.Split('_', System.StringSplitOptions.RemoveEmptyEntries))
                    foreach (var w in g.Split('|', System.StringSplitOptions.RemoveEmptyEntries))
                        distinctPairs.Add((b.Category, ContentHelper.CleanWord(w)));
            // Capping the request at the number of distinct pairs lets the loop below finish.
            // Example: 5 requested with 3 distinct pairs yields 3.
            requestedNumberOfPairs = System.Math.Min(requestedNumberOfPairs, distinctPairs.Count);

            while (pList.Count < requestedNumberOfPairs)
            {
                var rndBlobIndex = shuffleManager.Shuffle(blobList.Count);
                var blob = blobList[rndBlobIndex];
                // Row, group and word are each picked by shuffleManager, and empty segments are
                // dropped by RemoveEmptyEntries.
                var d = blob.DataItem.Split('_', System.StringSplitOptions.RemoveEmptyEntries);
                var str = d[shuffleManager.Shuffle(d.Length)].Split('|', System.StringSplitOptions.RemoveEmptyEntries);

                string cleaneString = str[shuffleManager.Shuffle(str.Length)];
                cleaneString = ContentHelper.CleanWord(cleaneString);
                // group records the index of the row the pair came from.
                pList.Add(new QuestionModelPhrasePair() { wordA = blob.Category, wordB = cleaneString, group = rndBlobIndex });

                if (pList.Count>1)
                {
                    // Any earlier copy of the new pair is removed, so the newest copy is kept and
                    // the count only grows when the pair is new.
                    for (var i = pList.Count - 2; i >= 0; i--)
                    {
                        var lastP = pList[i];
                        if (lastP.wordA == blob.Category && lastP.wordB == cleaneString)
                        {
                            pList.RemoveAt(i);
                        }

                    }
                }

                shuffleManager.LastElementReached();
            }
            return pList;
        }
        private string _GetPhrasePairDataBlobQuery(UnitData unitData)
        {
            // Single quotes in UnitKey are doubled for the SQL literal.
            return "Select * From [PHRASE_PAIRS_DATA] Where Unit = '" + unitData.UnitKey?.Replace("'", "''") + "'";
        }

        public static async Task<QuestionManagerPhrasePairs> PreloadStaticDataAsync(UnitData unitData, int preloadDataCount)
        {
            var questionManager = new QuestionManagerPhrasePairs(unitData, preloadDataCount);
            await questionManager.LoadData();
            questionManager.QuestionData = questionManager.GenerateData(preloadDataCount);
            return await Task.FromResult(questionManager);
        }
        public List<QuestionModelPhrasePair> GetQuestionData()
        {
            // After Destroy, or when fewer distinct pairs exist than _preloadDataCount, the count
            // differs and every call generates a fresh list.
            if (QuestionData.Count != _preloadDataCount)
            {
                QuestionData.Clear();
                QuestionData = GenerateData(_preloadDataCount);
            }
            return QuestionData;
        }
        public void Destroy()
        {
            QuestionData.Clear();
        }
    }
}
