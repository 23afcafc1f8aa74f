/*
 * Runs one scored round of a unit's game on the canvas: a streak counter rises on each correct
 * answer and resets on each incorrect one, and reaching the unit's StreakRequired starts the end
 * sequence and logs progress. The constructor builds a clipped rounded game layer and, above it, a
 * GUI layer holding the HUD, a next button and an end-game button, which stay hidden until their
 * activation methods run. UI-facing events are raised through MainThread.BeginInvokeOnMainThread,
 * so handlers run later on the main thread while score and flags change at once. A stopwatch and a
 * gameplay-tutorial timer follow Start, Pause, Resume and Destroy, so only unpaused time is
 * counted. Derived loops supply the end transition and the reset of game objects before a tutorial
 * dialogue.
 */
using DraneRex.Shared.Audio;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Xamarin.Essentials;

namespace DraneRex.Shared.GameLoops
{
    public abstract class GameLoop : ConfiguredCanvasWindow, IGameLoop
    {
        protected const int preloadDataCount = 16;
        protected const int bufferLoadDataCount = 5;
        protected const int bufferMinSpareDataCount = 3;
        protected Hud hud;
        protected BitmapImage buttonNext;
        protected BitmapImage buttonEndGame;
        protected UnitData unitData;
        protected ISprite guiLayer;

        protected ISprite gameLayer;

        /// <summary>
        /// Holds the current streak; IncorrectAnswer sets it back to 0, while the two answer totals
        /// below keep counting for the whole round.
        /// </summary>
        protected int _score;
        protected int _answersCorrect;
        protected int _answersIncorrect;
        /// <summary>
        /// Measures play time; it is started in Start and Resume and stopped in Pause and
        /// PrepareToDestroy, so paused periods are excluded.
        /// </summary>
        Stopwatch stopWatch = new Stopwatch();

        /// <summary>
        /// Set once the streak target is reached; it also gates Resume and is the value OnTouch
        /// returns.
        /// </summary>
        protected bool _isInEndSequence;

        protected bool IsShowGamplayTutorialAtStart;
        protected bool IsBetweenQuestions { get; set; }

        GameplayTutorialTimer gameplayTutorialTimer;

        protected abstract bool LoopIncludesClock { get; }
        public event LevelCompleteEventHandler LevelComplete;

        public event GameMessageEventHandler ShowHints;
        public event GameMessageEventHandler HideHints;
        public event GameMessageEventHandler ShowNextButton;
        public event GameMessageEventHandler ShowEndGameButton;
        public event GameMessageEventHandler ShowGameplayTutorial;
        public event GameMessageEventHandler EndSequenceBegin;

        /// <summary>
        /// All three hint properties turn on a streak of 3: below 3 hints should show, at exactly 3
        /// they are hidden (checked right after the increment in CorrectAnswer), and from 3 up an
        /// incorrect answer brings them back.
        /// </summary>
        public bool ShouldHintsBeShowing { get { if (_score < 3) { return true; } else { return false; } } }
        public bool ShouldHideHints { get { if (_score == 3) { return true; } else { return false; } } }
        public bool ShouldShowHintsOnIncorrect { get { if (_score < 3) { return false; } else { return true; } } }
        public bool ShouldNextButtonBeShowing { get; set; }
        public bool ShouldEndGameButtonBeShowing { get; set; }
        public UnitData UnitData { get { return unitData; } }
        public bool IsLevelComplete { get { return _isInEndSequence; } }

        DebugText debugText;

