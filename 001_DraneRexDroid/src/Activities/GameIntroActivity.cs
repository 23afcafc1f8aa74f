/*
 * Runs the screen shown before a game unit starts. It fills in the chapter and unit titles,
 * optional translated titles, a paged tutorial and a next button whose label and icon depend on
 * whether the unit is played, continued or bought. OnCreate finds the views and calls _Refresh,
 * which builds a new GameIntroViewModel, hides the content, subscribes to its two load events and
 * calls Load. DisplayDataLoaded leads to SetLayoutContent, which fills and reveals the page, and
 * GameDataLoaded leads to EnableNavigationToGame, which wires the next, skip and back clicks. The
 * lifecycle overrides pause and resume the model and add or remove those listeners, while
 * _isActivityTouchable blocks a second navigation once one has started.
 */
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
using Google.Android.Material.BottomSheet;
using Plugin.StoreReview;
using DraneRex.Droid.Fragments;
using DraneRex.Droid.Helpers;
using DraneRex.Droid.SetupScripts;
using DraneRex.Droid.Views;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using System;
using System.Collections.Generic;

namespace DraneRex.Droid.Activities
{
    /// <summary>
    /// Because ScreenSize and Orientation are declared as handled configuration changes, Android
    /// does not recreate the activity for them, so the fields and the loaded model survive.
    /// </summary>
    [Activity(Label = "GameIntroActivity", Theme = "@style/AppTheme", MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class GameIntroActivity : AppCompatActivity
    {
        #region Fields

        private Button btnNext;
        private RelativeLayout pageTitleBar;
        private RelativeLayout gameIntroPageLayout;
        /// <summary>
        /// Title views start Invisible once text is set and are switched to Visible together in
        /// SetPageVisible; a title with no text is set Gone and stays hidden.
        /// </summary>
        private ClickableSelectableTextView txtUnitTitle, txtUnitTitleTrans, txtChapterTitleTrans;
        private ClickableSelectableTextView txtPageTitle;
        private DebugTextView debugText;
        private BannerAdViewContainer bannerAdView;
        private DismissibleTipView dismissibleTipTranslate, dismissibleTipSkip;
        /// <summary>
        /// btnSkipOptionalUnit only gets its click handler when it is Visible at the moment
        /// _EnableClickListenersToGame(true) runs.
        /// </summary>
        private FocusableImageViewButton btnNextTut, btnPrevTut, btnSkipOptionalUnit;
        private FocusableImageViewButton btnPageBack;
        private LinearLayout linearLayoutPageButtons;
        private LinearLayout tutScrollLinearLayout;
        private TextView textTutPageNumber;
        private ScrollView tutScrollView;
        /// <summary>
        /// Outside PNG export mode one TutorialView instance is created once and reused, being
        /// removed and re-added for each page; in export mode a new one is built for every page.
        /// </summary>
        private TutorialView tutorialView = null;

        private TutorialDataManager tutorialData;
        private GameIntroViewModel gameIntroModel;
        private DialogueWarningTTS warningTTS;

        /// <summary>
        /// Set true in EnableNavigationToGame; OnResume passes it to _EnableClickListenersToGame so
        /// game listeners come back after a pause only if game data has already loaded.
        /// </summary>
        private bool _gameDataLoaded = false;
        /// <summary>
        /// Captures the text-to-speech setting as it stood when the activity was created.
        /// </summary>
        private bool _intitialTtsPreferenceForSaving = false;
        /// <summary>
        /// Guards _EnableClickListenersToGame so enabling twice does not attach BtnNext_Click and
        /// BtnSkip_Click a second time.
        /// </summary>
        private bool _isClickListenersToGameEnabled = false;
        /// <summary>
        /// Cleared as soon as a navigation starts (next, skip, back) and set true again in
        /// _Refresh, OnResume or when the quit dialogue is cancelled.
        /// </summary>
        private bool _isActivityTouchable = true;

        /// <summary>
        /// One-based tutorial page index; totalPages of 0 means the unit has no tutorial.
        /// </summary>
        private int currentPage = 1;
        private int totalPages = 0;

        /// <summary>
        /// Remembers the label applied on the previous call, so SetNextButtonText can put the play
        /// icon back only when the label moves away from PURCHASE.
        /// </summary>
        private GameIntroViewModel.NextButtonText? lastButtonText;
        /// <summary>
        /// Becomes true once a page has been added in normal mode; a page button press clears it,
        /// so further presses are ignored until the next page has been built.
        /// </summary>
        private bool allowPageButtons = false;
        #endregion

        #region Lifecycle Methods
        /// <summary>
        /// When loading has not finished no layout is set and no view is looked up; OnResume then
        /// sends the user back to MainActivity.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (LoadingSetup.FinishedLoading)
            {
                SetContentView(Resource.Layout.content_gameintro);

                btnNext = FindViewById<Button>(Resource.Id.btnNext);
                btnSkipOptionalUnit = FindViewById<FocusableImageViewButton>(Resource.Id.btnSkipOptionalUnit);
                btnPageBack = FindViewById<FocusableImageViewButton>(Resource.Id.btnPageBack);
                txtPageTitle = FindViewById<ClickableSelectableTextView>(Resource.Id.popupBarTitle);
                txtUnitTitle = FindViewById<ClickableSelectableTextView>(Resource.Id.txtUnitTitle);
                txtChapterTitleTrans = FindViewById<ClickableSelectableTextView>(Resource.Id.popupBarTransChapter);
                txtUnitTitleTrans = FindViewById<ClickableSelectableTextView>(Resource.Id.txtUnitTitleTrans);
                dismissibleTipTranslate = FindViewById<DismissibleTipView>(Resource.Id.displayTranslateHint);
                dismissibleTipSkip = FindViewById<DismissibleTipView>(Resource.Id.displaySkipHint);
                pageTitleBar = FindViewById<RelativeLayout>(Resource.Id.rlPopupTitle);
                gameIntroPageLayout = FindViewById<RelativeLayout>(Resource.Id.content_gameIntro);
                bannerAdView = FindViewById<BannerAdViewContainer>(Resource.Id.content_intro_bannerAdView);
                btnNextTut = FindViewById<FocusableImageViewButton>(Resource.Id.btnNextPage);
                btnPrevTut = FindViewById<FocusableImageViewButton>(Resource.Id.btnPrevPage);
                textTutPageNumber = FindViewById<TextView>(Resource.Id.popupPageNumber);
                linearLayoutPageButtons = FindViewById<LinearLayout>(Resource.Id.popupPageButtonLayout);
                debugText = FindViewById<DebugTextView>(Resource.Id.debug_text);
                // The debug overlay is shown and started only when one of the debug config flags
                // is on; otherwise it stays as the layout defines it.
                if (MainConfig.Debug.IsDebugStatsShown || MainConfig.Debug.IsOnScreenDebugLoggerEnabled)
                {
                    debugText.Visibility = Android.Views.ViewStates.Visible;
                    debugText.Resume();
                }

                tutScrollView = FindViewById<ScrollView>(Resource.Id.content_intro_tutorialScrollView);
                tutScrollLinearLayout = FindViewById<LinearLayout>(Resource.Id.tut_linearInner);

                _intitialTtsPreferenceForSaving = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled);

                // Starts the first load; every later reload goes through the same method.
                _Refresh();
            }

        }

        /// <summary>
        /// Called from OnCreate, after a skip, and when the model reports RequiresRefresh; those
        /// later callers destroy the old model first, since a brand-new GameIntroViewModel replaces
        /// it here.
        /// </summary>
        private void _Refresh()
        {

            bannerAdView.RefreshAdView(AdMobConstants.AdUnitBannerGameIntro);

            gameIntroModel = new GameIntroViewModel();
            // Hides a TTS warning dialogue that may still be showing from the previous unit.
            warningTTS?.Hide();

            // Resets the counters so the new unit's tutorial starts at page 1 and SetUpTutorial
            // sees no stale page count.
            currentPage = 1;
            totalPages = 0;

            // With the flag cleared, EnableNavigationToGame can attach the game listeners again
            // for the new model.
            _isClickListenersToGameEnabled = false;
            _isActivityTouchable = true;
            _gameDataLoaded = false;

            // Tips are made Invisible rather than Visible so they appear together with the rest of
            // the page in SetPageVisible; Gone keeps a tip out of that reveal.
            if (gameIntroModel.IsTranslateHintShown)
            {
                dismissibleTipTranslate.Visibility = Android.Views.ViewStates.Invisible;
                dismissibleTipTranslate.SetMessage(AppOptionEnum.IsShowTipHighlightToTranslate);
            }
            else
            {
                dismissibleTipTranslate.Visibility = Android.Views.ViewStates.Gone;
            }

            if (gameIntroModel.IsSkipHintShown)
            {
                dismissibleTipSkip.Visibility = Android.Views.ViewStates.Invisible;
                dismissibleTipSkip.SetMessage(AppOptionEnum.IsShowTipSkipLevel);
            }
            else
            {
                dismissibleTipSkip.Visibility = Android.Views.ViewStates.Gone;
            }

            //These are hidden at the start, will be shown after data has loaded
            pageTitleBar.Visibility = Android.Views.ViewStates.Invisible;
            tutScrollView.Visibility = Android.Views.ViewStates.Invisible;
            btnNext.Visibility = Android.Views.ViewStates.Invisible;
            linearLayoutPageButtons.Visibility = Android.Views.ViewStates.Gone;

            // Handlers are attached before Load so events raised during loading are not missed;
            // each handler unsubscribes itself after it first runs.
            gameIntroModel.DisplayDataLoaded += SetLayoutContent;
            gameIntroModel.GameDataLoaded += EnableNavigationToGame;
            gameIntroModel.Load();
        }

        /// <summary>
        /// The load event can arrive off the UI thread, so all view changes are posted with
        /// RunOnUiThread.
        /// </summary>
        private void SetLayoutContent(object sender, EventArgs e)
        {

            RunOnUiThread(() =>
            {

                //Clearing speak queue in case the TTS was never stopped by an external class when the last unit session ended
                DraneRex.Shared.TextToSpeech.TextToSpeechPlayer.Speak(" ", false);

                // Unsubscribing makes the layout fill run once per model.
                gameIntroModel.DisplayDataLoaded -= SetLayoutContent;

                // The warning dialogue is created up front only when the model asks for it at
                // start; otherwise it can still appear later through BtnNext_Click.
                if (gameIntroModel.IsShowTTsWarningPanelOnActivityStart == true)
                {
                    CreateWarningTTS();
                }

                txtPageTitle.Text = gameIntroModel.ChapterTitle;

                if (gameIntroModel.UnitTitle != null)
                {
                    txtUnitTitle.Text = gameIntroModel.UnitTitle;
                    txtUnitTitle.Visibility = Android.Views.ViewStates.Invisible;
                }
                else
                {
                    txtUnitTitle.Visibility = Android.Views.ViewStates.Gone;
                }

                if (gameIntroModel.ChapterTitleTrans != null)
                {
                    // Translated titles hold pseudo-HTML and are turned into a spannable with a
                    // flag, spaced by the flag_span_gap dimension.
                    txtChapterTitleTrans.SetText(PseudoHtmlToSpanConverter.StringToSpanWithFlag(gameIntroModel.ChapterTitleTrans, Resource.Dimension.flag_span_gap), TextView.BufferType.Spannable);
                    txtChapterTitleTrans.Visibility = Android.Views.ViewStates.Invisible;
                }
                else
                {
                    txtChapterTitleTrans.Visibility = Android.Views.ViewStates.Gone;
                }

                if (gameIntroModel.UnitTitleTrans != null)
                {
                    txtUnitTitleTrans.SetText(PseudoHtmlToSpanConverter.StringToSpanWithFlag(gameIntroModel.UnitTitleTrans, Resource.Dimension.flag_span_gap), TextView.BufferType.Spannable);
                    txtUnitTitleTrans.Visibility = Android.Views.ViewStates.Invisible;
                }
                else
                {
                    // With no unit translation the unit title becomes the last line of the title
                    // block, so it takes over the translation's bottom margin to keep the same gap
                    // below.
                    txtUnitTitleTrans.Visibility = Android.Views.ViewStates.Gone;

                    // The margin copy only happens when both views sit in a LinearLayout and carry
                    // LinearLayout.LayoutParams.
                    if (txtUnitTitleTrans.LayoutParameters is LinearLayout.LayoutParams tmpTitleTransLayout && txtUnitTitle.LayoutParameters is LinearLayout.LayoutParams tmpTitleLayout)
                    {
                        var tmpBottomMargin = tmpTitleTransLayout.BottomMargin;
                        tmpTitleLayout.BottomMargin = tmpBottomMargin;
                        // Assigning LayoutParameters again makes the view apply the changed
                        // margin.
                        txtUnitTitle.LayoutParameters = tmpTitleLayout;
                    }
                }

                // SetUpTutorial must run before SetPageVisible because it decides whether
                // linearLayoutPageButtons is Visible or Gone.
                SetUpTutorial();
                SetNextButtonText();
                // Gone here means SetPageVisible will never reveal the next button for this model.
                btnNext.Visibility = gameIntroModel.IsNavigationToNextScreenAllowed ? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;

                if (gameIntroModel.IsSkipButtonShown)
                {
                    btnSkipOptionalUnit.Visibility = Android.Views.ViewStates.Invisible;
                }
                else
                {
                    btnSkipOptionalUnit.Visibility = Android.Views.ViewStates.Gone;
                }

                // Reveals every prepared view in one step, after text, tutorial and button state
                // are in place.
                SetPageVisible();
            });
        }

        /// <summary>
        /// Also called from OnResume, so the label catches up after returning from another screen,
        /// for example after a purchase.
        /// </summary>
        private void SetNextButtonText()
        {
            switch (gameIntroModel.NextButtonTextLabel)
            {
                case GameIntroViewModel.NextButtonText.PLAY:
                    btnNext.Text = ResourceHelper.GetString(Resource.String.BTN_Start);
                    break;
                case GameIntroViewModel.NextButtonText.CONTINUE:
                    btnNext.Text = ResourceHelper.GetString(Resource.String.BTN_Finish);
                    break;
                case GameIntroViewModel.NextButtonText.PURCHASE:
                    btnNext.Text = ResourceHelper.GetString(Resource.String.label_BTN_Buy_Block);
                    break;
            }

            // The lock icon is shown for PURCHASE. The play icon is set only when the previous
            // label was PURCHASE, and in every other case the layout's drawable is left alone. For
            // example PURCHASE then CONTINUE swaps the lock for play, while PLAY on the first call
            // changes nothing.
            if (gameIntroModel.NextButtonTextLabel == GameIntroViewModel.NextButtonText.PURCHASE)
            {
                Android.Graphics.Drawables.Drawable leftDrawable = ResourceHelper.GetDrawable(Resource.Drawable.ic_lock_primary_20);
                btnNext.SetCompoundDrawablesWithIntrinsicBounds(leftDrawable, null, null, null);
            }
            else if (lastButtonText.HasValue && lastButtonText == GameIntroViewModel.NextButtonText.PURCHASE)
            {
                Android.Graphics.Drawables.Drawable leftDrawable = ResourceHelper.GetDrawable(Resource.Drawable.ic_play_pure_small);
                btnNext.SetCompoundDrawablesWithIntrinsicBounds(leftDrawable, null, null, null);
            }

            lastButtonText = gameIntroModel.NextButtonTextLabel;
        }

        /// <summary>
        /// Switches the listed views to Visible in one pass, leaving hidden any view already set to
        /// Gone.
        /// </summary>
        private void SetPageVisible()
        {
            var tmpPageViews = new List<View>
            {
                pageTitleBar,
                tutScrollView,
                dismissibleTipTranslate,
                dismissibleTipSkip,
                txtPageTitle,
                txtUnitTitle,
                txtUnitTitleTrans,
                txtChapterTitleTrans,
                linearLayoutPageButtons,
                btnNext,
                btnSkipOptionalUnit
            };

            foreach (View tmpView in tmpPageViews)
            {
                //If the view's visibility is already set to Gone then don't bother setting it to Visible, these
                //are views that potentially shouldn't be shown on a certain page and shouldn't have been loaded
                if (tmpView.Visibility != Android.Views.ViewStates.Gone)
                {
                    tmpView.Visibility = Android.Views.ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Runs once per model; the back arrow is wired here, so it only responds after game data
        /// has loaded.
        /// </summary>
        private void EnableNavigationToGame(object sender, EventArgs e)
        {
            RunOnUiThread(() =>
            {
                gameIntroModel.GameDataLoaded -= EnableNavigationToGame;
                _gameDataLoaded = true;

                btnPageBack.Click += BtnIntroBack_Click;
                _EnableClickListenersToGame(true);
            });
        }

        //tutorial
        private void SetUpTutorial()
        {
            tutorialData = gameIntroModel.TutorialData;

            if (tutorialData != null)
            {
                totalPages = tutorialData.PageCount;
            }

            if (totalPages > 0)
            {
                SetTutorialPageContent(currentPage);

            }
            else if (tutorialView != null)
            {
                // With no pages, a tutorial view left from an earlier unit is taken off the
                // screen.
                tutScrollLinearLayout.RemoveView(tutorialView);
            }

            // Handlers are removed before being added so repeated refreshes do not stack
            // page-button handlers.
            btnPrevTut.Click -= BtnPrevPage_Click;
            btnNextTut.Click -= BtnNextPage_Click;

            // Page buttons and their handlers are used only when there is more than one page.
            if (totalPages > 1)
            {
                linearLayoutPageButtons.Visibility = Android.Views.ViewStates.Visible;
                btnPrevTut.Click += BtnPrevPage_Click;
                btnNextTut.Click += BtnNextPage_Click;
            }
            else
            {
                linearLayoutPageButtons.Visibility = Android.Views.ViewStates.Gone;
            }
        }
        /// <summary>
        /// page is one-based. With five pages and page 2 the counter reads "2/5"; a single page
        /// shows no counter.
        /// </summary>
        private void SetTutorialPageContent(int page)
        {
            if (totalPages > 1)
            {
                textTutPageNumber.Text = page.ToString() + "/" + totalPages.ToString();
            }

            List<TutorialDataItem> tmpTutorialContent = tutorialData.GetTutorialDataByPage(page);

            // An empty page changes nothing in normal mode; in export mode it just moves on to the
            // next page.
            if (tmpTutorialContent.Count > 0)
            {
                //reset scroll position to 0
                tutScrollView.FullScroll(FocusSearchDirection.Up);

                // In normal mode the existing view is detached here and then refilled and re-added
                // below.
                if (tutorialView != null && !MainConfig.Debug.ExportTutorialViewsAsPngs)
                {
                    tutScrollLinearLayout.RemoveView(tutorialView);
                    tutScrollLinearLayout.Invalidate();
                }
                else if (MainConfig.Debug.ExportTutorialViewsAsPngs)
                {
                    if (tutorialView != null)
                    {
                        tutScrollLinearLayout.RemoveView(tutorialView);
                    }
                    GC.Collect(2);
                    tutorialView = new TutorialView(this);

                }
                else
                {
                    tutorialView = new TutorialView(this);
                }

                int tmpHorizontalMargin = 0;
                int tmpBottomMargin = ResourceHelper.GetDimensionInPixels(Resource.Dimension.standard_size_spacing_m);
                tutorialView.SetPadding(tmpHorizontalMargin, 0, tmpHorizontalMargin, tmpBottomMargin);

                // Adding the view before filling it gives it a layout pass, so the LayoutChange
                // handler can export it and then build the next page. Repeated through that
                // handler or the direct call below, this walks every page until currentPage passes
                // totalPages.
                if (MainConfig.Debug.ExportTutorialViewsAsPngs)
                {
                    //Need this so we can work out new layout for the Tutorial
                    tutScrollLinearLayout.AddView(tutorialView);

                    tutorialView.AddContentToTutorialView(tmpTutorialContent, TutorialUse.TUTORIAL, true);

                    if (tutorialView.ViewList != null && tutorialView.ViewList.Count > 0)
                    {
                        tutScrollLinearLayout.LayoutChange -= TutorialView_LayoutChange;
                        tutScrollLinearLayout.LayoutChange += TutorialView_LayoutChange;

                        //Only fire off exports if there are actual views in the content
                        tutScrollLinearLayout.Invalidate();
                    }
                    else
                    {
                        // A page with no views has nothing to export, so it moves straight to the
                        // next page.
                        currentPage++;

                        if (currentPage <= totalPages)
                        {
                            SetTutorialPageContent(currentPage);
                        }
                    }
                }
                else
                {
                    // Normal mode fills the view before attaching it and then unblocks the page
                    // buttons.
                    tutorialView.AddContentToTutorialView(tmpTutorialContent, TutorialUse.TUTORIAL, true);
                    tutScrollLinearLayout.AddView(tutorialView);
                    allowPageButtons = true;
                }
            }
            else if (MainConfig.Debug.ExportTutorialViewsAsPngs)
            {
                //Omit the check above for views as this is just so that we have
                //have exported the required views to processed png's
                currentPage++;

                if (currentPage <= totalPages)
                {
                    SetTutorialPageContent(currentPage);
                }
            }
        }

        /// <summary>
        /// Exports the freshly laid-out page, then on the UI thread detaches itself and builds the
        /// next page, which triggers a new layout change and repeats until the last page.
        /// </summary>
        private void TutorialView_LayoutChange(object sender, View.LayoutChangeEventArgs e)
        {
            tutorialView?.ExportViewsAsPngs();

            RunOnUiThread(() =>
            {
                tutScrollLinearLayout.LayoutChange -= TutorialView_LayoutChange;

                currentPage++;

                if (currentPage <= totalPages)
                {
                    SetTutorialPageContent(currentPage);
                }
            });

        }

        /// <summary>
        /// The previous index comes from MathHelper.LoopIterator bounded by 1 and totalPages; the
        /// view scrolls to the top and the buttons are blocked until the page has been rebuilt.
        /// </summary>
        private void BtnPrevPage_Click(object sender, EventArgs e)
        {
            if (allowPageButtons == true)
            {
                currentPage = MathHelper.LoopIterator(currentPage - 1, 1, totalPages);
                tutScrollView.ScrollTo(0, 0);
                allowPageButtons = false;

                SetTutorialPageContent(currentPage);
            }
        }

        private void BtnNextPage_Click(object sender, EventArgs e)
        {
            //If navigation back then need to be able to access all the pages within the tutorial
            if (allowPageButtons == true)
            {
                // Same steps as the previous-page handler, moving forward by one within 1 to
                // totalPages.
                currentPage = MathHelper.LoopIterator(currentPage + 1, 1, totalPages);
                tutScrollView.ScrollTo(0, 0);
                allowPageButtons = false;

                SetTutorialPageContent(currentPage);
            }
        }

        /// <summary>
        /// The second argument is true only when the label is PLAY. The dialogue's skip and next
        /// events go to the same handlers as the on-screen buttons, so choosing in the dialogue
        /// follows the same path.
        /// </summary>
        private void CreateWarningTTS()
        {
            warningTTS = new DialogueWarningTTS(DialogueWarningTTS.CurrentActivity.GAME_INTRO, gameIntroModel.NextButtonTextLabel == GameIntroViewModel.NextButtonText.PLAY);
            FragmentTransaction tmpTransaction = SupportFragmentManager.BeginTransaction();
            warningTTS.Cancelable = true;
            warningTTS.Show(tmpTransaction, "TTS");
            warningTTS.SkipUnit += BtnSkip_Click;
            warningTTS.NextButton += BtnNext_Click;
            warningTTS.OnDialogueComplete += WarningTTS_OnDialogueComplete;
        }

        /// <summary>
        /// Detaching the handlers and dropping the reference lets a later CreateWarningTTS start
        /// with a clean instance.
        /// </summary>
        private void WarningTTS_OnDialogueComplete(object sender, OnDialogueAlertArgs e)
        {
            if (warningTTS != null)
            {
                warningTTS.SkipUnit -= BtnSkip_Click;
                warningTTS.NextButton -= BtnNext_Click;
                warningTTS.OnDialogueComplete -= WarningTTS_OnDialogueComplete;
                warningTTS = null;
            }
        }

        /// <summary>
        /// Acts only while the screen is touchable and the model allows moving on; the target comes
        /// from NextNavigation.
        /// </summary>
        private void BtnNext_Click(object sender, EventArgs e)
        {
            if (_isActivityTouchable && gameIntroModel.IsNavigationToNextScreenAllowed)
            {
                switch (gameIntroModel.NextNavigation)
                {
                    // GameActivity is started without finishing this one, so leaving the game
                    // returns here, where OnRestart may reload.
                    case NavigationFlag.NEW_GAME_SCREEN:
                        warningTTS?.Hide();
                        _isActivityTouchable = false;
                        gameIntroModel.OnNextClick();
                        GoToNewScene(typeof(GameActivity), false);
                        break;
                    // Only shows the warning dialogue; touch stays enabled so the user can still
                    // choose.
                    case NavigationFlag.NEW_TTS_WARNING_FRAGMENT:
                        CreateWarningTTS();
                        break;
                    // Opens the purchase screen, tagging it with GAME_INTRO as its source; touch
                    // is re-enabled in OnResume when the user comes back.
                    case NavigationFlag.NEW_PURCHASE_SCREEN:
                        _isActivityTouchable = false;
                        gameIntroModel.OnIABClick();
                        Intent tmpIntent = new Intent(this, typeof(BillingOfferActivity));
                        tmpIntent.PutExtra(PutExtraKey.IAB_VIA.ToString(), BillingViewModel.IABPurchasedVia.GAME_INTRO.ToString());
                        StartActivity(tmpIntent);
                        break;
                }
            }
        }

        /// <summary>
        /// The same activity instance is reused for the next unit. The model is told about the skip
        /// and destroyed, the listeners are removed, and _Refresh loads a new model, which also
        /// makes the screen touchable again.
        /// </summary>
        private void BtnSkip_Click(object sender, EventArgs e)
        {
            if (_isActivityTouchable)
            {
                //set to be able to set click listeners again later, as the current instance of this activity isn't destroyed
                warningTTS?.Hide();
                _isActivityTouchable = false;
                gameIntroModel.OnSkipUnit();
                gameIntroModel.Destroy();

                _EnableClickListenersToGame(false);
                _Refresh();
            }
        }

        /// <summary>
        /// Starts the target activity and finishes this one only when popCurrentActivity is true.
        /// </summary>
        private void GoToNewScene(System.Type type, bool popCurrentActivity)
        {
            Intent tmpIntent = new Intent(this, type);
            StartActivity(tmpIntent);

            if (popCurrentActivity)
            {
                Finish();
            }
        }

        /// <summary>
        /// The model is paused first. A quit confirmation is shown only when there is game progress
        /// with a score above 0; otherwise the screen closes at once. Leaving touch disabled blocks
        /// a second back press while the dialogue is open.
        /// </summary>
        public override void OnBackPressed()
        {
            if (_isActivityTouchable)
            {
                _isActivityTouchable = false;
                gameIntroModel?.OnPause();

                if (gameIntroModel != null && gameIntroModel.HasGameProgress && gameIntroModel.CurrentGameScore > 0)
                {
                    string tmpPageTitle = ResourceHelper.GetString(Resource.String.page_title_quit_unit);
                    DialogueConfirm tmpDialogue = new DialogueConfirm(tmpPageTitle, gameIntroModel.CurrentGameScore);

                    FragmentTransaction tmpTransaction = SupportFragmentManager.BeginTransaction();

                    tmpDialogue.Cancelable = true;
                    tmpDialogue.Show(tmpTransaction, tmpPageTitle);
                    tmpDialogue.OnDialogueComplete += HideExitDialogue;
                }
                else
                {
                    gameIntroModel?.OnBackNavigation();
                    Finish();
                }
            }
        }

        private void BtnIntroBack_Click(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        /// <summary>
        /// A confirmed quit logs a level end with false and the total study time, then closes the
        /// screen; a cancel makes it touchable again and resumes the model.
        /// </summary>
        private void HideExitDialogue(object sender, OnDialogueConfirmArgs e)
        {
            if (sender is DialogueConfirm tmpDialogue) tmpDialogue.OnDialogueComplete -= HideExitDialogue;

            if (e.IsConfirmed)
            {
                string currentLevelCode = MenuManager.GetCurrentUnitCodeForAnalytics();
                ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogLevelEnd(currentLevelCode, false);
                ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogTotalStudyTime();

                gameIntroModel?.OnBackNavigation();
                Finish();
            }
            else
            {
                _isActivityTouchable = true;
                gameIntroModel?.OnResume();
            }
        }

        /// <summary>
        /// Runs when the user comes back after the activity was stopped, for example from
        /// GameActivity; it reloads only if the model says RequiresRefresh.
        /// </summary>
        protected override void OnRestart()
        {
            base.OnRestart();

            if (LoadingSetup.FinishedLoading)
            {
                if (gameIntroModel.RequiresRefresh)
                {
                    gameIntroModel.Destroy();
                    _Refresh();
                }
            }

        }

        /// <summary>
        /// Reloads only when the returned intent carries a true REFRESH extra and the model also
        /// requires a refresh.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (LoadingSetup.FinishedLoading && data != null && data.GetBooleanExtra(PutExtraKey.REFRESH.ToString(), false) && gameIntroModel.RequiresRefresh)
            {
                gameIntroModel.Destroy();
                RunOnUiThread(() =>
                {
                    _Refresh();
                });
            }
        }

        /// <summary>
        /// Game listeners return only if game data has already loaded; otherwise
        /// EnableNavigationToGame attaches them once loading ends.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            if (LoadingSetup.FinishedLoading)
            {
                gameIntroModel.OnResume();
                _EnableClickListenersToGame(_gameDataLoaded);
                _isActivityTouchable = true;

                if (gameIntroModel.IsTranslateHintShown)
                {
                    dismissibleTipTranslate.Visibility = dismissibleTipTranslate.Visibility;
                    dismissibleTipTranslate.CheckedChange += DismissibleTipTranslate_CheckedChange;
                }
                else
                {
                    dismissibleTipTranslate.Visibility = Android.Views.ViewStates.Gone;
                }

                if (gameIntroModel.IsSkipHintShown)
                {
                    dismissibleTipSkip.Visibility = dismissibleTipSkip.Visibility;
                    dismissibleTipSkip.CheckedChange -= DismissibleTipSkip_CheckedChange;
                    dismissibleTipSkip.CheckedChange += DismissibleTipSkip_CheckedChange;
                }
                else
                {
                    dismissibleTipSkip.Visibility = Android.Views.ViewStates.Gone;
                }

                SetNextButtonText();

                // Tracking
                string currentUnitCode = MenuManager.GetCurrentUnitCodeForAnalytics();
                // Logs the intro for the current unit and records a screen view named "z_intro_"
                // plus the unit code.
                ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogFirstGameIntro(currentUnitCode);
                ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogScreenView("z_intro_" + currentUnitCode);

                bannerAdView?.Resume();
                debugText.Resume();

                // An interstitial ad request is made on every resume that reaches this branch.
                AdManager.ShowInterstitialAd(this, ApplicationContext);
            }
            else
            {
                // If app loading has not finished, the user is sent to MainActivity; ClearTop
                // removes activities above it in the back stack, and this one finishes.
                Intent tmpIntent = new Intent(this, typeof(MainActivity));
                tmpIntent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(tmpIntent);
                Finish();
            }
        }

        /// <summary>
        /// A checked box means the tip should not come back, so the stored "show tip" setting is
        /// the inverse of IsChecked.
        /// </summary>
        private void DismissibleTipSkip_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipSkipLevel, !e.IsChecked);
        }

        private void DismissibleTipTranslate_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipHighlightToTranslate, !e.IsChecked);
        }

        /// <summary>
        /// Mirrors OnResume: pauses the model, removes game and tip listeners, and pauses the ad
        /// and debug views.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            if (LoadingSetup.FinishedLoading)
            {
                gameIntroModel.OnPause();
                _EnableClickListenersToGame(false);
                dismissibleTipTranslate.CheckedChange -= DismissibleTipTranslate_CheckedChange;
                dismissibleTipSkip.CheckedChange -= DismissibleTipSkip_CheckedChange;

                bannerAdView?.Pause();
                debugText.Pause();
            }

        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        /// <summary>
        /// Enabling is skipped if listeners are already on, so handlers are never doubled; an
        /// optional full collection runs first. The skip listener is added or removed only while
        /// the skip button is Visible, and disabling runs whatever the flag says.
        /// </summary>
        private void _EnableClickListenersToGame(bool enable)
        {
            if (enable == true && _isClickListenersToGameEnabled == false)
            {
                if (!MainConfig.Debug.IsDisabledOpportuneGC)
                {
                    GC.Collect(2);
                }
                btnNext.Click += BtnNext_Click;
                if (btnSkipOptionalUnit.Visibility == Android.Views.ViewStates.Visible)
                {
                    btnSkipOptionalUnit.Click += BtnSkip_Click;
                }
                _isClickListenersToGameEnabled = true;
            }
            else if (enable == false)
            {
                btnNext.Click -= BtnNext_Click;
                _isClickListenersToGameEnabled = false;
                if (btnSkipOptionalUnit != null && btnSkipOptionalUnit.Visibility == Android.Views.ViewStates.Visible)
                {
                    btnSkipOptionalUnit.Click -= BtnSkip_Click;
                }
            }
        }

        /// <summary>
        /// A null btnNext means the layout was never set because loading had not finished, so there
        /// is nothing to clean up.
        /// </summary>
        protected override void OnDestroy()
        {

            if (LoadingSetup.FinishedLoading && btnNext != null)
            {

                gameIntroModel?.Destroy();
                if (gameIntroPageLayout != null)
                {
                    gameIntroPageLayout.LayoutChange -= SetLayoutContent;
                }

                if (warningTTS != null)
                {
                    warningTTS.SkipUnit -= BtnSkip_Click;
                    warningTTS.NextButton -= BtnNext_Click;
                    warningTTS.OnDialogueComplete -= WarningTTS_OnDialogueComplete;
                    warningTTS = null;
                }

                _EnableClickListenersToGame(false);

                bannerAdView?.Destroy();
            }
            base.OnDestroy();
        }

        #endregion
    }
}
