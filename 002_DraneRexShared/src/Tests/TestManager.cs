/*
 * Debug-only helpers, gated by MainConfig.Debug.RunDataTestScripts, that seed progress data and
 * run grammar exports. The fire-and-forget path runs on background tasks and marks chapter ranges
 * complete, leaving one unit open in each range's final chapter. The async path instead logs a
 * fixed list of completed unit ids and awaits each step. Both paths can then run grammar exports
 * through QuestionManagerGrammarTests, which needs LoadData before any export call. All progress
 * writes go through MenuManager and GameState.
 */
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DraneRex.Shared.Config;

namespace DraneRex.Shared.Tests
{
    public static class TestManager
    {
#pragma warning disable CS0414 // Debugging
        /// <summary>
        /// Switches for the two grammar exports. Both start false, so neither export runs unless
        /// one is set to true here.
        /// </summary>
        static bool _runRandomisedGrammarDataCheck = false;
        static bool _runFullGrammarExport = false;
#pragma warning restore CS0414

        public static void RunDataTestScripts()
        {
            if (MainConfig.Debug.RunDataTestScripts)
            {
                // The four tasks are started without being awaited, so they run concurrently with
                // each other and with the update call that follows.
                Task.Run(() => SetElementaryCompleteButLastUnit());
                Task.Run(() => SetIntrmediateCompleteButLastUnit());
                Task.Run(() => SetSuffixesCompleteButLastUnit());
                Task.Run(() => SetVerbsCompleteButLastUnit());

                MenuManager.UpdateContentPlayableAndProgress();

                if (_runRandomisedGrammarDataCheck)
                {
                    Task.Run(() => _RunRandomisedGrammarDataExport());
                }

                if (_runFullGrammarExport)
                {
                    Task.Run(() => _RunFullGrammarDataExport());
                }
            }
        }

        public static async Task<bool> RunDataTestScriptsAsync()
        {
            if (MainConfig.Debug.RunDataTestScripts)
            {
                // Here the steps run one after another, unlike the Task.Run calls above, and true
                // is returned once all of them finish.
                await IsPopulateDummyUnitCompleteData();

                if (_runRandomisedGrammarDataCheck)
                {
                    await _RunRandomisedGrammarDataExport();
                }

                if (_runFullGrammarExport)
                {
                    await _RunFullGrammarDataExport();
                }
            }

            return await Task.FromResult(true);
        }

        static async Task<bool> _RunRandomisedGrammarDataExport()
        {

            // SubUnitReferences is the semicolon-joined key list from _GetAllGrammarUnitrefs,
            // which issues one query per unit before this object is built.
            UnitData unitData = new UnitData
            {
                UnitKey = "ExportTest", DataSource = "UNIT_REF", SubUnitReferences = await _GetAllGrammarUnitrefs()
            };

            QuestionManagerGrammarTests gTester = new QuestionManagerGrammarTests(unitData);

            // LoadData must finish before any sentences are requested from the tester.
            await gTester.LoadData();

            gTester.GetRandomisedGrammarSentenceList(1000);

            return await Task.FromResult(true);
        }

        static async Task<bool> _RunFullGrammarDataExport()
        {
            var sql = $"Select * From [UNITS] Where UnitKey = 'challE5C'";
		
            // Only the first matching row is used; if the query returns no rows, the [0] index
            // throws.
            UnitData unitData = (await DatabaseManager.GetFromDatabaseAsync<UnitData>(DataBaseType.CONTENT_DATA, sql))[0];

            QuestionManagerGrammarTests gTester = new QuestionManagerGrammarTests(unitData);

            await gTester.LoadData();

            gTester.FullDataExport();

            return await Task.FromResult(true);
        }

        static async Task<string> _GetAllGrammarUnitrefs()
        {
            string uRefs = "";

            var uList = MenuManager.FullUnitList;

            for (int i = 0; i < uList.Count; i++)
            {
                // Single quotes in the key are doubled so the key stays inside the SQL string
                // literal. A null key becomes an empty literal, which is queried like any other.
                var sql = $"Select * From [UNITS] Where UnitKey = '{uList[i].UnitKey?.Replace("'", "''")}'";
                var unitList = await DatabaseManager.GetFromDatabaseAsync<UnitData>(DataBaseType.CONTENT_DATA, sql);

                // A unit is kept only if it exists, is a challenge, is not a listening unit, is
                // not drawn from PHRASE_PAIRS_DATA and has a UnitOrder other than -1.
                if (unitList.Count > 0 && unitList[0].DataSource != "PHRASE_PAIRS_DATA" && unitList[0].IsChallenge &&
                    !unitList[0].IsListening && unitList[0].UnitOrder != -1)
                {
                    // The separator goes before every key but the first, so keys A and B give
                    // "A;B", and no matches give an empty string.
                    uRefs += uRefs.Length > 0 ? ";" : "";
                    uRefs += unitList[0].UnitKey;
                }
            }

            return uRefs;
        }