        public GameLoop(UnitData uData, CanvasConfig canvasConfig, NativeViewsOnCanvasDimensions nativeElements, bool isShowGamplayTutorialAtStart) : base(canvasConfig, nativeElements)
        {
            // Order matters here: unitData and guiLayer must be set before CreateHud and the
            // button factories, which read the unit data and add their sprites to guiLayer.
            IsShowGamplayTutorialAtStart = isShowGamplayTutorialAtStart;

            unitData = uData;

            guiLayer = new Sprite();

            hud = CreateHud(nativeElements);

            buttonNext = CreateNextButton();
            buttonEndGame = CreateEndGameButton();

            HistoryViewModel.GenerateSessionString();

            SprArgs argsBG = new SprArgs()
            {
                X = WindowLeft,
                Y = WindowTop,
                W = WindowRight - WindowLeft,
                H = WindowBottom - WindowTop,
                Radius = CanvasProps.Dims.RADIUS_MAIN
            };

            SprArgs argsClip = new SprArgs()
            {
                X = CanvasLeft,
                Y = WindowTop,
                W = CanvasWidth,
                H = WindowBottom - WindowTop,
                Radius = CanvasProps.Dims.RADIUS_MAIN
            };


            RoundRectangle bgRect = new RoundRectangle(argsBG, ColorConfig.GetBlockPaintAttributes(ColorConfig.GameplayPanelBackground));

            // The clip spans the canvas width while the background spans only the window width,
            // and both use RADIUS_MAIN corners; gameLayer is added to the stage before guiLayer.
            gameLayer = new RoundRectangleClip(argsClip);

            stage.AddChild(gameLayer);
            gameLayer.AddChild(bgRect);
            stage.AddChild(guiLayer);

            _AddDebugInfo();

            // The timer is seeded with whether this game type is already recorded as understood,
            // which AnyUserAnswer sets; when the timer completes, _ShowGameplayTutorial runs.
            gameplayTutorialTimer = new GameplayTutorialTimer(GameState.IsGameplayUnderstood(unitData.GameLoop));
            gameplayTutorialTimer.TimerComplete += _ShowGameplayTutorial;
        }

        protected abstract void SetGameObjectsToUntouchedPositionOnDialogueTakeOver();

        protected Hud CreateHud(NativeViewsOnCanvasDimensions nativeElements)
        {
            // nativeElements must not be null here, since its HudArgs is read without a check;
            // when HudArgs is missing, default SprArgs are used.
            SprArgs args = (nativeElements.HudArgs != null) ? nativeElements.HudArgs : new SprArgs();

            //Add offsets for canvas position:
            args.X += CanvasLeft;
            // HUD arguments are canvas-relative; for example, X 10 with CanvasLeft 40 ends at 50,
            // and Y is shifted by CanvasTop the same way.
            args.Y += CanvasTop;

            Hud hudObj = new Hud(CanvasProps, args, unitData.StreakRequired, LoopIncludesClock, unitData.IsListening);

            guiLayer.AddChild(hudObj);

            return hudObj;
        }

        protected BitmapImage CreateNextButton()
        {
            // The button is a square of side BUTTON_HEIGHT_NEXT_IN_GAME, centred on the content
            // area through its 0.5 anchors, and it starts hidden until ActivateNextButton runs.
            buttonNext = new BitmapImage(new SprArgs()
            {
                X = ContentCenterX,
                Y = ContentCenterY,
                W = CanvasProps.Dims.BUTTON_HEIGHT_NEXT_IN_GAME,
                H = CanvasProps.Dims.BUTTON_HEIGHT_NEXT_IN_GAME,
                AnchorX = 0.5f,
                AnchorY = 0.5f
            }, "ic_play_game_x2");

            buttonNext.IsVisible = false;

            guiLayer.AddChild(buttonNext);

            return buttonNext;
        }

        protected BitmapImage CreateEndGameButton()
        {
            // Has the same size and position as the next button, so the two overlap; it is shown
            // only by OnGameQuestionsComplete and hidden again by OnNextButton.
            buttonEndGame = new BitmapImage(new SprArgs()
            {
                X = ContentCenterX,
                Y = ContentCenterY,
                W = CanvasProps.Dims.BUTTON_HEIGHT_NEXT_IN_GAME,
                H = CanvasProps.Dims.BUTTON_HEIGHT_NEXT_IN_GAME,
                AnchorX = 0.5f,
                AnchorY = 0.5f
            }, "ic_next_x2");

            buttonEndGame.IsVisible = false;

            guiLayer.AddChild(buttonEndGame);

            return buttonEndGame;
        }

