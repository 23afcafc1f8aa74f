/*
 * Backs the screen shown before a unit is played. The constructor takes a snapshot of the current
 * unit, its unlock state and its free state from MenuManager, then sets the next-button label.
 * Load runs LoadComponents on a pool thread, which fetches unit data, titles, sounds and tutorial
 * data. It raises DisplayDataLoaded on the main thread, preloads the game, then raises
 * GameDataLoaded. RequiresRefresh compares the snapshot with the live MenuManager state. A
 * stopwatch measures time spent on the screen and adds it to a stored total when the screen is
 * torn down.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Xamarin.Essentials;
using DraneRex.Shared.GameLoops;
using DraneRex.Shared.Models;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.TextToSpeech;
using DraneRex.Shared.Audio;

namespace DraneRex.Shared.ViewModels
{
    public class GameIntroViewModel
    {
        #region TEXT_CONTENT
        public string ChapterTitle = "Chapter Title Here";
        public string UnitTitle = "Chapter Title Trans Here";
        public int UnitOrder;
        public int ChapterOrder;
        public string ChapterTitleTrans;
        public string UnitTitleTrans;
        #endregion

        #region NAV_BTN_DETAILS
        /// <summary>
        /// Starts as PLAY. The locked branch of SetNextButtonLabel leaves it unchanged.
        /// </summary>
        public NextButtonText NextButtonTextLabel = NextButtonText.PLAY;
        /// <summary>
        /// Both flags are captured only in the constructor. OnResume reuses them instead of reading
        /// MenuManager again.
        /// </summary>
        private bool IsCurrentUnitUnlockedByProgress;
        private bool IsCurrentUnitFree;
        public bool IsNavigationToNextScreenAllowed;
        public bool IsShowTTsWarningPanelOnActivityStart;

        public bool IsUnitOptional { get { return MenuManager.IsCurrentUnitOptional; } }
        public bool IsSkipButtonShown
        {
            get
            {
                // Shown only for an optional unit the user may enter and that does not need
                // buying. A PURCHASE label hides it.
                return MenuManager.IsCurrentUnitOptional && IsNavigationToNextScreenAllowed && (NextButtonTextLabel == NextButtonText.CONTINUE || NextButtonTextLabel == NextButtonText.PLAY);
            }
        }

        public bool IsSkipHintShown
        {
            get
            {
                return IsSkipButtonShown && (AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsShowTipSkipLevel) || MainConfig.Debug.ForceIsShowTipHighlightToTranslate);
            }
        }

        public bool IsTranslateHintShown
        {
            get
            {
                return AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsShowTipHighlightToTranslate) || MainConfig.Debug.ForceIsShowTipHighlightToTranslate;
            }
        }
        #endregion

        #region LIVE_GAME_STATS
        /// <summary>
        /// False with no game loop, and also when a loop exists but its progress is 0.
        /// </summary>
        public bool HasGameProgress { get { return GameState.CurrentGameLoop != null && GameState.CurrentGameLoop.GetProgress() > 0; } }

        public int CurrentGameScore { get { return GameState.CurrentGameLoop?.GetProgress() ?? 0; } }
        #endregion

        #region DATA_READY_EVENTS
        public event EventHandler DisplayDataLoaded;
        public event EventHandler GameDataLoaded;
        #endregion

        private UnitData unitData;
        private Unit currentUnitMenuInfo;
        public TutorialDataManager TutorialData;
        private Stopwatch stopWatch = new Stopwatch();

        /// <summary>
        /// Stays true until LoadTutorialData copies TutorialDataManager.DataIsNew into it.
        /// </summary>
        public bool _deleteSpanCache = true;
        public bool DeleteSpanCache { get { return _deleteSpanCache; } }

        /// <summary>
        /// True when a different unit is now selected, when its free status changed since the
        /// constructor ran, or when a challenge has moved on to a question with another tutorial.
        /// </summary>
        public bool RequiresRefresh
        {
            get
            {
                return currentUnitMenuInfo.UnitId != MenuManager.UnitId ||
                    IsCurrentUnitFree != MenuManager.IsCurrentUnitFree() ||
                    this._IsChallengAndRequiresRefresh;
            }
        }

        private string _lastChallengeId = string.Empty;
        /// <summary>
        /// _lastChallengeId starts empty. Once a challenge has a game loop, any non-empty tutorial
        /// id differs from it until LoadTutorialData records that id.
        /// </summary>
        private bool _IsChallengAndRequiresRefresh
        {
            get
            {
                return unitData != null &&
                    unitData.IsChallenge &&
                    GameState.CurrentGameLoop != null &&
                    _lastChallengeId != GetTutorialIdForCurrentQuestion();
            }
        }

        private bool DestroyGameOnExitActivity;

        public GameIntroViewModel()
        {
            currentUnitMenuInfo = MenuManager.GetUnit(0);
            IsCurrentUnitUnlockedByProgress = MenuManager.IsCurrentUnitUnlockedByProgress();
            IsCurrentUnitFree = MenuManager.IsCurrentUnitFree();
            SetNextButtonLabel();
        }

        /// <summary>
        /// The warning is needed only before any game loop exists, for a listening unit, when TTS
        /// is missing, not using the preferred voice, or disabled. For example, a listening unit
        /// with TTS disabled and no loop yields true.
        /// </summary>
        private bool _CurrentStateRequiresTTsWarning()
        {
            if (GameState.CurrentGameLoop == null && currentUnitMenuInfo.IsListening && !MainConfig.Debug.IsForceListeningIfNoTTS)
            {
                if (!TextToSpeechPlayer.IsInstalled || !TextToSpeechPlayer.IsUsingPreferredVoice || !AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled) || MainConfig.Debug.MockTtsNotInstalled)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// There are three outcomes. A locked unit blocks navigation and returns early, keeping the
        /// earlier label and warning flag. A free unit gets CONTINUE if a game loop exists and PLAY
        /// otherwise. Any other unit gets PURCHASE.
        /// </summary>
        public void SetNextButtonLabel()
        {
            if (!this.IsCurrentUnitUnlockedByProgress && !MainConfig.Debug.AllowNavigationIntoLockedUnitByProgress)
            {
                this.IsNavigationToNextScreenAllowed = false;
                return;
            }
            else if (this.IsCurrentUnitFree || MainConfig.Debug.MockPaid)
            {
                this.IsNavigationToNextScreenAllowed = true;
                this.NextButtonTextLabel = GameState.CurrentGameLoop != null ? NextButtonText.CONTINUE : NextButtonText.PLAY;
                this.IsShowTTsWarningPanelOnActivityStart = _CurrentStateRequiresTTsWarning();
            }
            else
            {
                this.IsNavigationToNextScreenAllowed = true;
                this.NextButtonTextLabel = NextButtonText.PURCHASE;
            }
        }

        /// <summary>
        /// Purchase is checked before TTS. The TTS check reads unitData, which stays null until
        /// LoadComponents has fetched it; until then the TTS test is skipped. Unlike
        /// _CurrentStateRequiresTTsWarning, it does not consider the preferred voice.
        /// </summary>
        public NavigationFlag NextNavigation
        {
            get
            {
                if (!IsCurrentUnitFree && !MainConfig.Debug.MockPaid)
                {
                    return NavigationFlag.NEW_PURCHASE_SCREEN;
                }
                if (unitData != null && unitData.IsListening && !MainConfig.Debug.IsForceListeningIfNoTTS)
                {
                    if (!TextToSpeechPlayer.IsInstalled || MainConfig.Debug.MockTtsNotInstalled || !AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled))
                    {
                        return NavigationFlag.NEW_TTS_WARNING_FRAGMENT;
                    }
                }
                return NavigationFlag.NEW_GAME_SCREEN;
            }
        }

        public void Load()
        {
            // The task is not awaited, so Load returns at once. Callers learn of completion only
            // through the two events.
            var contentLoader = Task.Run(() => { return this.LoadComponents(); });
            // Timing starts as loading begins, so the recorded duration includes load time.
            stopWatch.Start();
        }

        public enum NextButtonText
        {
            CONTINUE,
            PLAY,
            PURCHASE
        }

        public async Task<bool> LoadComponents()
        {
            unitData = await UnitDataManager.GetUnitDataAsync(MenuManager.UnitId.ToString(), true);

            ChapterTitle = MenuManager.GetTitle(MenuManager.TitleType.CurrentChapterTitleWithNumber);
            UnitTitle = MenuManager.GetTitle(MenuManager.TitleType.CurrentUnitTitleWithNumber);

            // Assumes GetUnitDataAsync returned data. A null result would throw here, before any
            // event is raised.
            UnitOrder = unitData.UnitOrder;
            ChapterOrder = MenuManager.GetChapter(0).ChapterOrder;

            AudioSFXPlayer.StopAllSounds();
            AudioSFXPlayer.Refresh(GetSoundProfile());

            // When translations are unsupported or switched off, the translated titles keep their
            // earlier values, which are null on a new instance.
            if (TranslationsManager.SupportsMenuTranslations && AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUseTranslations))
            {
                ChapterTitleTrans = MenuManager.GetTitle(MenuManager.TitleType.CurrentChapterTitleTrans);
                UnitTitleTrans = MenuManager.GetTitle(MenuManager.TitleType.CurrentUnitTitleTrans);
            }

            if (!MainConfig.Debug.IsDisableTutorials)
            {
                // Tutorial data is loaded before DisplayDataLoaded, so handlers of that event can
                // read TutorialData unless tutorials are disabled.
                await LoadTutorialData(unitData);
            }

            // Events are posted to the main thread because this method runs on a pool thread.
            // BeginInvokeOnMainThread does not wait for the handlers to run.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                DisplayDataLoaded?.Invoke(this, new EventArgs());
            });

            // The game preload comes after the display event, so the screen can render before the
            // game is ready.
            await GameState.PreloadGameAsync(unitData);

            MainThread.BeginInvokeOnMainThread(() =>
            {
                GameDataLoaded?.Invoke(this, new EventArgs());
            });

            return await Task.FromResult(true);
        }

        public async Task<bool> LoadTutorialData(UnitData unitData)
        {
            UnitData currentlyParsedUnitData;

            // In a challenge with a running loop, the tutorial is taken from the unit of the
            // current question. Its id is stored for RequiresRefresh.
            if (unitData.IsChallenge && GameState.CurrentGameLoop != null)
            {
                _lastChallengeId = GetTutorialIdForCurrentQuestion();
                currentlyParsedUnitData = await UnitDataManager.GetUnitDataAsync(_lastChallengeId, true);
            }
            else
            {
                currentlyParsedUnitData = unitData;
            }

            TutorialData = await TutorialDataManager.CreateAsync(currentlyParsedUnitData);
            _deleteSpanCache = TutorialDataManager.DataIsNew;
            
            return await Task.FromResult(true);
        }

        public string GetTutorialIdForCurrentQuestion()
        {
            // Uses the lock object of GFXGameEngine.LogicFrameController, so reading the game loop
            // cannot interleave with code holding that lock. Returns "" when no loop exists.
            lock (GFXGameEngine.LogicFrameController.lockLogicForMultiThreads)
            {
                return GameState.CurrentGameLoop?.GetTutorialUnitId().ToString() ?? "";
            }
        }

        /// <summary>
        /// The first matching check wins, from app down to chapter. If none matches, UNIT is
        /// returned.
        /// </summary>
        private static SoundSet GetSoundProfile()
        {
            if (MenuManager.FinishingCurrentUnitWouldFinishApp())
            {
                return SoundSet.APP;
            }
            else if (MenuManager.FinishingCurrentUnitWouldFinishCourse())
            {
                return SoundSet.COURSE;
            }
            else if (MenuManager.FinishingCurrentUnitWouldFinishChapter())
            {
                return SoundSet.CHAPTER;
            }
            else
            {
                return SoundSet.UNIT;
            }
        }

        public void PrepareToDestroy()
        {
            stopWatch.Stop();
            LogStats();
        }

        private void LogStats()
        {
            // Integer division drops the fraction, so 59,999 ms counts as 59 seconds.
            int tutorialDuration = (int)(stopWatch.ElapsedMilliseconds / 1000);
            int cumulTutorialDuration = AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntTutorialDurationTotal) + tutorialDuration;

            AppDataViewModel.SetIntegerSetting(AppOptionEnum.IntTutorialDurationTotal, cumulTutorialDuration);
        }

        /// <summary>
        /// The game loop is destroyed only after OnSkipUnit or OnBackNavigation has set the flag.
        /// Otherwise the loop is left in GameState.
        /// </summary>
        public void Destroy()
        {
            OnPause();

            if (DestroyGameOnExitActivity)
            {
                GameState.DestroyGameLoop();
            }
        }

        /// <summary>
        /// The stopwatch resumes accumulating. The label is recomputed from the snapshot flags and
        /// the current loop, so coming back after a game has started turns PLAY into CONTINUE.
        /// </summary>
        public void OnResume()
        {
            this.stopWatch?.Start();
            this.SetNextButtonLabel();
        }

        public void OnPause()
        {
            this.stopWatch?.Stop();
        }

        /// <summary>
        /// Moves the menu to the next unit and marks the current game loop for destruction in
        /// Destroy.
        /// </summary>
        public void OnSkipUnit()
        {
            MenuManager.SetNextUnit(false);
            this.DestroyGameOnExitActivity = true;
            PrepareToDestroy();
        }

        public void OnBackNavigation()
        {
            this.DestroyGameOnExitActivity = true;
            PrepareToDestroy();
        }

        public void OnNextClick()
        {
        }

        public void OnIABClick()
        {
        }
    }
}