        public static async Task<bool> SetElementaryCompleteButLastUnit()
        {
            // Chapters 1 to 20 are marked complete one at a time, each awaited before the next.
            for (int i = 1; i < 21; i++)
            {
                await MenuManager.SetChapterCompleteTests(i);
            }

            // Last unit is only complete, not USER_OPTION_COMPLETE
            var units = MenuManager.GetUnitListForChapter(21);

            var count = units.Count;
            // The loop stops one short of the end, leaving the last unit of chapter 21 open: with
            // 5 units, units[0] to units[3] are completed. With no units, count - 1 is -1 and
            // nothing runs.
            for (int i = 0; i < count - 1; i++)
            {
                await MenuManager.SetUnitCompleteTests(units[i].UnitId);
            }

            return await Task.FromResult(true);
        }

        public static async Task<bool> SetIntrmediateCompleteButLastUnit()
        {
            // Chapters 22 to 37 are completed; the partly completed chapter here is 39.
            for (int i = 22; i < 38; i++)
            {
                await MenuManager.SetChapterCompleteTests(i);
            }

            // Last unit is only compelte, not USER_OPTION_COMPLETE     
            var units = MenuManager.GetUnitListForChapter(39);

            var count = units.Count;
            for (int i = 0; i < count - 1; i++)
            {
                await MenuManager.SetUnitCompleteTests(units[i].UnitId);
            }

            return await Task.FromResult(true);
        }

        public static async Task<bool> SetVerbsCompleteButLastUnit()
        {
            // Chapters 39 to 47 are completed, then all but the last unit of chapter 48.
            for (int i = 39; i < 48; i++)
            {
                await MenuManager.SetChapterCompleteTests(i);
            }

            var units = MenuManager.GetUnitListForChapter(48);

            var count = units.Count;
            for (int i = 0; i < count - 1; i++)
            {
                await MenuManager.SetUnitCompleteTests(units[i].UnitId);
            }

            return await Task.FromResult(true);
        }

        public static async Task<bool> SetSuffixesCompleteButLastUnit()
        {
            // Chapters 49 to 60 are completed, then all but the last unit of chapter 61.
            for (int i = 49; i < 61; i++)
            {
                await MenuManager.SetChapterCompleteTests(i);
            }

            var units = MenuManager.GetUnitListForChapter(61);

            var count = units.Count;
            for (int i = 0; i < count - 1; i++)
            {
                await MenuManager.SetUnitCompleteTests(units[i].UnitId);
            }

            return await Task.FromResult(true);
        }

        public static async Task<bool> SetUnitsComplete()
        {
            // Fixed unit ids; 6 is not among them.
            return await MenuManager.SetUnitsCompletedTests(new int[] { 1, 2, 3, 4, 5, 7 });
        }

        public static async Task<bool> SetChaptersComplete()
        {
            // Fixed chapter ids, processed in the order given; 16 and 20 are not among them.
            return await MenuManager.SetChaptersCompleteTests(new int[] { 1, 2, 4, 3, 6, 5, 8, 7, 9, 10, 11, 12, 13, 14, 15, 17, 18, 19, 21 });
        }

        public static async Task<bool> SetChapterComplete(int chapterId)
        {
            return await MenuManager.SetChapterCompleteTests(chapterId);
        }


        /// <summary>
        /// Adds unit completion data for all but one of the most recent Basic Grammar challenges, 
        /// so the next challenge in the currently open chapter, the first not complete will be played from the main menu.
        /// Leaves only those before the currently open chapter unplayable
        /// </summary>
        public static async Task<bool> IsPopulateDummyUnitCompleteData()
        {
            // Capacity 512 covers the 365 ids collected below without the list regrowing.
            List<int> unitIdList = new List<int>(512);


            for (int i = 1; i <= 370; i++)
            {
                // Here continue applies to the for loop, so ids 8, 144, 251, 297 and 370 are
                // skipped and 365 of the 370 ids are added.
                switch (i)
                {
                    case 8:
                        continue;
                    case 144:
                        continue;
                    case 251:
                        continue;
                    case 297:
                        continue;
                    case 370:
                        continue;
                }

                unitIdList.Add(i);
            }


            await GameState.LogUnitsCompletedAsTestScript(unitIdList);

            return await Task.FromResult(true);
        }
    }
}
