/*
 * Connects a game screen to the shared game engine. LoadComponents loads the current unit's data
 * on a background task and raises DisplayDataLoaded on the main thread. Once the page sets
 * ReadyToDisplayGame, the next OnPaintSurface builds a game loop through GameState and subscribes
 * to its events, which are passed back out as this class's events on the main thread. A gameplay
 * tutorial animation is created during painting when ReadyToDisplayGameplayAnimation is set, drawn
 * over the game, and removed by HideGameplayAnimation. Pause, resume, settings and teardown calls
 * reach GameState.CurrentGameLoop while holding the LogicFrameController lock that guards the
 * running logic.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SkiaSharp;
using DraneRex.Shared.Animations;
using DraneRex.Shared.Audio;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameLoops;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.TextToSpeech;
using Xamarin.Essentials;

namespace DraneRex.Shared.ViewModels
{
    /// <summary>
    /// Keeps no reference to the game loop itself; every game-related member reads the static
    /// GameState.CurrentGameLoop, so its answers follow whichever loop GameState currently holds.
    /// </summary>
    public class GameViewModel
    {


        #region display events

        /// <summary>
        /// Every one of these events is raised through MainThread.BeginInvokeOnMainThread, so
        /// handlers run on the UI thread even when the source is the background load or a game-loop
        /// callback.
        /// </summary>
        public event EventHandler DisplayDataLoaded;
        public event EventHandler CanvasContentDisplayed;
        public event EventHandler GameplayTutorialDisplayed;
        public event EventHandler LevelComplete;
        public event EventHandler ShowHints;
        public event EventHandler HideHints;
        public event EventHandler ShowNextButton;
        public event EventHandler GameplayTimeoutTutorialPrompt;

        #endregion

        #region properties

        /// <summary>
        /// Assigned by LoadComponents and null until then; the null checks in the getters below
        /// depend on that.
        /// </summary>
        private UnitData unitData;
        /// <summary>
        /// Reports false while unit data has not yet loaded, so callers can query it at any time.
        /// </summary>
        public bool ListeningIsRequiredInGame
        {
            get
            {
                if (unitData == null ||
                    !unitData.IsListening)
                {

                    return false;
                }


                return true;
            }
        }

        public NativeViewsOnCanvasDimensions NativeViewsDimensionsGameplayTut;
        public NativeViewsOnCanvasDimensions NativeViewsDimensionsGame;
        private IAnimationCanvas thisGameplayAnimation;
        public List<TutorialDataItem> HintsData;
        private TutorialDataManager hintsTutorialDataManager;
        public Size2D CanvasSize;
        /// <summary>
        /// unitData is only dereferenced after HintsData is found non-null, and LoadComponents
        /// assigns HintsData after unitData, so the later checks cannot meet a null unit. Listening
        /// units, challenge units and units titled "Review" never show the grammar tutorial.
        /// </summary>
        public bool IsGrammarTutorialToBeDisplayed
        {
            get
            {
                if (HintsData != null && 
                    HintsData.Count > 0 &&
                    !unitData.IsListening &&
                    !unitData.IsChallenge
                    && unitData.UnitTitle != "Review")
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Reflects the shared GameState loop rather than anything this instance built, so it can
        /// be true before this view has painted.
        /// </summary>
        public bool IsGameLoaded
        {
            get
            {
                if (GameState.CurrentGameLoop == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// Non-null from InitialiseGameplayAnimationView until the animation is torn down by the
        /// fade-out handler, a repaint request or Destroy.
        /// </summary>
        public bool IsGameplayTutorialDisplaying
        {
            get
            {
                if(thisGameplayAnimation == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// Falls back to false when no loop exists.
        /// </summary>
        public bool ShouldNextButtonBeShowing
        {
            get
            {
                return GameState.CurrentGameLoop?.ShouldNextButtonBeShowing ?? false;
            }
        }

        public bool ShouldEndGameButtonBeShowing
        {
            get
            {
                return GameState.CurrentGameLoop?.ShouldEndGameButtonBeShowing ?? false;
            }
        }

        /// <summary>
        /// Unlike the two button flags above, this one defaults to true when no loop exists.
        /// </summary>
        public bool ShouldHintsBeShowing
        {
            get
            {
                return GameState.CurrentGameLoop?.ShouldHintsBeShowing ?? true;
            }
        }

        public bool IsShowingMimickedDialogue
        {
            get
            {
                if (thisGameplayAnimation == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Set by OnSettingsClicked and cleared by OnResume once the changed settings have been
        /// passed on.
        /// </summary>
        private bool _isSettingsAdjusted = false;
        /// <summary>
        /// Game speed captured when settings were opened, compared with the current value at
        /// resume.
        /// </summary>
        private int _lastGameSpeed;
        /// <summary>
        /// Flips to true on the first paint after ReadyToDisplayGame is set and never goes back, so
        /// the game view is built only once.
        /// </summary>
        private bool _gameInitialised = false;
        /// <summary>
        /// True while a tutorial animation built by OnPaintSurface should be drawn; cleared when
        /// that animation is torn down.
        /// </summary>
        private bool _initialisedGameplayAnimation = false;

        #endregion

        #region UI View sprites - native

        public bool ReadyToDisplayGame { get; set; }
        public bool ReadyToDisplayGameplayAnimation { get; set; }

        /// <summary>
        /// Returns 0 until the canvas size (set on first paint), unit data and tutorial dimensions
        /// are all available; the height ratio depends on the unit's game loop type.
        /// </summary>
        public float NativeOKButtonY
        {
            get
            {
                if (CanvasSize == null || unitData == null || NativeViewsDimensionsGameplayTut == null)
                {
                    return 0;
                }
                return NativeViewsDimensionsGameplayTut.InGameGameplayTutorialNativeOKButtonY(ThisDevice.Screen.WidthPx, ThisDevice.Screen.HeightPx, CanvasSize, CanvasDims.CanvasHeightRatioGameplayTutSequences(unitData.GameLoop));
            }
        }
        public float NativeDismissibleTipBoxY
        {
            get
            {
                if (CanvasSize == null || unitData == null || NativeViewsDimensionsGameplayTut == null)
                {
                    return 0;
                }
                return NativeViewsDimensionsGameplayTut.InGameGameplayTutorialNativeOKButtonY(ThisDevice.Screen.WidthPx, ThisDevice.Screen.HeightPx, CanvasSize, CanvasDims.CanvasHeightRatioGameplayTutSequences(unitData.GameLoop));
            }
        }
        public float NativeInstructionsY
        {
            get
            {
                if (CanvasSize == null || unitData == null || NativeViewsDimensionsGameplayTut == null)
                {
                    return 0;
                }
                return NativeViewsDimensionsGameplayTut.InGameGameplayTutorialInstructionsY(ThisDevice.Screen.WidthPx, ThisDevice.Screen.HeightPx, CanvasSize, CanvasDims.CanvasHeightRatioGameplayTutSequences(unitData.GameLoop));
            }
        }

        /// <summary>
        /// With no loop this is always true. For example, a WORD_MATCH unit with a running loop
        /// gives false at once, while any other family gives false only after IsLevelComplete
        /// becomes true.
        /// </summary>
        public bool MaskFirstHistoryItem
        {
            get
            {
                //only fully reveal when we have just completed the level
                if(GameState.CurrentGameLoop == null || 
                    (!GameState.CurrentGameLoop.IsLevelComplete && unitData.GameFamily!= GameFamilyType.WORD_MATCH))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Requires both the first load of this game instance and a tip not yet dismissed for this
        /// loop type; OnPaintSurface also reads it to hold back drawing the game.
        /// </summary>
        public bool IsShowGamplayTutorialAtStart {
            get {
                return GameState.IsFirstLoadOfGameInstance &&
                       unitData != null &&
                       !GameState.IsGameplayTipDismissed(unitData.GameLoop);
            }
        }

        public enum GameplayTutorialButtonLabelType { PLAY, CONTINUE}
        GameplayTutorialButtonLabelType _gameplayTutorialButtonLabelType;
        /// <summary>
        /// Set to PLAY in LoadComponents when the tutorial opens at start, otherwise CONTINUE;
        /// HideGameplayAnimation switches it to CONTINUE for any later showing.
        /// </summary>
        public GameplayTutorialButtonLabelType GameplayTutorialButton
        {
            get
            {
                return _gameplayTutorialButtonLabelType;
            }
            private set
            {
                _gameplayTutorialButtonLabelType = value;
            }
        }
        #endregion

        //new style where settings can be set while the app is in the background
        private bool _lastCountdownTimerEnabled = true;

        public GameViewModel()
        {
        }

        /// <summary>
        /// Only the tutorial dimensions come in here; NativeViewsDimensionsGame must be assigned
        /// before ReadyToDisplayGame is set, or InitialiseGameView builds nothing.
        /// </summary>
        public GameViewModel(NativeViewsOnCanvasDimensions nativeViewDimensions)
        {
            NativeViewsDimensionsGameplayTut = nativeViewDimensions;
        }

        public string GameplayInstructionsHtml;
        /// <summary>
        /// The task is not awaited, so callers learn of completion only through DisplayDataLoaded.
        /// </summary>
        public void Load()
        {
            Task.Run(() => LoadComponents());
        }
        /// <summary>
        /// unitData is fetched first because the instructions, hint data and GameState
        /// initialisation all read it. The button label is chosen only after
        /// GameState.OnInitGameActivity has run with this unit.
        /// </summary>
        public async Task<bool> LoadComponents()
        {
            unitData = await UnitDataManager.GetUnitDataAsync(MenuManager.UnitId.ToString(), true);
            GameplayInstructionsHtml = GameInstructionsText.GetGameInstructionsHtml(unitData);
            hintsTutorialDataManager = await TutorialDataManager.CreateAsync(unitData);
            var tipBoxFilter = TutorialBoxType.HINTS_BOX;
            HintsData = hintsTutorialDataManager.GetTutorialData(tipBoxFilter);

            GameState.OnInitGameActivity(unitData);
            _gameplayTutorialButtonLabelType = IsShowGamplayTutorialAtStart ? GameplayTutorialButtonLabelType.PLAY : GameplayTutorialButtonLabelType.CONTINUE;
            MainThread.BeginInvokeOnMainThread(() => {
                DisplayDataLoaded?.Invoke(this, new EventArgs());
            });
            return true;
        }

        /// <summary>
        /// Needs LoadComponents to have finished, since it reads unitData.GameLoop.
        /// </summary>
        public void OnGameplayTutorialClosed(bool isCheckBoxChecked)
        {
            GameState.OnGameplayTutorialClosed(unitData.GameLoop, isCheckBoxChecked);
        }

        #region events
        private void ThisGame_EndSequenceBegin(object sender)
        {

        }
        /// <summary>
        /// Dismissal is checked when the callback runs on the main thread, so a tip dismissed in
        /// the meantime suppresses the prompt.
        /// </summary>
        private void ThisGame_ShowGameplayTutorial(object sender)
        {
            MainThread.BeginInvokeOnMainThread(() => {
                if (!GameState.IsGameplayTipDismissed(unitData.GameLoop))
                {
                    GameplayTimeoutTutorialPrompt?.Invoke(sender, new EventArgs());
                }
            });
        }

        private void ThisGame_ShowNextButton(object sender)
        {
            MainThread.BeginInvokeOnMainThread(() => {
                ShowNextButton?.Invoke(sender, new EventArgs());
            });
        }

        private void ThisGame_ShowEndGameButton(object sender)
        {
            MainThread.BeginInvokeOnMainThread(() => {
                ShowNextButton?.Invoke(sender, new EventArgs());
            });
        }

        private void ThisGame_HideHints(object sender)
        {
            MainThread.BeginInvokeOnMainThread(() => {
                HideHints?.Invoke(sender, new EventArgs());
            });
        }
        private void ThisGame_ShowHints(object sender)
        {
            MainThread.BeginInvokeOnMainThread(() => {
                ShowHints?.Invoke(sender, new EventArgs());
            });
        }

        /// <summary>
        /// The LevelCompleteEventArgs from the loop are dropped and plain EventArgs are passed on.
        /// </summary>
        private void ThisGame_LevelComplete(object sender, LevelCompleteEventArgs args)
        {
            MainThread.BeginInvokeOnMainThread(() => {
                LevelComplete?.Invoke(sender, new EventArgs());
            });
        }
        #endregion events

        #region "canvas display controls"


        /// <summary>
        /// Any existing animation is unhooked, stopped and destroyed before a new one is made. The
        /// tutorial canvas uses dimensions, aspect ratio and margins chosen by the unit's game loop
        /// type rather than the game's own.
        /// </summary>
        private void InitialiseGameplayAnimationView(Size2D cSize)
        {
            if(thisGameplayAnimation != null)
            {
                thisGameplayAnimation.ON_ANIMATION_COMPLETE -= OnGameplayAnimationFadeOut;
                thisGameplayAnimation?.Stop();
                thisGameplayAnimation?.Destroy();
                thisGameplayAnimation = null;
                _initialisedGameplayAnimation = false;
            }
            CanvasSize = cSize;

            if (NativeViewsDimensionsGameplayTut != null)
            {
                //initialise canvas
                CanvasConfig thisCanvasConfig = new CanvasConfig
                    (
                            aCanvasSize: CanvasSize,
                            standardDimensions:
                                        CanvasDims.StandardDimensionsGameplayTutSequences(unitData.GameLoop),
                            constrainedAspectRatio:
                                        CanvasDims.ConstrainedAspectRatioGameplayTutSequences(unitData.GameLoop),
                            canvasMargins: NativeViewsDimensionsGameplayTut.InGameGameplayTutorialCanvasMargins(ThisDevice.Screen.WidthPx,
                                                                                     ThisDevice.Screen.HeightPx,
                                                                                     cSize,
                                                                                     CanvasDims.CanvasHeightRatioGameplayTutSequences(unitData.GameLoop)),
                            aPadding: NativeViewsDimensionsGameplayTut.GameplayTutorialCanvasPadding()
                    );
                //lock the game loop to prevent animations from starting before we are finished intialising...
                lock (LogicFrameController.lockLogicForMultiThreads)
                {
                    // Building and starting inside this lock means the logic frames, which take
                    // the same lock, cannot step the animation before Start has run.
                    thisGameplayAnimation = GameState.GetGameTutorial(unitData, thisCanvasConfig,
                                                                                           NativeViewsDimensionsGameplayTut,
                                                                                           true);
                    //restart now we are initialised
                    thisGameplayAnimation.Start();
                }
            }
            // Raised even when NativeViewsDimensionsGameplayTut is null; the sender is then null,
            // because any earlier animation was cleared above.
            MainThread.BeginInvokeOnMainThread(() => {
                GameplayTutorialDisplayed?.Invoke(thisGameplayAnimation, new EventArgs());
            });
        }
        /// <summary>
        /// If NativeViewsDimensionsGame is null, no loop is built and CanvasContentDisplayed is not
        /// raised, although OnPaintSurface still marks the game as initialised.
        /// </summary>
        private void InitialiseGameView(Size2D cSize)
        {
            CanvasSize = cSize;

            if (NativeViewsDimensionsGame != null)
            {
                //initialise canvas
                CanvasConfig thisCanvasConfig = new CanvasConfig
                    (
                            aCanvasSize: cSize,
                            standardDimensions:
                                        CanvasDims.StandardDimensionsGame,
                            constrainedAspectRatio:
                                        CanvasDims.ConstrainedAspectRatioGame,
                            canvasMargins: NativeViewsDimensionsGame.GameMargins(),
                            aPadding: NativeViewsDimensionsGame.StandardPadding()
                    );
                //lock the game loop to prevent animations from starting before we are finished intialising...
                lock (LogicFrameController.lockLogicForMultiThreads)
                {
                    // The returned loop is used only to attach handlers here; everything else
                    // reaches it through GameState.CurrentGameLoop.
                    IGameLoop aNewGameLoop = GameState.GetGameLoop(unitData, thisCanvasConfig,
                                                                                           NativeViewsDimensionsGame,
                                                                                           IsShowGamplayTutorialAtStart);


                    // A null loop gets no handlers, but the displayed event below still fires.
                    if (aNewGameLoop != null)
                    {
                        aNewGameLoop.LevelComplete += ThisGame_LevelComplete;
                        aNewGameLoop.ShowHints += ThisGame_ShowHints;
                        aNewGameLoop.HideHints += ThisGame_HideHints;
                        aNewGameLoop.ShowNextButton += ThisGame_ShowNextButton;
                        aNewGameLoop.ShowEndGameButton += ThisGame_ShowEndGameButton;
                        aNewGameLoop.ShowGameplayTutorial += ThisGame_ShowGameplayTutorial;
                        aNewGameLoop.EndSequenceBegin += ThisGame_EndSequenceBegin;
                    }
                }
                MainThread.BeginInvokeOnMainThread(() => {
                    CanvasContentDisplayed?.Invoke(this, new EventArgs());
                });
            }
        }

        /// <summary>
        /// Each frame runs in a fixed order. Before initialisation it clears to the background
        /// colour and builds the game once ReadyToDisplayGame is set. It then handles tutorial
        /// requests, draws the game, and finally draws the tutorial animation on top. Because the
        /// canvas size is only known here, both views are built lazily from this method.
        /// </summary>
        public void OnPaintSurface(SKCanvas canvas,
            int canvasWidth, int canvasHeight)
        {
            
            if (!_gameInitialised)
            {
                canvas.Clear(ColorConfig.MainScreenBackground);
                

                if (ReadyToDisplayGame)
                {
                    InitialiseGameView(new Size2D(canvasWidth, canvasHeight));
                    _gameInitialised = true;
                }
            }
            // A new request while an animation already exists tears the old one down, so the next
            // block rebuilds it at the current canvas size.
            if (ReadyToDisplayGameplayAnimation &&
                _initialisedGameplayAnimation && thisGameplayAnimation != null)
            {
                //kill old one to start a new one
                thisGameplayAnimation.ON_ANIMATION_COMPLETE -= OnGameplayAnimationFadeOut;
                thisGameplayAnimation?.Stop();
                thisGameplayAnimation?.Destroy();
                thisGameplayAnimation = null;
                _initialisedGameplayAnimation = false;
            }
            if (ReadyToDisplayGameplayAnimation && !_initialisedGameplayAnimation)
            {
                InitialiseGameplayAnimationView(new Size2D(canvasWidth, canvasHeight));
                _initialisedGameplayAnimation = true;
                // Cleared so that later frames draw the animation instead of rebuilding it.
                ReadyToDisplayGameplayAnimation = false;
            }

            if (_gameInitialised)
            {
                // Clear() with no colour clears the SkiaSharp canvas to transparent before the
                // game draws.
                canvas.Clear();

                //we pause the app while we show the tutorial
                if (!IsShowGamplayTutorialAtStart)
                {
                    GameState.CurrentGameLoop?.UpdateVisualState(canvas);
                }                    
            }
            // Drawn after the game so the tutorial appears over it.
            if (_initialisedGameplayAnimation)
            {
                thisGameplayAnimation?.UpdateVisualState(canvas);
            }
        }
        #endregion

        #region Gameplay Controls

        public bool IslevelComplete
        {
            get
            {
                return GameState.CurrentGameLoop?.IsLevelComplete ?? false;               
            }
        }
        /// <summary>
        /// Returns 0 when no loop exists.
        /// </summary>
        public int GetProgress()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                return GameState.CurrentGameLoop?.GetProgress() ?? 0;
            }
        }

        /// <summary>
        /// Only a strictly positive progress value counts.
        /// </summary>
        public bool HasProgress()
        {
            if(GetProgress() > 0)
            {
                return true;
            }
            return false;
        }


        //only called when tutorials are supported for the current unit
        public string GetTutorialIdForCurrentQuestion()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                // Returns an empty string when no loop exists.
                return GameState.CurrentGameLoop?.GetTutorialUnitId().ToString() ?? "";
            }           
        }

        public List<History> GetOnPausedVocabList()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                // Returns a new empty list when no loop exists, so callers can iterate without a
                // null check.
                return GameState.CurrentGameLoop?.GetInGameHistory() ?? new List<History>();
            }
        }
        public void OnPause()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                GameState.CurrentGameLoop?.Pause();
                thisGameplayAnimation?.Pause();
            }
        }

        public void OnStop()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                GameState.CurrentGameLoop?.Stop();
                thisGameplayAnimation?.Stop();
            }
        }
        /// <summary>
        /// A tutorial animation takes priority: when one exists only it resumes, and the game stays
        /// paused until HideGameplayAnimation. Without one, the game resumes only when
        /// _isGameEnabled is true.
        /// </summary>
        public void OnResume(bool _isGameEnabled)
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                if (_gameInitialised)
                {
                    if (thisGameplayAnimation != null)
                    {
                        thisGameplayAnimation?.Resume();
                    }
                    else if (_isGameEnabled)
                    {
                        GameState.CurrentGameLoop?.Resume();
                    }
                }
                //settings may have changed while we were away so pass the changes on to the game
                if (_gameInitialised && _isSettingsAdjusted)
                {
                    // Each setting is compared with the snapshot from OnSettingsClicked. For
                    // example, a speed of 2 when settings opened and 3 now triggers
                    // OnGameSpeedChange; an unchanged value triggers nothing.
                    if (_lastGameSpeed != AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntGameSpeed))
                    {
                        GameState.CurrentGameLoop?.OnGameSpeedChange();
                    }
                    if (_lastCountdownTimerEnabled != AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsCountdownTimerEnabled))
                    {
                        GameState.CurrentGameLoop?.OnCountdownTimerEnabledChange();
                    }
                    // Reset so a later resume without visiting settings skips these checks.
                    _isSettingsAdjusted = false;
                }
            }
        }
        /// <summary>
        /// Reads the frame controller's running flag under the same lock the frame logic uses.
        /// </summary>
        public bool IsLoopRunning()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                return LogicFrameController.IsRunning;
            }
        }

        /// <summary>
        /// The snapshot is taken before pausing, so OnResume can tell what changed while the app
        /// was away.
        /// </summary>
        public void OnSettingsClicked()
        {
            _isSettingsAdjusted = true;
            //back up settings here so we can comare with the current ones at resume time
            _lastGameSpeed = AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntGameSpeed);            
            _lastCountdownTimerEnabled = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsCountdownTimerEnabled);

            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                GameState.CurrentGameLoop?.Pause();
            }
        }

        /// <summary>
        /// Set only by PrepareToDestroy. It decides whether Destroy destroys the shared loop or
        /// just leaves it paused in GameState.
        /// </summary>
        private bool DestroyGameLoopAfterExitingActivity = false;
        /// <summary>
        /// Silences sound effects and speech at once and marks the loop for destruction; the actual
        /// teardown happens in Destroy.
        /// </summary>
        public void PrepareToDestroy()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                thisGameplayAnimation?.PrepareToDestroy();
                GameState.CurrentGameLoop?.PrepareToDestroy();
                AudioSFXPlayer.StopAllSounds();
                TextToSpeechPlayer.Stop();
                DestroyGameLoopAfterExitingActivity = true;
            }       
        }

        /// <summary>
        /// Resumes the game loop only, not the tutorial animation.
        /// </summary>
        public void OnHideNativeDialogue()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                GameState.CurrentGameLoop?.Resume();
            }
        }

        /// <summary>
        /// Handlers are detached so that a loop left alive in GameState no longer calls back into
        /// this view model.
        /// </summary>
        public void Destroy()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                //null handlers and destroy the current loop if there is one
                if (GameState.CurrentGameLoop != null)
                {
                    GameState.CurrentGameLoop.LevelComplete -= ThisGame_LevelComplete;
                    GameState.CurrentGameLoop.ShowHints -= ThisGame_ShowHints;
                    GameState.CurrentGameLoop.HideHints -= ThisGame_HideHints;
                    GameState.CurrentGameLoop.ShowNextButton -= ThisGame_ShowNextButton;
                    GameState.CurrentGameLoop.ShowGameplayTutorial -= ThisGame_ShowGameplayTutorial;
                    if (DestroyGameLoopAfterExitingActivity)
                    {
                        GameState.DestroyGameLoop();
                    }
                    else
                    {
                        GameState.CurrentGameLoop.Pause();
                    }
                }
                if(thisGameplayAnimation != null)
                {
                    thisGameplayAnimation.ON_ANIMATION_COMPLETE -= OnGameplayAnimationFadeOut;
                    thisGameplayAnimation.Stop();
                    thisGameplayAnimation.Destroy();
                    thisGameplayAnimation = null;
                }
            }
        }

        /// <summary>
        /// Touches go only to the game loop, never to the tutorial animation; with no loop the
        /// touch is consumed.
        /// </summary>
        public bool OnTouch(object sender, SpriteTouchedEventArgs touchedArgs)
        {
            if (GameState.CurrentGameLoop != null)
            {
                return GameState.CurrentGameLoop.OnTouch(sender, touchedArgs);
            }
            return true;

            // if we return true then the view stops propogating the event down the chain
            // if we return false it keeps passing the event toi any views below it that can see it 
        }

        /// <summary>
        /// Only pauses the game and sets a flag; the animation itself is built on the next
        /// OnPaintSurface, when the canvas size is known.
        /// </summary>
        public void ShowGameplayTutorial()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                GameState.CurrentGameLoop?.Pause();
            }
            ReadyToDisplayGameplayAnimation = true;
        }

        public void OnListenButton()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                GameState.CurrentGameLoop?.OnListenButton();
            }
        }

        public void OnNextButton()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                GameState.CurrentGameLoop?.OnNextButton();
            }
        }
        /// <summary>
        /// Back navigation only pauses; teardown is left to PrepareToDestroy and Destroy.
        /// </summary>
        public void OnBackNavigation()
        {
            OnPause();
        }


        /// <summary>
        /// The animation is not removed here: it fades out and stays drawn until its completion
        /// event runs OnGameplayAnimationFadeOut. The game is resumed and told the tutorial closed.
        /// Clearing ReadyToDisplayGameplayAnimation stops OnPaintSurface from rebuilding the
        /// animation.
        /// </summary>
        public void HideGameplayAnimation()
        {
            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                if (thisGameplayAnimation != null)
                {
                    thisGameplayAnimation.ON_ANIMATION_COMPLETE += OnGameplayAnimationFadeOut;
                    thisGameplayAnimation.FadeOut();
                }
                GameState.CurrentGameLoop?.Resume();
                GameState.CurrentGameLoop?.OnGameplayTutorialClosed();
                
            }
            _gameplayTutorialButtonLabelType = GameplayTutorialButtonLabelType.CONTINUE;
            ReadyToDisplayGameplayAnimation = false;
        }
        /// <summary>
        /// The null check makes a second completion, or one arriving after Destroy, do nothing.
        /// </summary>
        private void OnGameplayAnimationFadeOut(object sender, EventArgs e)
        {
            if (thisGameplayAnimation != null)
            {
                thisGameplayAnimation.ON_ANIMATION_COMPLETE -= OnGameplayAnimationFadeOut;
                thisGameplayAnimation?.Stop();
                thisGameplayAnimation?.Destroy();
                thisGameplayAnimation = null;
                ReadyToDisplayGameplayAnimation = false;
                _initialisedGameplayAnimation = false;
            }
        }
        #endregion

    }
}
