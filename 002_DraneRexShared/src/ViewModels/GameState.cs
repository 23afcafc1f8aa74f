/*
 * Holds the single active game loop and a preloaded question manager as shared static state, and
 * decides whether to resume, rebuild or create a loop for a unit. GetGameLoop relies on
 * PreloadGameAsync filling PreloadedQuestionManager before it picks a loop, so the loop type
 * chosen must match the manager type that the preload produced. Besides loops, the class picks the
 * tutorial canvas per game type and reads and writes the per-type "understood" and "tip" settings
 * through AppDataViewModel. At the end of a game, LogProgressData builds the summary shown to the
 * player and hands the database writes to a pool thread so gameplay is not held up.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DraneRex.Shared.Animations;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameLoops;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;
namespace DraneRex.Shared.ViewModels
{
    public static class GameState
    {
        /// <summary>
        /// The one live loop, or null when none exists. PreloadGameAsync does nothing while this is
        /// set, and GetGameLoop resumes it only when the preloaded data still belongs to the
        /// requested unit.
        /// </summary>
        public static IGameLoop CurrentGameLoop;
        /// <summary>
        /// Question data loaded ahead of building a loop. It is matched to a unit by both UnitId
        /// and GameType, so the same unit in another game type counts as a miss.
        /// </summary>
        public static IQuestionManager PreloadedQuestionManager;
        /// <summary>
        /// Result summary filled by LogProgressData and LogUnitsCompletedAsTestScript and replaced
        /// on each call.
        /// </summary>
        public static ProgressCompleteModel ProgressCompleteInfo;
        /// <summary>
        /// True only when a loop exists and that loop reports progress; a null loop counts as no
        /// progress.
        /// </summary>
        public static bool IsGameHasProgress
        {
            get
            {
                if (CurrentGameLoop == null || !CurrentGameLoop.HasProgress())
                    return false;
                else
                    return true;
            }
        }
        /// <summary>
        /// Reads the listening flag from the live loop's own UnitData, so it reflects the unit the
        /// loop was built with rather than any unit passed in later.
        /// </summary>
        public static bool IsListeningGameInProgress
        {
            get
            {
                if (CurrentGameLoop == null)
                    return false;
                else
                    return CurrentGameLoop.UnitData.IsListening;
            }
        }
        /// <summary>
        /// Starts true; OnInitGameActivity sets it from whether a loop exists, and
        /// OnGameplayTutorialClosed clears it, so the tip setting can only be saved on the first
        /// close after a fresh loop.
        /// </summary>
        public static bool IsFirstLoadOfGameInstance = true;
        public static bool IsCurrentGameExists => CurrentGameLoop != null;
        /// <summary>
        /// Returns a running loop for the unit, or null when no loop type fits the mode or the
        /// preloaded manager has the wrong type.
        /// </summary>
        public static IGameLoop GetGameLoop(UnitData unitData, CanvasConfig canvasConfig,
            NativeViewsOnCanvasDimensions nativeElements, bool IsShowGamplayTutorialAtStart)
        {
            GameLoopType mode = unitData.GameLoop;
            // Resume path: a live loop plus a preload matching this unit's id and game type means
            // the same game is returned and continued rather than rebuilt.
            if (CurrentGameLoop != null && IsPreloadedDataMatchesCurrentUnit(unitData))
                {
                    CurrentGameLoop.Resume();
                    return CurrentGameLoop;
                }
                else
                {
                    //Question Manager preload
                    if (!IsPreloadedDataMatchesCurrentUnit(unitData))
                    {
                        // The old manager is destroyed and dropped before preloading, so a failed
                        // or unsupported preload leaves it null and the switch below yields null.
                        if (PreloadedQuestionManager != null)
                        {
                            PreloadedQuestionManager.Destroy();
                            PreloadedQuestionManager = null;
                        }
                        // The preload is waited for on a pool thread, so the switch below reads
                        // the new PreloadedQuestionManager. CurrentGameLoop is cleared first,
                        // because PreloadGameAsync does nothing while it is non-null.
                        CurrentGameLoop = null;
                        Task.Run(() => PreloadGameAsync(unitData)).GetAwaiter().GetResult();
                    }
                    // If the preload matched but no loop existed, the preload step is skipped and
                    // the existing manager is reused. Each arm builds a loop only when the manager
                    // has the exact type that loop needs; otherwise the arm gives null.
                    CurrentGameLoop = mode switch
                    {
                        GameLoopType g when g == GameLoopType.VOCAB_MATCH || MenuManager.CourseId==5 =>
                            PreloadedQuestionManager is QuestionManagerVocabCards qm_vm ? new LoopVocabMatch(unitData, qm_vm, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart) : null,
                        GameLoopType g when g == GameLoopType.VOCAB_GROW =>
                            PreloadedQuestionManager is QuestionManagerVocabCards qm_vg ? new LoopVocabGrow(unitData, qm_vg, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart) : null,
                        GameLoopType g when g == GameLoopType.SMASH =>
                            PreloadedQuestionManager is QuestionManagerGrammar qm_sm ? new LoopSmash(unitData, qm_sm, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart) : null,
                        GameLoopType g when g == GameLoopType.PHRASE_PAIRS =>
                            PreloadedQuestionManager is QuestionManagerPhrasePairs qm_pp ? new LoopPhrasePairs(unitData, qm_pp, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart) : null,
                        GameLoopType g when g == GameLoopType.CORRECT =>
                            PreloadedQuestionManager is QuestionManagerGrammar qm_cr ? new LoopCorrections(unitData, qm_cr, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart) : null,
                        GameLoopType g when g == GameLoopType.GAP_FILL =>
                            PreloadedQuestionManager is QuestionManagerGrammarBatch qm_gf ? new LoopGapFill(unitData, qm_gf, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart) : null,
                        GameLoopType g when g == GameLoopType.QA_GAP_FILL =>
                            PreloadedQuestionManager is QuestionManagerGrammarBatch qm_qgf ? new LoopGapFillQA(unitData, qm_qgf, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart) : null,
                        GameLoopType g when g == GameLoopType.LINK =>
                            PreloadedQuestionManager is QuestionManagerGrammar qm_ln ? new LoopSentenceLink(unitData, qm_ln, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart) : null,
                        GameLoopType g when g == GameLoopType.LISTEN_AND_LINK =>
                            PreloadedQuestionManager is QuestionManagerGrammar qm_laln ? new LoopListening(unitData, qm_laln, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart) : null,
                        _ => null
                    };
                    // Start runs only on a newly built loop; the resume path above calls Resume
                    // instead, and a null result starts nothing.
                    CurrentGameLoop?.Start();
                    return CurrentGameLoop;
                }
        }
        /// <summary>
        /// Both id and game type must match; a null preload never matches, which forces a fresh
        /// preload in GetGameLoop.
        /// </summary>
        static bool IsPreloadedDataMatchesCurrentUnit(UnitData unitData)
        {
            if (PreloadedQuestionManager != null && PreloadedQuestionManager.UnitId == unitData.UnitId
                && PreloadedQuestionManager.GameType == unitData.GameLoop)
                return true;
            return false;
        }
        /// <summary>
        /// The unitData argument is not read; the flag depends only on whether a loop already
        /// exists, for example true on the first entry and false on a return to a kept loop.
        /// </summary>
        public static void OnInitGameActivity(UnitData unitData)
        {
            if(CurrentGameLoop!=null)
            {
                IsFirstLoadOfGameInstance=false;
            }
            else
            {
                IsFirstLoadOfGameInstance=true;
            }
        }
        /// <summary>
        /// The tip is saved as dismissed only when this is the first close for a fresh loop and the
        /// box is checked; isIgnore starts false, so an unchecked box leaves the setting unchanged.
        /// </summary>
        public static void OnGameplayTutorialClosed(GameLoopType gameType, bool isCheckBoxChecked)
        { 
            bool isIgnore = false;
            if (IsFirstLoadOfGameInstance && isCheckBoxChecked != isIgnore)
            {
                isIgnore = isCheckBoxChecked;
                _OnGameplayTipDismissed(gameType);
            }
            // Cleared after any close, so later closes in the same loop never write the setting.
            IsFirstLoadOfGameInstance=false;
            
        }
        /// <summary>
        /// Fills PreloadedQuestionManager for the unit's mode, but only while no loop is live.
        /// Modes with no branch leave the field as it was. The result is always true.
        /// </summary>
        public async static Task<bool> PreloadGameAsync(UnitData unitData)
        {
            if (CurrentGameLoop == null)
            {
                GameLoopType mode = unitData.GameLoop;
                // The course check comes before the mode checks, so for that course every mode
                // loads vocab match data, which agrees with the first switch arm in GetGameLoop.
                if(MenuManager.CourseId==5)
                {
                    PreloadedQuestionManager = await LoopVocabMatch.PreloadStaticDataAsync(unitData);
                }
                else if (mode == GameLoopType.VOCAB_MATCH)
                {
                    PreloadedQuestionManager = await LoopVocabMatch.PreloadStaticDataAsync(unitData);
                }
                else if (mode == GameLoopType.VOCAB_GROW)
                {
                    PreloadedQuestionManager = await LoopVocabGrow.PreloadStaticDataAsync(unitData);
                }                    
                else if (mode == GameLoopType.SMASH)
                {
                    PreloadedQuestionManager = await LoopSmash.PreloadStaticDataAsync(unitData);
                }
                else if (mode == GameLoopType.PHRASE_PAIRS)
                {
                    PreloadedQuestionManager = await LoopPhrasePairs.PreloadStaticDataAsync(unitData);
                }
                else if (mode == GameLoopType.CORRECT)
                {
                    PreloadedQuestionManager = await LoopCorrections.PreloadStaticDataAsync(unitData);
                }
                else if (mode == GameLoopType.QA_GAP_FILL)
                {
                    // QA_GAP_FILL shares the gap-fill preload; GetGameLoop then expects a
                    // QuestionManagerGrammarBatch from it to build LoopGapFillQA.
                    PreloadedQuestionManager = await LoopGapFill.PreloadStaticDataAsync(unitData);
                }
                else if (mode == GameLoopType.GAP_FILL)
                {
                    PreloadedQuestionManager = await LoopGapFill.PreloadStaticDataAsync(unitData);
                }
                else if (mode == GameLoopType.LINK)
                {
                    PreloadedQuestionManager = await LoopSentenceLink.PreloadStaticDataAsync(unitData);
                }
                else if (mode == GameLoopType.LISTEN_AND_LINK)
                {
                    // Listen-and-link shares the sentence-link preload; GetGameLoop expects a
                    // QuestionManagerGrammar from it to build LoopListening.
                    PreloadedQuestionManager = await LoopSentenceLink.PreloadStaticDataAsync(unitData);
                }
            }
            return await Task.FromResult(true);
        }
        /// <summary>
        /// Maps the unit's game type to its tutorial canvas. VOCAB_MATCH and VOCAB_GROW have no
        /// case and get the default canvas.
        /// </summary>
        public static IAnimationCanvas GetGameTutorial(UnitData unitData, CanvasConfig canvasConfig,
            NativeViewsOnCanvasDimensions nativeElements,bool requiresFadeMask=false)
        {
            GameLoopType mode = unitData.GameLoop;
            switch (mode)
            {
                case GameLoopType.LINK:
                    return new TutSentenceLink(unitData, canvasConfig, nativeElements,requiresFadeMask);
                case GameLoopType.LISTEN_AND_LINK:
                    return new TutListening(unitData, canvasConfig, nativeElements,requiresFadeMask);
                case GameLoopType.CORRECT:
                    return new TutCorrections(unitData, canvasConfig, nativeElements,requiresFadeMask);
                case GameLoopType.SMASH:
                    return new TutSmash(unitData, canvasConfig, nativeElements,requiresFadeMask);
                case GameLoopType.PHRASE_PAIRS:
                    return new TutPhrasePairs(unitData, canvasConfig, nativeElements,requiresFadeMask);
                case GameLoopType.GAP_FILL:
                    return new TutGapFill(unitData, canvasConfig, nativeElements,requiresFadeMask);
                case GameLoopType.QA_GAP_FILL:
                    return new TutGapFillQA(unitData, canvasConfig, nativeElements,requiresFadeMask);
                default:
                    // Fallback for types without a tutorial: a plain AnimationCanvas with null as
                    // its second argument.
                    return new AnimationCanvas(canvasConfig, null);
            }
        }
        /// <summary>
        /// Destroys and clears the live loop, which lets the next GetGameLoop or PreloadGameAsync
        /// call build anew; it leaves PreloadedQuestionManager in place.
        /// </summary>
        public static void DestroyGameLoop()
        {
            if(CurrentGameLoop!=null)
            {
                CurrentGameLoop.Destroy();
                CurrentGameLoop=null;
            }
        }
        /// <summary>
        /// Computes score and duration, builds the summary for display, then queues the save on a
        /// pool thread and returns without waiting for it.
        /// </summary>
        public static void LogProgressData(int unitId, int correct, int incorrect, long durationMs, List<History> sessionSentenceHistoryList)
        {
            int _completedUnitId = unitId;
            // Percentage rounded up: 7 correct and 2 incorrect gives 700 / 9 = 77.8, so 78. The
            // decimal casts keep the fraction until Math.Ceiling.
            int _gameScorePercent = (int)Math.Ceiling((decimal)100 * (decimal)correct / ((decimal)incorrect + (decimal)correct));
            // Milliseconds to whole seconds, cut toward zero: 65,400 ms gives 65.4, stored as 65.
            int _gameDurationSecs = (int)(durationMs * 0.001);
            List<History> historyList;
            if (sessionSentenceHistoryList.Count > 0)
            {
                // GetRange copies the list, so the reverse below changes only the copy and the
                // caller's list keeps its order; the first entry in the summary is the last one
                // added.
                historyList = sessionSentenceHistoryList.GetRange(0, sessionSentenceHistoryList.Count);
                historyList.Reverse();
            }
            else
                historyList = sessionSentenceHistoryList;
            // The achievement is worked out here, before the save is queued, so it is based on
            // state before this game's progress is written.
            Achievement achievement = AchievementsViewModel.GetNewAchievement(unitId, _gameScorePercent, _gameDurationSecs,false);
            ProgressCompleteInfo = new ProgressCompleteModel(_gameScorePercent, _gameDurationSecs, historyList, achievement);
            //Offload saving to a thread to not impact gameplay
            Task.Run(() =>
            {
                return SaveProgressDataAsync(_completedUnitId, _gameScorePercent, _gameDurationSecs);
            });
        }
        /// <summary>
        /// Adds the duration to the running total, then queues the progress, achievement, app-data
        /// and sentence-history queries in that order and runs the whole list in one execute call.
        /// </summary>
        public async static Task SaveProgressDataAsync(int CompletedUnitId, int GameScorePercent, int GameDurationSecs)
        {
            AppDataViewModel.AddToGameplayDurationTotal(GameDurationSecs);
            DatabaseManager.AddDatabaseQueriesToList(MenuManager.GetDataQueryListForProgress(CompletedUnitId, GameScorePercent));
            DatabaseManager.AddDatabaseQueriesToList(AchievementsViewModel.GetDataQueryForAchievements(false));
            DatabaseManager.AddDatabaseQueriesToList(AppDataViewModel.GetAppDataQueryList());
            DatabaseManager.AddSingleDatabaseQueryToList(HistoryViewModel.GetSentenceHistoryQuery());
            await DatabaseManager.ExecuteAsyncDatabaseQueryList();
        }        
        /// <summary>
        /// Marks each listed unit complete with a fixed score of 75 and 50 seconds, one unit at a
        /// time. The current course, chapter and unit are set before the queries are built, so the
        /// queries see that unit as current.
        /// </summary>
        public static async Task<bool> LogUnitsCompletedAsTestScript(List<int> unitIdList)
        {
            for (int i = 0; i < unitIdList.Count; i++)
            {
                // A unit id with no match is not checked here, and its ChapterId is read straight
                // away.
                Unit unit = MenuManager.GetUnit(unitIdList[i]);
                Chapter chapter = MenuManager.GetChapter(unit.ChapterId);
                MenuManager.SetCurrentCourseById(chapter.CourseId);
                MenuManager.SetCurrentChapter(chapter);
                MenuManager.SetCurrentUnit(unit);
                Achievement achievement = AchievementsViewModel.GetNewAchievement(unitIdList[i], 75, 50,false);
                ProgressCompleteInfo = new ProgressCompleteModel(75, 50, new List<History>(), achievement);
                DatabaseManager.AddDatabaseQueriesToList(MenuManager.GetDataQueryListForProgress(unitIdList[i], 75));
                DatabaseManager.AddDatabaseQueriesToList(AchievementsViewModel.GetDataQueryForAchievements(false));
                DatabaseManager.AddDatabaseQueriesToList(AppDataViewModel.GetAppDataQueryList());
                DatabaseManager.AddSingleDatabaseQueryToList(HistoryViewModel.GetSentenceHistoryQuery());
                // Queries run per unit rather than batched at the end, so each unit's rows are
                // written before the next unit is made current.
                await DatabaseManager.ExecuteAsyncDatabaseQueryList();
                //forcefully free memory between units
                GC.Collect(2);
            }
            return await Task.FromResult(true);
        }

        /// <summary>
        /// True only when debug forcing is off and the stored "understood" flag for the type is
        /// set. LINK and LISTEN_AND_LINK share one flag, as do GAP_FILL and QA_GAP_FILL.
        /// </summary>
        public static bool IsGameplayUnderstood(GameLoopType gameType)
        {
            bool isPrompt;
            switch (gameType)
            {
                case GameLoopType.SMASH:
                    isPrompt = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeSmash);
                    break;
                case GameLoopType.LINK:
                    isPrompt = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeLink);
                    break;
                case GameLoopType.CORRECT:
                    isPrompt = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeCorrect);
                    break;
                case GameLoopType.PHRASE_PAIRS:
                    isPrompt = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeGather);
                    break;
                case GameLoopType.LISTEN_AND_LINK:
                    isPrompt = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeLink);
                    break;
                case GameLoopType.GAP_FILL:
                    isPrompt = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeGapFill);
                    break;
                case GameLoopType.QA_GAP_FILL:
                    isPrompt = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeGapFill);
                    break;
                case GameLoopType.VOCAB_GROW:
                    isPrompt = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeVocabGrow);
                    break;
                case GameLoopType.VOCAB_MATCH:
                    isPrompt = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeVocabMatch);
                    break;
                default:
                    // Types not listed count as understood, so they return true unless the debug
                    // force is on.
                    isPrompt = true;
                    break;
            }
            if (!MainConfig.Debug.IsForceGameplayPrompt && isPrompt)
                return true;
            return false;
        }
         /// <summary>
         /// Writes the same keys IsGameplayUnderstood reads, so marking LINK also marks
         /// LISTEN_AND_LINK and the reverse; unlisted types write nothing.
         /// </summary>
         public static void OnGameplayUnderstood(GameLoopType gameType)
        {
            switch (gameType)
            {
                case GameLoopType.SMASH:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeSmash, true);
                    break;
                case GameLoopType.LINK:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeLink, true);
                    break;
                case GameLoopType.CORRECT:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeCorrect, true);
                    break;
                case GameLoopType.PHRASE_PAIRS:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeGather, true);
                    break;
                case GameLoopType.LISTEN_AND_LINK:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeLink, true);
                    break;
                case GameLoopType.GAP_FILL:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeGapFill, true);
                    break;
                case GameLoopType.QA_GAP_FILL:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeGapFill, true);
                    break;
                case GameLoopType.VOCAB_GROW:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeVocabGrow, true);
                    break;
                case GameLoopType.VOCAB_MATCH:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeVocabMatch, true);
                    break;
                default:                    
                    break;
            }
        }
        /// <summary>
        /// Returns true when neither the debug force nor the stored setting for the type is set, so
        /// a true stored value or the force makes it false. Unlike the understood flags,
        /// LISTEN_AND_LINK has its own key here; GAP_FILL and QA_GAP_FILL still share one.
        /// </summary>
        public static bool IsGameplayTipDismissed(GameLoopType gameType)
        {
            bool isIgnore;
            switch (gameType)
            {
                case GameLoopType.SMASH:
                    isIgnore = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsShowTipSmash);
                    break;
                case GameLoopType.LINK:
                    isIgnore = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsShowTipLink);
                    break;
                case GameLoopType.CORRECT:
                    isIgnore = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsShowTipCorrect);
                    break;
                case GameLoopType.PHRASE_PAIRS:
                    isIgnore = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsShowTipPhrasePairs);
                    break;
                case GameLoopType.LISTEN_AND_LINK:
                    isIgnore = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsShowTipListenAndLink);
                    break;
                case GameLoopType.GAP_FILL:
                    isIgnore = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsShowTipGapFill);
                    break;
                case GameLoopType.QA_GAP_FILL:
                    isIgnore = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsShowTipGapFill);
                    break;
                case GameLoopType.VOCAB_GROW:
                    isIgnore = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsShowTipVocabGrow);
                    break;
                case GameLoopType.VOCAB_MATCH:
                    isIgnore = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsShowTipVocabMatch);
                    break;
                default:
                    // Unlisted types read as false, so they return true unless the debug force is
                    // on.
                    isIgnore = false;                   
                    break;
            }
            if (!(MainConfig.Debug.IsForceGameplayTip || isIgnore))
                return true;
            return false;
        }
        /// <summary>
        /// Writes false to the tip key for the type, which IsGameplayTipDismissed then reads as
        /// false. Only OnGameplayTutorialClosed calls it, and unlisted types write nothing.
        /// </summary>
        static void _OnGameplayTipDismissed(GameLoopType gameType)
        {
            switch (gameType)
            {
                case GameLoopType.SMASH:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipSmash, false);
                    break;
                case GameLoopType.LINK:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipLink, false);
                    break;
                case GameLoopType.CORRECT:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipCorrect, false);
                    break;
                case GameLoopType.PHRASE_PAIRS:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipPhrasePairs, false);
                    break;
                case GameLoopType.LISTEN_AND_LINK:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipListenAndLink, false);
                    break;
                case GameLoopType.GAP_FILL:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipGapFill, false);
                    break;
                case GameLoopType.QA_GAP_FILL:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipGapFill, false);
                    break;
                case GameLoopType.VOCAB_GROW:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipVocabGrow, false);
                    break;
                case GameLoopType.VOCAB_MATCH:
                    AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipVocabMatch, false);
                    break;
                default:                                     
                    break;
            }
        }
    }
}
