/*
 * Reads vocabulary card rows from VOCAB_IMAGE_CONFIG in the content database.
 * PreloadStaticDataAsync fills QuestionData through GetVocabList, which queries a fixed list of
 * six keys. GetQuestionDataByIndex reads from that list directly. Static helpers fetch editable
 * rows or non-editable composite rows. GetCompositePictureDataCsvString merges the non-editable
 * composites with supplied cards into CSV text.
 */
using DraneRex.Shared.Helpers;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DraneRex.Shared.ContentData
{
    public class QuestionManagerVocabCards : IQuestionManager
    {
        public List<QuestionModelVocabCard> QuestionData;

        public Models.GameLoopType GameType { get; private set; }
        public int UnitId { get; private set; }

        public QuestionManagerVocabCards(UnitData unitData, int preloadDataCount)
        {
            QuestionData = new List<QuestionModelVocabCard>(preloadDataCount);

            GameType = unitData.GameLoop;
            UnitId = unitData.UnitId;
        }

        public static async Task<QuestionManagerVocabCards> PreloadStaticDataAsync(UnitData unitData, int preloadDataCount)
        {
            var questionManager = new QuestionManagerVocabCards(unitData, preloadDataCount);
            questionManager.QuestionData = await questionManager.GetVocabList(preloadDataCount);
            return await Task.FromResult(questionManager);
        }
        public QuestionModelVocabCard GetQuestionDataByIndex(int questionIndex)
        {
            // Nothing is generated here, so an index outside QuestionData throws
            // ArgumentOutOfRangeException.
            return QuestionData[questionIndex];
        }
        public async Task<List<QuestionModelVocabCard>> GetVocabList(int count)
        {
            var queryList = new List<string>();
            queryList.Add("cat");
            queryList.Add("apples");
            queryList.Add("actor");
            queryList.Add("you");
            queryList.Add("builder");
            queryList.Add("tall_ind");
            return await _GetVocabInfo(_GetVocabInfoQuery(queryList));
        }
        private static async Task<List<QuestionModelVocabCard>> _GetVocabInfo(string query)
        {
            return await DatabaseManager.GetFromOpenDatabaseAsync<QuestionModelVocabCard>( DataBaseType.CONTENT_DATA,query);
        }
        private static string _GetVocabInfoQuery(List<string> vocabList)
        {
            // Example: keys cat and you give Select * From [VOCAB_IMAGE_CONFIG] Where (Key = 'cat'
            // Or Key = 'you').
            var vocabJoins = "Select * From [VOCAB_IMAGE_CONFIG] Where (";
            for (var i = 0; i < vocabList.Count; i++)
            {
                vocabJoins += "Key = '" + vocabList[i] + "'";
                vocabJoins += (i < vocabList.Count - 1) ? " Or " : ")";
            }
            return vocabJoins;
        }
        public static async Task<List<QuestionModelVocabCard>> GetEditableVocabList()
        {
            // CfgEditable '1' selects editable rows, while the composite export below uses the '0'
            // rows.
            return await _GetVocabInfo("Select * From [VOCAB_IMAGE_CONFIG] Where CfgEditable = '1' ");
        }
        public static async Task<List<QuestionModelVocabCard>> GetNonEditableCompositeVocabList()
        {
            return await _GetVocabInfo("Select * From [VOCAB_IMAGE_CONFIG] Where CfgEditable = '0' And CfgType = 'COMPOSITE'");
        }
        public static async Task<string> GetCompositePictureDataCsvString(List<QuestionModelVocabCard> VocabData)
        {
            var nonEditableList = await GetNonEditableCompositeVocabList();

            // TableHelper.MergeListsIntoNewList does the merging, with the database composites
            // passed first and the supplied cards second.
            var allVocab= TableHelper.MergeListsIntoNewList(nonEditableList, VocabData);

            // The header names eleven columns. Each card adds one line from GetCSVLine, each
            // preceded by a newline, so the text has no trailing newline.
            var outputString = "Key,Display Word,Pronounced Word,Part of Speech,Images,Scales(dec of width),X(dec),Y(dec),Rotation,Template,Editable";

            for (var i = 0; i < allVocab.Count; i++)
            {
                outputString += "\n";
                outputString += allVocab[i].GetCSVLine();
            }

            return outputString;
        }

        public void Destroy()
        {
            // Only the list is cleared; GameType and UnitId keep their values.
            QuestionData.Clear();
        }
    }
}