        public virtual List<History> GetInGameHistory()
        {
            return new List<History>();
        }

        #region Debug Methods
        public void _AddDebugInfo()
        {
            // Debug text is added only when the debug-stats flag is on and a stage exists, placed
            // 10 right of and 32 below the content origin; UpdateVisualState refreshes it each
            // frame.
            if (Config.MainConfig.Debug.IsDebugStatsShown && this.stage != null)
            {
                debugText = new DebugText(CanvasProps, new SprArgs() { X = ContentLeft + 10, Y = ContentTop + 32 });
                guiLayer.AddChild(debugText);
            }
        }
        #endregion
        #region Public Methods
        public bool HasProgress()
        {
            return (_score > 0);
        }

        public virtual void CorrectAnswer()
        {
            _score++;
            _answersCorrect++;

            hud.SetScore(_score);

            hud.StopTimer();

            // Reaching the streak target, or the debug bypass, logs the round with the running
            // totals and the elapsed milliseconds, then flags the end sequence before its event is
            // queued.
            if (_score >= unitData.StreakRequired || Config.MainConfig.Debug.IsGameBypassed)
            {
                GameState.LogProgressData(MenuManager.UnitId, _answersCorrect, _answersIncorrect, stopWatch.ElapsedMilliseconds, this.GetInGameHistory());
                //Launch into end sequence:
                _isInEndSequence = true;
                MainThread.BeginInvokeOnMainThread(() => { EndSequenceBegin?.Invoke(this); });
            }

            // Because the score was just incremented, this is true only on the answer that moves
            // the streak from 2 to 3.
            if (ShouldHideHints)
            {
                MainThread.BeginInvokeOnMainThread(() => { HideHints?.Invoke(this); });
            }
        }

        public int GetProgress()
        {
            // Returns an integer percentage of the streak target; for example, a score of 2 out of
            // 5 gives 40. StreakRequired must not be 0.
            return 100 * _score / unitData.StreakRequired;
        }
        #endregion

        #region Protected Methods      
        protected void LogSentence(History sentenceHistory)
        {
            HistoryViewModel.AddSentenceToHistoryList(sentenceHistory);
        }
        #endregion
       
