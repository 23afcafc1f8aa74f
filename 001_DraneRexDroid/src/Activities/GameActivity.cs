/*
 * Runs one game screen. It binds the layout's views, starts the banner ad and loads a
 * GameViewModel, whose events then drive the screen in stages. DisplayDataLoaded wires the buttons
 * and sets hint visibility. A one-shot layout change then measures the native views and hands
 * their pixel dimensions to the view model before setting ReadyToDisplayGame.
 * CanvasContentDisplayed reveals the page and subscribes the gameplay events and touch input. The
 * flags _isMainGameEnabled and _isMainGuiButtonsLocked, checked by AllowButtonPress and reset by
 * the tutorial, dialog and resume paths, block any further GUI action once one has started.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using SkiaSharp.Views.Android;
using DraneRex.Droid.Fragments;
using DraneRex.Droid.Helpers;
using DraneRex.Droid.Views;
using DraneRex.Shared;
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.ViewModels;
using GameConfig = DraneRex.Shared.GameConfig;
using GFXGameEngine = DraneRex.Shared.GFXGameEngine;
using GFXSprites = DraneRex.Shared.GFXSprites;

namespace DraneRex.Droid.Activities
{
    /// <summary>
    /// Because orientation and screen-size changes are declared as handled, Android does not
    /// recreate the activity for them, so the one-shot layout and event wiring done in OnCreate is
    /// not repeated on rotation.
    /// </summary>
    [Activity(Label = "GameActivity", Theme = "@style/AppTheme",
        MainLauncher = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class GameActivity : AppCompatActivity
    {
        HintsPanel hintsView;
        FocusableSKGLTextureView canvasView;
        FocusableImageViewButton btnGameplayTutorial;
        FocusableImageViewButton btnListen;
        FocusableImageViewButton btnSettings;
        FocusableImageViewButton btnPauseGame;
        FocusableImageViewButton btnTutorial;
        FocusableImageViewButton btnBackToMenu;

        Button btnGameplayTutorialOK;
        ViewTween tweenBtnGameplayTutorialOK;
        ViewTween tweenRelGameplayInstructions;
        ViewTween tweenHintsView;
        ViewTween tweenBtnTutorial;

        RelativeLayout navBar;
        RelativeLayout pageLayout;
        ClickableFrameLayout bottomFrameLayout;
        ClickableFrameLayout bottomFrameLayoutMask;
        BannerAdViewContainer bannerAdView;
        DismissibleTipView gameplayTutorialTipView;

        /// <summary>
        /// Set by AllowButtonPress and PrepareToDestroy. Cleared by PerformHideGameplayTutorial,
        /// HideNativeDialogue and every OnResume.
        /// </summary>
        bool _isMainGuiButtonsLocked = false;
        /// <summary>
        /// AllowButtonPress sets this to its willStartNewActivity argument. A press that stays on
        /// this screen (gameplay tutorial, pause) therefore turns it off until the overlay or
        /// dialog closes. A press that leaves for another activity keeps it on, so OnResume can
        /// pass it to the view model.
        /// </summary>
        bool _isMainGameEnabled = true;
        /// <summary>
        /// True only when hints data was added to hintsView. It gates the button resize after
        /// layout and whether ShowHints/HideHints do anything.
        /// </summary>
        bool _hasHintsContent = false;
        /// <summary>
        /// _isNextActive and _isEndGameActive record that the canvas is in tap-to-continue mode.
        /// When the tutorial closes, PerformHideGameplayTutorial uses them to re-attach the click
        /// handler rather than the touch handler.
        /// </summary>
        bool _isNextActive = false;
        bool _isEndGameActive = false;
        /// <summary>
        /// True while the tutorial shown at start carries its checkbox. OnBackPressed uses it to
        /// choose between closing the tutorial and leaving the screen.
        /// </summary>
        bool _showCheckBoxInGameplayTutorial = false;
        /// <summary>
        /// Tracks the PaintSurface subscription so EnablePaintSurface never attaches the handler
        /// twice.
        /// </summary>
        bool _isPaintSurfaceEnabled = false;

        GameViewModel gameViewModel;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // If loading has not finished, no views or view model are set up here. OnResume then
            // sends the user to MainActivity, and the other lifecycle methods check the same flag
            // so they never touch the unset fields.
            if (SetupScripts.LoadingSetup.FinishedLoading)
            {
                _isMainGameEnabled = true;
                _isMainGuiButtonsLocked = false;
                _hasHintsContent = false;

                SetContentView(Resource.Layout.GameActivity);

                hintsView = FindViewById<HintsPanel>(Resource.Id.hintsView);
                btnGameplayTutorial = FindViewById<FocusableImageViewButton>(Resource.Id.btn_gameplay_tutorial);
                btnGameplayTutorialOK = FindViewById<Button>(Resource.Id.btn_gameplay_tutorial_ok);
                gameplayTutorialTipView = FindViewById<DismissibleTipView>(Resource.Id.gameplayTutorialTipView);
                // Starts hidden. ShowGameplayTutorial fades it in.
                gameplayTutorialTipView.Visibility = ViewStates.Invisible;
                btnListen = FindViewById<FocusableImageViewButton>(Resource.Id.btn_listen);
                btnSettings = FindViewById<FocusableImageViewButton>(Resource.Id.btn_settings);
                btnBackToMenu = FindViewById<FocusableImageViewButton>(Resource.Id.btn_backToMenu);
                btnPauseGame = FindViewById<FocusableImageViewButton>(Resource.Id.btn_pause_on_game_screen);
                btnTutorial = FindViewById<FocusableImageViewButton>(Resource.Id.btn_show_tutorial);

                pageLayout = FindViewById<RelativeLayout>(Resource.Id.pageLayout);
                canvasView = FindViewById<FocusableSKGLTextureView>(Resource.Id.gameActivityCanvasView);

                navBar = FindViewById<RelativeLayout>(Resource.Id.navBar);
                bottomFrameLayout = FindViewById<ClickableFrameLayout>(Resource.Id.bottomFrameLayout);
                bottomFrameLayoutMask = FindViewById<ClickableFrameLayout>(Resource.Id.bottomFrameLayoutMask);
                pageLayout = FindViewById<RelativeLayout>(Resource.Id.pageLayout);

                bannerAdView = FindViewById<BannerAdViewContainer>(Resource.Id.adsBannerArea);

                bannerAdView?.RefreshAdView(AdMobConstants.AdUnitBannerGame);
                // The interstitial setting is refreshed from progress each time this screen is
                // created.
                AdManager.SetInterAdsEnabledByProgress();

                // The handlers are attached before Load is called, so no event raised by loading
                // can fire before they are in place.
                gameViewModel = new GameViewModel();
                gameViewModel.DisplayDataLoaded += GameViewModel_DisplayDataLoaded;
                gameViewModel.CanvasContentDisplayed += GameViewModel_GameDisplayed;
                gameViewModel.Load();

                // Each ViewTween wraps one view for the fade-in and fade-out animations that the
                // tutorial and hints paths run. AnimationEnd handlers attached to them are removed
                // in OnDestroy.
                tweenBtnGameplayTutorialOK = new ViewTween(this, btnGameplayTutorialOK);
                tweenRelGameplayInstructions = new ViewTween(this, gameplayTutorialTipView);
                tweenBtnTutorial = new ViewTween(this, btnTutorial);
                tweenHintsView = new ViewTween(this, hintsView);

            }
        }

        /// <summary>
        /// Touches views, so the work is posted to the UI thread. The handler unsubscribes itself,
        /// so this setup runs only once per activity.
        /// </summary>
        void GameViewModel_DisplayDataLoaded(object sender, EventArgs e)
        {
            RunOnUiThread(() =>
            {
                gameViewModel.DisplayDataLoaded -= GameViewModel_DisplayDataLoaded;

                btnSettings.Click += BtnSettings_Click;
                btnBackToMenu.Click += BtnBackToMenu_Click;

                btnGameplayTutorial.Click += BtnGameplayTutorial_Click;
                btnPauseGame.Click += BtnPauseGame_Click;
                // The listen button is shown and wired only when listening is required. Otherwise
                // its visibility from the layout is left unchanged.
                if (gameViewModel.ListeningIsRequiredInGame)
                {
                    btnListen.Visibility = ViewStates.Visible;
                    btnListen.Click += BtnListen_Click;
                }

                if (gameViewModel.GameplayInstructionsHtml != null)
                {
                    gameplayTutorialTipView.Text = gameViewModel.GameplayInstructionsHtml;
                }

                //setTutorialVisibility
                if (gameViewModel.IsGrammarTutorialToBeDisplayed && gameViewModel.HintsData != null)
                {
                    // Hints are loaded only when the view model wants the grammar tutorial and
                    // actually has hints data. This is the only place _hasHintsContent becomes
                    // true.
                    hintsView.AddContentToTutorialView(gameViewModel.HintsData, TutorialUse.HINTS, false);
                    _hasHintsContent = true;
                    // Either the hints panel is open and its button hidden, or the panel is hidden
                    // and the button wired. HideHints and ShowHints later swap between these two
                    // states with fades.
                    if (gameViewModel.ShouldHintsBeShowing)
                    {
                        hintsView.Visibility = ViewStates.Visible;
                        btnTutorial.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        hintsView.Visibility = ViewStates.Invisible;
                        btnTutorial.Visibility = ViewStates.Visible;
                        btnTutorial.Click += BtnTutorial_Click;
                    }
                }
                else
                {
                    // Gone rather than Invisible removes the panel from layout, so it takes no
                    // space in the bottom frame.
                    hintsView.Visibility = ViewStates.Gone;
                    btnTutorial.Visibility = ViewStates.Visible;
                    btnTutorial.Click += BtnTutorial_Click;
                }

                //if no hints content, hide hints tutorial button in bottom frame
                if (!_hasHintsContent)
                {
                    // With no hints, the button becomes a square one placeholder-width on each
                    // side, centred vertically. If the layout params are not FrameLayout params,
                    // the size is left as it is.
                    var btnNativeFrameLayout = btnTutorial.LayoutParameters as FrameLayout.LayoutParams;
                    if (btnNativeFrameLayout != null)
                    {
                        var buttonSize = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.btn_bottom_frame_placeholder_width);
                        btnNativeFrameLayout.Width = buttonSize;
                        btnNativeFrameLayout.Height = buttonSize;
                        btnNativeFrameLayout.Gravity = GravityFlags.CenterVertical;
                        btnTutorial.LayoutParameters = btnNativeFrameLayout;
                    }
                }

                // The checkbox appears only when the tutorial is shown automatically at start.
                // PerformHideGameplayTutorial hides it again after the first close.
                _showCheckBoxInGameplayTutorial = gameViewModel.IsShowGamplayTutorialAtStart;
                gameplayTutorialTipView.CheckVisibility = _showCheckBoxInGameplayTutorial ? ViewStates.Visible : ViewStates.Gone;

                // On screens no wider than the tablet threshold, the OK button spans the width
                // minus one spacing on each side. For example, 1080 px with 24 px spacing gives
                // 1080 − 48 = 1032 px.
                if (ThisDevice.Screen.WidthDp <= MainConfig.TabletWidthDpThreshold)
                {
                    var lpBtn = btnGameplayTutorialOK.LayoutParameters;
                    if (lpBtn != null)
                    {
                        lpBtn.Width = (int)(ThisDevice.Screen.WidthPx - 2 * ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.multiple_choice_spacing_width));
                        btnGameplayTutorialOK.LayoutParameters = lpBtn;
                    }
                }

                // RequestLayout forces a layout pass, so the measured heights read in
                // OnCanvasWindowResized are real. That handler removes itself, so it runs for the
                // first layout change only.
                pageLayout.LayoutChange += OnCanvasWindowResized;
                pageLayout.RequestLayout();

            });
        }

        /// <summary>
        /// Runs after the first layout. It sizes the hint button, computes the native-view
        /// dimensions, and only then flags the view model as ready, so the view model has the
        /// dimensions before it is told to display.
        /// </summary>
        void OnCanvasWindowResized(object sender, EventArgs e)
        {
            pageLayout.LayoutChange -= OnCanvasWindowResized;

            if (_hasHintsContent)
            {
                var hintBtnNativeFrameLayout = btnTutorial.LayoutParameters as FrameLayout.LayoutParams;
                if (hintBtnNativeFrameLayout != null)
                {
                    var fullSize = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.btn_bottom_frame_placeholder_width);
                    // The button side is the smaller of the panel's measured height and the
                    // placeholder width. For example, a 90 px panel with a 120 px placeholder
                    // gives a 90 × 90 button, and a 200 px panel gives 120 × 120.
                    var measuredHintsView = Math.Min(hintsView.MeasuredHeight, (int)fullSize);
                    hintBtnNativeFrameLayout.Width = measuredHintsView;
                    hintBtnNativeFrameLayout.Height = measuredHintsView;
                    hintBtnNativeFrameLayout.Gravity = GravityFlags.CenterVertical;
                    btnTutorial.LayoutParameters = hintBtnNativeFrameLayout;
                }
            }

            SetGameplayTutDimensions(gameViewModel.IsShowGamplayTutorialAtStart);
            SetGameDimensions();

            _OnLayoutLoaded();
        }

        /// <summary>
        /// Builds the tutorial overlay's dimensions from resource values plus the tip view's
        /// current height and stores them on the view model. It is called again each time the
        /// tutorial opens, so a changed tip height is picked up.
        /// </summary>
        void SetGameplayTutDimensions(bool isDismissible)
        {
            var gameplayTutorialDimensions = new GameConfig.NativeViewsOnCanvasDimensions
            (
                buttonSizeInPanel: ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.btn_bottom_frame_placeholder_width),
                hudIconAreaHeightWithMargins: ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.screenPadLeft),
                textHeightInPanel: gameplayTutorialTipView.Height,
                horizontalPadding: ResourceHelper.GetDimensionInPixels(Resource.Dimension.btn_bottom_frame_height),
                verticalPadding: ResourceHelper.GetDimensionInPixels(Resource.Dimension.hud_progress_panel_height),
                horizontalMargin: ResourceHelper.GetDimensionInPixels(Resource.Dimension.multiple_choice_spacing_height),
                verticalMargin: ResourceHelper.GetDimensionInPixels(Resource.Dimension.hud_progress_panel_height)
            );
            gameViewModel.NativeViewsDimensionsGameplayTut = gameplayTutorialDimensions;
            gameplayTutorialDimensions.StatusBarHeight = Screen.GetStatusBarHeight(this);
        }

        /// <summary>
        /// Computes where the game content and the HUD board sit in screen pixels. The board's left
        /// offset is the HUD spacing plus the HUD height plus the border. Its top is the nav bar
        /// plus the banner ad height.
        /// </summary>
        void SetGameDimensions()
        {
            float bottomBannerAdHeightPx = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.banner_ad_height);
            float borderSizePx = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.border_size);
            float hudBoardOffsetX = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.hud_topbottom_spacing_height) + ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.hud_height) + borderSizePx;
            float hudBoardOffsetY = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.navBarHeight) + bottomBannerAdHeightPx;
            float hudBoardH = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.hud_board_height);

            // The content starts below the HUD board and its spacing, and its sides line up with
            // the board's left edge.
            GameConfig.NativeViewsOnCanvasDimensions gameDimensions = new GameConfig.NativeViewsOnCanvasDimensions
            (
                buttonSizeInPanel: ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.nav_bar_height),
                hudIconAreaHeightWithMargins: hudBoardOffsetY + hudBoardH + ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.hud_topbottom_spacing_height),
                textHeightInPanel: 0,
                horizontalPadding: ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.screenPadLeft),
                verticalPadding: ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.screenPadLeft),
                horizontalMargin: hudBoardOffsetX
            )
            { RequiresBackgroundMasks = true };

            gameViewModel.NativeViewsDimensionsGame = gameDimensions;

            // Worked example: spacing 8, progress markings 20, border 2 gives a right offset of
            // 3·8 + 20 + 2 = 46 px. With a left offset of 8 + 48 + 2 = 58 px on a 1080 px screen,
            // the board width is 1080 − 58 − 46 = 976 px.
            float hudBoardOffsetRightX = 3 * ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.hud_topbottom_spacing_height) + ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.hud_progress_markings_height) + borderSizePx;
            float hudBoardW = ThisDevice.Screen.WidthPx - hudBoardOffsetX - hudBoardOffsetRightX;

            gameDimensions.HudArgs = new GFXSprites.SprArgs { X = hudBoardOffsetX, Y = hudBoardOffsetY, H = hudBoardH, W = hudBoardW };
        }

        /// <summary>
        /// Final step of the first layout pass. It runs only after both dimension objects have been
        /// handed to the view model.
        /// </summary>
        void _OnLayoutLoaded()
        {
            //the native objects on the activity
            gameViewModel.ReadyToDisplayGame = true;
        }

        /// <summary>
        /// Shows the bottom frame and nav bar unless the layout has them Gone, which keeps removed
        /// views removed. It also hides the mask that covered the bottom frame while loading.
        /// </summary>
        void SetPageVisible()
        {
            var objectsToSetVisible = new List<View> { bottomFrameLayout, navBar };
            foreach (var obj in objectsToSetVisible)
            {
                if (obj.Visibility != ViewStates.Gone)
                {
                    obj.Visibility = ViewStates.Visible;
                }
            }
            bottomFrameLayoutMask.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Runs once, after the view model reports the canvas content is on screen. Gameplay events
        /// and canvas touch are subscribed only from this point, so no input reaches the game
        /// before it is drawn.
        /// </summary>
        void GameViewModel_GameDisplayed(object sender, EventArgs e)
        {
            RunOnUiThread(() =>
            {
                SetPageVisible();

                gameViewModel.CanvasContentDisplayed -= GameViewModel_GameDisplayed;

                gameViewModel.LevelComplete += OnLevelComplete;
                gameViewModel.ShowHints += OnShowHints;
                gameViewModel.HideHints += OnHideHints;
                gameViewModel.ShowNextButton += OnShowNextButton;
                gameViewModel.GameplayTimeoutTutorialPrompt += OnGameplayTutorialPrompt;
                canvasView.Touch += CanvasView_Touch;
                Window?.SetBackgroundDrawable(null);


                // Restores the tap-to-continue state the view model already holds, by calling the
                // handlers directly instead of waiting for their events.
                if (gameViewModel.ShouldNextButtonBeShowing)
                {
                    OnShowNextButton(this, new EventArgs());
                }

                if (gameViewModel.ShouldEndGameButtonBeShowing)
                {
                    OnShowEndGameButton(this, new EventArgs());
                }

                if (gameViewModel.IsShowGamplayTutorialAtStart)
                {
                    ShowGameplayTutorial();
                }
            });
        }

        /// <summary>
        /// Draws only while the texture view is available. The view model receives the canvas and
        /// the render target's size in pixels.
        /// </summary>
        void CanvasView_PaintSurface(object sender, SKPaintGLSurfaceEventArgs args)
        {
            if (canvasView.IsAvailable)
            {
                gameViewModel.OnPaintSurface(args.Surface.Canvas, args.BackendRenderTarget.Width, args.BackendRenderTarget.Height);
            }
        }

        /// <summary>
        /// Handles a canvas tap in tap-to-continue mode. It clears both modes and swaps the canvas
        /// back from click to touch handling before telling the view model to advance.
        /// </summary>
        void BtnNext_Click(object sender, EventArgs e)
        {
            _isNextActive = false;
            _isEndGameActive = false;
            canvasView.Click -= BtnNext_Click;
            canvasView.Touch += CanvasView_Touch;
            gameViewModel.OnNextButton();
        }

        private void BtnListen_Click(object sender, EventArgs e)
        {
            gameViewModel.OnListenButton();
        }

        /// <summary>
        /// Lets one GUI action through and then locks out the rest. Starting from enabled and
        /// unlocked, AllowButtonPress() returns true and leaves locked = true, enabled = false, so
        /// every later call returns false until PerformHideGameplayTutorial or HideNativeDialogue
        /// resets both flags. AllowButtonPress(true) also locks but keeps enabled = true, and
        /// OnResume clears the lock on return.
        /// </summary>
        bool AllowButtonPress(bool willStartNewActivity = false)
        {
            if (_isMainGameEnabled && !_isMainGuiButtonsLocked)
            {
                _isMainGuiButtonsLocked = true;
                _isMainGameEnabled = willStartNewActivity;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Pauses the game and closes this screen, returning Result.Ok with a "refresh" extra to
        /// the activity that started it.
        /// </summary>
        void BtnTutorial_Click(object sender, EventArgs e)
        {
            if (AllowButtonPress(true))
            {
                gameViewModel.OnPause();//Note: could just have the timer set inactive.  Doesn't matter.
                Intent intent = new Intent();
                intent.PutExtra("refresh", true);
                SetResult(Result.Ok, intent);
                Finish();
            }
        }

        /// <summary>
        /// Opens the options screen without finishing this one. The lock set by AllowButtonPress is
        /// released by OnResume when the user comes back.
        /// </summary>
        void BtnSettings_Click(object sender, EventArgs e)
        {
            if (AllowButtonPress(true))
            {
                gameViewModel.OnSettingsClicked();
                GoToNewScene(typeof(AppOptionsActivity), false);

            }
        }

        void BtnGameplayTutorial_Click(object sender, EventArgs e)
        {
            ShowGameplayTutorial();
        }

        /// <summary>
        /// The timeout prompt passes false, so only the OK button closes the tutorial. Tapping the
        /// canvas or the mask does not dismiss it.
        /// </summary>
        void OnGameplayTutorialPrompt(object sender, System.EventArgs args)
        {
            ShowGameplayTutorial(false);
        }

        /// <summary>
        /// Opens the tutorial overlay and disables everything else. If AllowButtonPress refuses,
        /// nothing happens. Otherwise the overlay is positioned, the nav bar and status bar are
        /// darkened, and every other handler is detached and its button made unclickable, so only
        /// the dismiss handlers stay active.
        /// </summary>
        void ShowGameplayTutorial(bool allowBackgroundClick = true)
        {
            if (AllowButtonPress())
            {
                // Recomputed on each open so the view model sees the tip view's current height.
                SetGameplayTutDimensions(_showCheckBoxInGameplayTutorial);

                // The view model supplies offsets relative to the canvas top, so both views are
                // placed at the canvas Y plus those offsets.
                gameplayTutorialTipView.SetY(canvasView.GetY() + gameViewModel.NativeInstructionsY);
                if (gameViewModel.GameplayInstructionsHtml != null)
                {
                    tweenRelGameplayInstructions.Tween(Resource.Animation.fade_in_250ms);
                }

                btnGameplayTutorialOK.SetY(canvasView.GetY() + gameViewModel.NativeOKButtonY);
                tweenBtnGameplayTutorialOK.Tween(Resource.Animation.fade_in_250ms);
                // The CONTINUE label type shows the OK string. Any other type shows the start
                // string.
                btnGameplayTutorialOK.Text =
                    ResourceHelper.GetString(gameViewModel.GameplayTutorialButton == GameViewModel.GameplayTutorialButtonLabelType.CONTINUE ? Resource.String.button_ok : Resource.String.button_start);

                gameViewModel.ShowGameplayTutorial();

                var items = new List<View>();
                items.Add(navBar);
                // Only visible views are dimmed, so a hidden nav bar keeps its alpha.
                SetViewsAlphaIfVisible(items, GameConfig.ColorConfig.FadeMaskDarkenedAmount);
                Window?.SetStatusBarColor(ResourceHelper.GetColor(Resource.Color.progressQuizDarkColor));

                gameplayTutorialTipView.BringToFront();
                bottomFrameLayoutMask.Visibility = ViewStates.Visible;
                // With OverrideChildTouchEvents set, the mask takes touches meant for the
                // bottom-frame buttons beneath it.
                bottomFrameLayoutMask.OverrideChildTouchEvents = true;

                // Both canvas handlers are removed whichever mode was active.
                // PerformHideGameplayTutorial re-attaches the right one from _isNextActive and
                // _isEndGameActive.
                canvasView.Touch -= CanvasView_Touch;
                canvasView.Click -= BtnNext_Click;

                btnSettings.Click -= BtnSettings_Click;
                btnSettings.SetClickable(false);
                btnBackToMenu.Click -= BtnBackToMenu_Click;
                btnBackToMenu.SetClickable(false);
                btnPauseGame.Click -= BtnPauseGame_Click;
                btnPauseGame.SetClickable(false);
                btnGameplayTutorial.Click -= BtnGameplayTutorial_Click;
                btnGameplayTutorial.SetClickable(false);
                btnTutorial.Click -= BtnTutorial_Click;
                btnTutorial.SetClickable(false);
                btnListen.Click -= BtnListen_Click;
                btnListen.SetClickable(false);

                btnGameplayTutorialOK.Click += OnHideGameplayTutorial;
                // Background dismissal adds the canvas and mask clicks as extra ways to close the
                // overlay.
                if (allowBackgroundClick)
                {
                    canvasView.Click += OnHideGameplayTutorial;
                    bottomFrameLayoutMask.Click += OnHideGameplayTutorial;
                }
            }
        }

        /// <summary>
        /// Sets alpha only on views currently Visible. Invisible or Gone views are skipped.
        /// </summary>
        void SetViewsAlphaIfVisible(List<View> viewsWithAlpha, float alpha)
        {
            foreach (var viewWithAlpha in viewsWithAlpha)
            {
                if (viewWithAlpha.Visibility == ViewStates.Visible)
                {
                    viewWithAlpha.Alpha = alpha;
                }
            }
        }

        private void BtnPauseGame_Click(object sender, EventArgs e)
        {
            // Both conditions must hold. Pausing before the game has loaded does nothing, and a
            // successful press locks the GUI until the dialog's OnDialogueComplete calls
            // HideNativeDialogue.
            if (gameViewModel.IsGameLoaded && AllowButtonPress())
            {
                gameViewModel.OnPause();
                string title = ResourceHelper.GetString(Resource.String.user_session_paused_title);
                var frag_result = new DialoguePause(title, gameViewModel.GetOnPausedVocabList(), gameViewModel.MaskFirstHistoryItem);
                AndroidX.Fragment.App.FragmentTransaction transaction = SupportFragmentManager.BeginTransaction();
                frag_result.Cancelable = true;
                frag_result.Show(transaction, title);
                frag_result.OnDialogueComplete += HideNativeDialogue;
            }
        }

        void BtnBackToMenu_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        /// <summary>
        /// The tutorial cases are checked before AllowButtonPress because the open tutorial holds
        /// the lock, so that call would refuse. An ordinary tutorial is simply closed. The one
        /// shown at start with its checkbox makes back leave the screen instead.
        /// </summary>
        public override void OnBackPressed()
        {
            if (gameViewModel.IsGameplayTutorialDisplaying && !_showCheckBoxInGameplayTutorial)
            {
                PerformHideGameplayTutorial();
            }
            else if (gameViewModel.IsGameplayTutorialDisplaying && _showCheckBoxInGameplayTutorial)
            {
                _showCheckBoxInGameplayTutorial = false;
                gameViewModel.OnBackNavigation();
                Finish();
            }
            else if (AllowButtonPress())
            {
                // After level completion the back action returns to UnitActivity if it is in the
                // stack. Otherwise it advances the menu state and returns to MainActivity.
                if (gameViewModel.IslevelComplete)
                {
                    PrepareToDestroy();
                    Intent intent;
                    if (UnitActivity.IsInActivitysStack)
                    {
                        intent = new Intent(this, typeof(UnitActivity));
                    }
                    else
                    {
                        MenuManager.SetNextUnit(false);
                        intent = new Intent(this, typeof(MainActivity));
                    }

                    // ClearTop brings an existing instance of the target to the top and clears the
                    // activities above it. The "refresh" extra is delivered both as the result and
                    // with the new intent.
                    intent.AddFlags(ActivityFlags.ClearTop);
                    intent.PutExtra("refresh", true);
                    SetResult(Result.Ok, intent);
                    StartActivity(intent);
                    Finish();
                    return;
                }

                gameViewModel.OnBackNavigation();
                Finish();
            }
        }

        /// <summary>
        /// Fades the hint button in and the panel out, then makes the button clickable again. The
        /// panel becomes Invisible only when its fade-out ends, through a one-shot AnimationEnd
        /// handler.
        /// </summary>
        void OnHideHints(object sender, EventArgs args)
        {
            if (_hasHintsContent)
            {
                tweenBtnTutorial.Tween(Resource.Animation.fade_in_250ms);
                tweenHintsView.AnimationEnd += MakeViewInvisibleOnFadeOut;
                tweenHintsView.Tween(Resource.Animation.fade_out_250ms);
                btnTutorial.Click += BtnTutorial_Click;
                btnTutorial.SetClickable(true);
            }
        }

        /// <summary>
        /// The reverse of OnHideHints. The button fades out, becomes Invisible when the animation
        /// ends, and stops taking clicks while the panel is shown.
        /// </summary>
        void OnShowHints(object sender, EventArgs args)
        {
            if (_hasHintsContent)
            {
                tweenHintsView.Tween(Resource.Animation.fade_in_250ms);
                tweenBtnTutorial.AnimationEnd += MakeViewInvisibleOnFadeOut;
                tweenBtnTutorial.Tween(Resource.Animation.fade_out_250ms);
                btnTutorial.Click -= BtnTutorial_Click;
                btnTutorial.SetClickable(false);
            }
        }

        /// <summary>
        /// A one-shot handler: it removes itself from the tween before hiding the view, so a later
        /// fade-in on the same tween does not hide the view again.
        /// </summary>
        void MakeViewInvisibleOnFadeOut(View view, ViewTween tween)
        {
            tween.AnimationEnd -= MakeViewInvisibleOnFadeOut;
            view.Visibility = ViewStates.Invisible;
        }

        /// <summary>
        /// Puts the canvas in tap-to-continue mode: a tap advances through BtnNext_Click and raw
        /// touches stop reaching the game.
        /// </summary>
        void OnShowNextButton(object sender, System.EventArgs args)
        {
            _isNextActive = true;
            canvasView.Click += BtnNext_Click;
            canvasView.Touch -= CanvasView_Touch;
        }

        /// <summary>
        /// Same canvas switch as OnShowNextButton, tracked by its own flag so the tutorial close
        /// path can restore it.
        /// </summary>
        void OnShowEndGameButton(object sender, System.EventArgs args)
        {
            _isEndGameActive = true;
            canvasView.Click += BtnNext_Click;
            canvasView.Touch -= CanvasView_Touch;
        }

        void OnHideGameplayTutorial(object sender, System.EventArgs e)
        {
            PerformHideGameplayTutorial();
        }

        /// <summary>
        /// Undoes ShowGameplayTutorial. It releases the GUI lock, restores alpha and status bar
        /// colour, fades the overlay out, reports the checkbox state, and re-attaches the canvas
        /// handler for the current mode along with the button handlers.
        /// </summary>
        void PerformHideGameplayTutorial()
        {
            _isMainGameEnabled = true;
            _isMainGuiButtonsLocked = false;
            gameViewModel.HideGameplayAnimation();


            var items = new List<View> { navBar };
            SetViewsAlphaIfVisible(items, 1f);

            bottomFrameLayoutMask.Visibility = ViewStates.Gone;
            Window?.SetStatusBarColor(ResourceHelper.GetColor(Resource.Color.navBarDarkerColor));

            tweenBtnGameplayTutorialOK.AnimationEnd += MakeViewInvisibleOnFadeOut;
            tweenBtnGameplayTutorialOK.Tween(Resource.Animation.fade_out_250ms, ViewStates.Invisible);
            if (gameplayTutorialTipView.Visibility == ViewStates.Visible)
            {
                tweenRelGameplayInstructions.Tween(Resource.Animation.fade_out_250ms, ViewStates.Invisible);
            }

            btnGameplayTutorialOK.Click -= OnHideGameplayTutorial;
            canvasView.Click -= OnHideGameplayTutorial;

            gameViewModel.OnGameplayTutorialClosed(gameplayTutorialTipView.Checked);

            // After the first close the checkbox is hidden for good, so later back presses close
            // the tutorial rather than leave the screen.
            _showCheckBoxInGameplayTutorial = false;
            gameplayTutorialTipView.CheckVisibility = ViewStates.Gone;

            // Tap-to-continue mode wins over raw touch. For example, if the next button was
            // showing when the tutorial opened, a canvas tap still advances after it closes.
            if (_isNextActive)
            {
                canvasView.Click += BtnNext_Click;
            }
            else if (_isEndGameActive)
            {
                canvasView.Click += BtnNext_Click;
            }
            else
            {
                canvasView.Touch += CanvasView_Touch;
            }

            btnSettings.Click += BtnSettings_Click;
            btnSettings.SetClickable(true);
            btnBackToMenu.Click += BtnBackToMenu_Click;
            btnBackToMenu.SetClickable(true);
            btnGameplayTutorial.Click += BtnGameplayTutorial_Click;
            btnGameplayTutorial.SetClickable(true);
            btnPauseGame.Click += BtnPauseGame_Click;
            btnPauseGame.SetClickable(true);
            bottomFrameLayoutMask.Click -= OnHideGameplayTutorial;
            bottomFrameLayoutMask.OverrideChildTouchEvents = false;
            bottomFrameLayout.Click -= OnHideGameplayTutorial;
            // Tutorial and listen buttons are re-wired only when visible, because they were only
            // wired in the first place when shown.
            if (btnTutorial.Visibility == ViewStates.Visible)
            {
                btnTutorial.Click += BtnTutorial_Click;
                btnTutorial.SetClickable(true);
            }
            if (btnListen.Visibility == ViewStates.Visible)
            {
                btnListen.Click += BtnListen_Click;
                btnListen.SetClickable(true);
            }
        }

        /// <summary>
        /// Called when the pause dialog completes. It releases the lock taken in BtnPauseGame_Click
        /// and tells the view model the dialog is gone.
        /// </summary>
        void HideNativeDialogue(object sender, EventArgs e)
        {
            _isMainGameEnabled = true;
            _isMainGuiButtonsLocked = false;
            gameViewModel.OnHideNativeDialogue();
        }

        /// <summary>
        /// Turns Android motion events into the engine's touch types. Masking the action strips the
        /// pointer-index bits. Only actions whose raw value is exactly Down, Move or Up are
        /// forwarded, so other actions such as cancel never reach the view model.
        /// </summary>
        void CanvasView_Touch(object sender, View.TouchEventArgs e)
        {
            if (e.Event != null)
            {
                //Convert Touch Event iden
                GFXGameEngine.SpriteTouchedEventType eventType;
                switch (e.Event.Action & MotionEventActions.Mask)
                {
                    case MotionEventActions.Down:
                        eventType = GFXGameEngine.SpriteTouchedEventType.TOUCH_DOWN;
                        break;
                    case MotionEventActions.Move:
                        eventType = GFXGameEngine.SpriteTouchedEventType.TOUCH_MOVED;
                        break;
                    case MotionEventActions.Up:
                        eventType = GFXGameEngine.SpriteTouchedEventType.TOUCH_UP;
                        break;
                    default:
                        eventType = GFXGameEngine.SpriteTouchedEventType.TOUCH_UP;
                        break;
                }
                var touchEvent = new GFXGameEngine.SpriteTouchedEventArgs { X = e.Event.GetX(), Y = e.Event.GetY(), EventType = eventType };
                if ((e.Event.Action == MotionEventActions.Up || e.Event.Action == MotionEventActions.Move) || e.Event.Action == MotionEventActions.Down)
                {
                    gameViewModel.OnTouch(sender, touchEvent);
                }
            }
            // Leaving Handled false does not consume the event, so the view's own touch processing
            // still runs after this listener.
            e.Handled = false;
        }

        /// <summary>
        /// On the UI thread, shuts the game down and moves to the progress-complete screen,
        /// finishing this one.
        /// </summary>
        void OnLevelComplete(object sender, System.EventArgs args)
        {
            RunOnUiThread(() =>
            {
                PrepareToDestroy();
                GoToNewScene(typeof(ProgressCompleteActivity), true);
            });
        }

        /// <summary>
        /// Starts the given activity. When popCurrentActivity is true it also finishes this one, so
        /// back from the new screen does not return here.
        /// </summary>
        void GoToNewScene(Type type, bool popCurrentActivity)
        {
            Intent intent = new Intent(this, type);
            StartActivity(intent);
            if (popCurrentActivity)
            {
                Finish();
            }
        }

        /// <summary>
        /// Disables and locks the GUI so every later AllowButtonPress call fails, then lets the
        /// view model release its game state.
        /// </summary>
        void PrepareToDestroy()
        {
            _isMainGameEnabled = false;
            _isMainGuiButtonsLocked = true;
            gameViewModel.PrepareToDestroy();
        }

        /// <summary>
        /// Removing the handler before adding it keeps at most one PaintSurface subscription, even
        /// if the flag and the real subscription ever differ.
        /// </summary>
        void EnablePaintSurface(bool enable)
        {
            if (enable && !_isPaintSurfaceEnabled && canvasView != null)
            {
                canvasView.PaintSurface -= CanvasView_PaintSurface;
                canvasView.PaintSurface += CanvasView_PaintSurface;
                _isPaintSurfaceEnabled = true;
            }
            else if (!enable && canvasView != null)
            {
                canvasView.PaintSurface -= CanvasView_PaintSurface;
                _isPaintSurfaceEnabled = false;
            }
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// Every resume clears the button lock, which covers returning from the options screen.
        /// Painting is switched back on here, and the screen view is logged under the current
        /// unit's code.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if (SetupScripts.LoadingSetup.FinishedLoading)
            {
                _isMainGuiButtonsLocked = false;
                gameViewModel.OnResume(_isMainGameEnabled);
                bannerAdView?.Resume();
                EnablePaintSurface(true);
                ServiceContainer.Resolve<IFirebaseAnalyticsService>()
                        .LogScreenView("x_game_" + MenuManager.GetCurrentUnitCodeForAnalytics());
            }
            else
            {
                // If loading is not done, the field setup in OnCreate was skipped, so the screen
                // cannot run. The user is sent to MainActivity with the activities above it
                // cleared.
                Intent intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                Finish();
            }
        }

        /// <summary>
        /// The game timer and the banner ad are paused while the screen is not in the foreground.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            if (SetupScripts.LoadingSetup.FinishedLoading)
            {
                gameViewModel.OnPause();
                bannerAdView?.Pause();
            }
        }

        /// <summary>
        /// Painting is detached once the screen is no longer visible and re-attached in OnResume.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();

            if (SetupScripts.LoadingSetup.FinishedLoading)
            {
                EnablePaintSurface(false);
                gameViewModel?.OnStop();
            }
        }

        protected override void OnDestroy()
        {
            // A non-null pageLayout shows the OnCreate setup ran, so the views and tweens below
            // exist before their handlers are removed.
            if (SetupScripts.LoadingSetup.FinishedLoading && pageLayout != null)
            {
                if (tweenBtnGameplayTutorialOK != null)
                {
                    tweenBtnGameplayTutorialOK.AnimationEnd -= MakeViewInvisibleOnFadeOut;
                }
                if (tweenBtnTutorial != null)
                {
                    tweenBtnTutorial.AnimationEnd -= MakeViewInvisibleOnFadeOut;
                }

                if (tweenHintsView != null)
                {
                    tweenHintsView.AnimationEnd -= MakeViewInvisibleOnFadeOut;
                }

                tweenBtnGameplayTutorialOK?.Destroy();
                tweenRelGameplayInstructions?.Destroy();
                tweenHintsView?.Destroy();
                tweenBtnTutorial?.Destroy();

                // Every view-model subscription, including the one-shot ones, is removed before
                // Destroy, and the reference is cleared so later lifecycle calls skip it.
                if (gameViewModel != null)
                {
                    gameViewModel.LevelComplete -= OnLevelComplete;
                    gameViewModel.ShowHints -= OnShowHints;
                    gameViewModel.HideHints -= OnHideHints;
                    gameViewModel.ShowNextButton -= OnShowNextButton;
                    gameViewModel.GameplayTimeoutTutorialPrompt -= OnGameplayTutorialPrompt;
                    gameViewModel.DisplayDataLoaded -= GameViewModel_DisplayDataLoaded;
                    gameViewModel.CanvasContentDisplayed -= GameViewModel_GameDisplayed;
                    gameViewModel.Destroy();
                    gameViewModel = null;
                }

                pageLayout.LayoutChange -= OnCanvasWindowResized;

                canvasView.Click -= BtnNext_Click;
                canvasView.Click -= OnHideGameplayTutorial;
                canvasView.Touch -= CanvasView_Touch;

                btnSettings.Click -= BtnSettings_Click;
                btnBackToMenu.Click -= BtnBackToMenu_Click;
                btnGameplayTutorial.Click -= BtnGameplayTutorial_Click;
                btnPauseGame.Click -= BtnPauseGame_Click;
                EnablePaintSurface(false);
                bannerAdView?.Destroy();
            }
            base.OnDestroy();
        }
    }
}