        #region Events
        protected virtual void ActivateNextButton()
        {
            // The flag, the event and the visibility change all happen inside the main-thread
            // callback, so ShouldNextButtonBeShowing stays false until that callback runs.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ShouldNextButtonBeShowing = true;
                ShowNextButton?.Invoke(this);
                buttonNext.IsVisible = true;
            });
        }

        protected virtual void OnGameQuestionsComplete()
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                ShouldEndGameButtonBeShowing = true;
                ShowEndGameButton?.Invoke(this);
                buttonEndGame.IsVisible = true;
            });
        }
        #endregion
        #region Memory Managers
        protected virtual void UnloadBackgroundObjects()
        {
        }
        #endregion
        #region Accessors
        public virtual int GetTutorialUnitId()
        {
            if(unitData.IsChallenge)
            {
                return unitData.UnitId;
            }

            return unitData.UnitId;
        }
        #endregion
        #region Events
        public void HideGameLayer(bool hide)
        {
            // Passing true makes the game layer invisible; passing false shows it again.
            gameLayer.IsVisible = hide == false;
        }

        void _ShowGameplayTutorial(FrameTimerEventArgs args)
        {
            // Game objects are reset synchronously on the timer's call, before the tutorial event
            // is queued for the main thread.
            SetGameObjectsToUntouchedPositionOnDialogueTakeOver();

            MainThread.BeginInvokeOnMainThread(() =>
            {
                ShowGameplayTutorial?.Invoke(this);
            });
        }

        public virtual void OnGameplayTutorialClosed()
        {
            gameplayTutorialTimer.Reset(10000);
        }

        /// <summary>
        /// Clears both button flags and hides both buttons, whichever one was shown.
        /// </summary>
        public virtual void OnNextButton()
        {
            ShouldNextButtonBeShowing = false;
            ShouldEndGameButtonBeShowing = false;
            buttonNext.IsVisible = false;
            buttonEndGame.IsVisible = false;
        }

        public virtual void OnListenButton()
        {
        }

        public virtual void OnGameSpeedChange()
        {
            hud.OnGameSpeedChange();
        }

        public virtual void OnCountdownTimerEnabledChange()
        {
            hud.OnCountdownTimerEnabledChange(true);
        }

        protected void AnyUserAnswer()
        {
            // Any answer, right or wrong, marks the gameplay as understood, both for the running
            // timer and in GameState for this loop type.
            gameplayTutorialTimer.UserHasWorkedOutGameplay();

            GameState.OnGameplayUnderstood(unitData.GameLoop);
        }

        public virtual void IncorrectAnswer()
        {
            // This is checked before the score is reset below; after the reset it would always be
            // false, and hints would never reappear.
            if (ShouldShowHintsOnIncorrect)
            {
                MainThread.BeginInvokeOnMainThread(() => { ShowHints?.Invoke(this); });
            }

            _score = 0;
            _answersIncorrect++;
            hud.SetScore(_score);

            // Unlike CorrectAnswer, which stops the HUD timer, a wrong answer restarts the timer
            // from zero.
            hud.ResetTimer();
            hud.StartTimer();
        }

        protected virtual void _OnNextButtonOnGameComplete()
        {
            // Touch is disabled first, so no further input reaches the scene during the end
            // transition.
            SceneIsTouchable = false;
            StartEndTransition();
        }

        protected abstract void StartEndTransition();

        protected void OnEndTransitionFinished(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            // Has the signature of a sprite-sequence completion handler; LevelComplete is invoked
            // without a null check, so it needs a subscriber by then.
            MainThread.BeginInvokeOnMainThread(() => { LevelComplete.Invoke(this, new LevelCompleteEventArgs()); });
        }
        #endregion

        #region game  state methods
        virtual protected void _GameOver()
        {
            Pause();
        }
        #endregion

        #region Override Methods
        public override void Start()
        {
            base.SceneIsTouchable = true;
            this.stopWatch.Start();
            base.Start();
        }

        public override void Resume()
        {
            // Once the level is complete, resuming leaves touch, the tutorial timer and the
            // stopwatch stopped, and only the base window resumes.
            if (!IsLevelComplete)
            {
                base.SceneIsTouchable = true;
                gameplayTutorialTimer.Resume();
                this.stopWatch.Start();
            }
            base.Resume();
        }

        public override void Pause()
        {
            gameplayTutorialTimer.Pause();
            this.stopWatch.Stop();
            base.Pause();
        }

        public override void Destroy()
        {
            // An unfinished round adds its time here in whole seconds; for example, 12,750 ms
            // becomes 12. A finished round already logged its milliseconds in CorrectAnswer.
            if(_score < unitData.StreakRequired)
            {
                AppDataViewModel.AddToGameplayDurationTotal((int)(this.stopWatch.ElapsedMilliseconds * 0.001f));
            }

            gameplayTutorialTimer.TimerComplete -= _ShowGameplayTutorial;

            gameplayTutorialTimer.Destroy();

            this.debugText = null;
            base.Destroy();
        }

        public override void UpdateVisualState(SkiaSharp.SKCanvas canvas)
        {
            if (debugText != null)
                debugText.Update();

            base.UpdateVisualState(canvas);
        }

        public override void PrepareToDestroy()
        {
            gameplayTutorialTimer.Pause();
            this.stopWatch.Stop();
            base.PrepareToDestroy();
        }

        public override bool OnTouch(object sender, SpriteTouchedEventArgs touchedArgs)
        {
            base.OnTouch(sender, touchedArgs);

            // The base result is discarded; the return value is true only once the end sequence
            // has begun.
            return _isInEndSequence;
        }
        #endregion
    }
}
