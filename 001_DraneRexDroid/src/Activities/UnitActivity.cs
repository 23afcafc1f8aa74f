/*
 * Shows the units of the current chapter in a list and starts a game for the tapped unit. Setup
 * happens only when LoadingSetup.FinishedLoading is set; if it is not set, OnResume sends the user
 * to MainActivity and closes this screen. The unit list, title and purchase state all come from
 * MenuManager, and the chosen unit is stored there before GameIntroActivity starts. The
 * canStartAction flag blocks a second launch until OnResume or the TTS warning dialog resets it.
 * Whenever any child activity returns, the screen reloads its data, and leaving hands the chapter
 * id back to the caller.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using DraneRex.Droid.Adapters;
using DraneRex.Droid.Fragments;
using DraneRex.Droid.Helpers;
using DraneRex.Droid.SetupScripts;
using DraneRex.Droid.Views;
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.TextToSpeech;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Droid.Activities
{
    [Activity(Label = "@string/app_name"
        , Theme = "@style/AppTheme"
        , MainLauncher = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize
        , ScreenOrientation = ScreenOrientation.Portrait)]
    public class UnitActivity : AppCompatActivity
    {
        /// <summary>
        /// Guards against double taps: it is cleared when a purchase or game launch begins, and set
        /// again in OnResume and when the TTS warning dialog completes.
        /// </summary>
        private bool canStartAction = true;

        /// <summary>
        /// Public static, so it can be read without an instance; it is set in OnCreate once loading
        /// is done and cleared in OnDestroy.
        /// </summary>
        public static bool IsInActivitysStack;

        /// <summary>
        /// Chapter id taken from the launching intent; it is sent back unchanged in the result when
        /// the user leaves.
        /// </summary>
        private string _selectedChapterId;

        TextView chapterHeaderTitle;

        FocusableImageViewButton imgBackFromUnit;

        RecyclerView unitRecyclerView;
        UnitAdapter unitAdapter;

        /// <summary>
        /// Kept so that adapter positions map to units in StartGameActivity; it is replaced
        /// whenever the list is reloaded.
        /// </summary>
        List<Unit> unitList;

        Button purchaseButton;

        BannerAdViewContainer bannerAdView;
        DebugTextView debugText;

        private DialogueWarningTTS warningTTS;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // When loading is not finished, no views are looked up and every field stays null; the
            // other lifecycle methods check the same flag so they never touch those fields.
            if (LoadingSetup.FinishedLoading)
            {
                _selectedChapterId = Intent.GetStringExtra(PutExtraKey.CHAPTER_ID.ToString());
                IsInActivitysStack = true;
                SetContentView(Resource.Layout.activity_unit);

                purchaseButton = FindViewById<Button>(Resource.Id.purchase_button);

                chapterHeaderTitle = FindViewById<TextView>(Resource.Id.chapter_header_title);

                imgBackFromUnit = FindViewById<FocusableImageViewButton>(Resource.Id.img_back_from_unit);

                bannerAdView = FindViewById<BannerAdViewContainer>(Resource.Id.bannerAdView);
                bannerAdView.RefreshAdView(AdMobConstants.AdUnitBannerUnit);

                SetChapterTitle();
                SetupUnitRecyclerView();

                ShowPurchaseButton();

                //Debug
                debugText = FindViewById<DebugTextView>(Resource.Id.debugTextView);
                // The debug view is made visible only if either debug flag is on, but Pause and
                // Resume are still called on it in the lifecycle methods.
                if (MainConfig.Debug.IsDebugStatsShown || MainConfig.Debug.IsOnScreenDebugLoggerEnabled)
                {
                    debugText.Visibility = Android.Views.ViewStates.Visible;
                    debugText.Resume();
                }
            }
        }

        private void SetChapterTitle()
        {
            // Combines the title text from MenuManager with the chapter's order number, coloured
            // with colorPrimary; the trailing 2 is passed straight to the converter.
            chapterHeaderTitle.SetText(PseudoHtmlToSpanConverter.StringToSpanWithPrecedingColoredNumber(MenuManager.GetTitle(MenuManager.TitleType.CurrentChapterTitle), Resource.Color.colorPrimary, MenuManager.GetChapter().ChapterOrder, 2), TextView.BufferType.Spannable);
        }

        private void SetupUnitRecyclerView()
        {
            //Recycler
            unitRecyclerView = FindViewById<RecyclerView>(Resource.Id.unit_list_recycler_view);

            unitList = MenuManager.GetUnitListForChapter();
            unitRecyclerView.SetLayoutManager(new LinearLayoutManager(unitRecyclerView.Context));

            unitAdapter = new UnitAdapter(unitList);

            unitAdapter.ItemClick += UnitAdapter_ItemClick;
            unitAdapter.GuideClick += UnitAdapter_GuideClick;

            unitRecyclerView.SetAdapter(unitAdapter);

            // A saved scroll position greater than zero is applied once, then reset to 0 so later
            // loads start at the top.
            if (MenuManager.ScrollPosition > 0)
            {
                unitRecyclerView.ScrollToPosition(MenuManager.ScrollPosition);
                MenuManager.ScrollPosition = 0;
            }
        }

        private void ShowPurchaseButton()
        {
            // For a course that is neither purchased nor free, the button stays visible and gets
            // the click handler; otherwise the button is hidden and the banner is loaded again.
            if (!MenuManager.IsCurrentCoursePurchasedOrFree)
            {
                purchaseButton.Click += PurchaseButton_Click;
            }
            else
            {
                purchaseButton.Visibility = Android.Views.ViewStates.Gone;
                bannerAdView.RefreshAdView(AdMobConstants.AdUnitBannerUnit);
            }
        }

        private void ImgBackFromUnit_Click(object sender, EventArgs e)
        {
            BackButtonPressed();
        }

        public override void OnBackPressed()
        {
            BackButtonPressed();
        }

        /// <summary>
        /// Both the back arrow and the system back button end here; the caller receives Result.Ok
        /// with REFRESH set to true and the chapter id.
        /// </summary>
        private void BackButtonPressed()
        {
            Intent returnIntent = new Intent();
            returnIntent.PutExtra(PutExtraKey.REFRESH.ToString(), true);
            returnIntent.PutExtra(PutExtraKey.CHAPTER_ID.ToString(), _selectedChapterId);
            SetResult(Result.Ok, returnIntent);
            Finish();
        }

        private void PurchaseButton_Click(object sender, EventArgs e)
        {
            if (canStartAction)
            {
                canStartAction = false;
                Intent intent = new Intent(this, typeof(BillingOfferActivity));
                // Tells the billing screen that the purchase was started from the unit list;
                // request code 1 is used for every child activity started here.
                intent.PutExtra(PutExtraKey.IAB_VIA.ToString(), BillingViewModel.IABPurchasedVia.UNIT.ToString());
                StartActivityForResult(intent, 1);
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // The request code and result are not checked: after any child returns, the title,
            // unit list and purchase button are rebuilt from MenuManager so the screen matches its
            // current state.
            if (LoadingSetup.FinishedLoading)
            {
                RunOnUiThread(() => 
                {
                    SetChapterTitle();
                    unitList = MenuManager.GetUnitListForChapter();
                    unitAdapter.UpdateDataSource(unitList);
                    unitAdapter.NotifyDataSetChanged();
                    ShowPurchaseButton();
                });
            }
        }

        /// <summary>
        /// Guide taps and item taps both start the same unit.
        /// </summary>
        private void UnitAdapter_GuideClick(object sender, UnitAdapterClickEventArgs e)
        {
            StartGameActivity(e.Position);
        }

        private void UnitAdapter_ItemClick(object sender, UnitAdapterClickEventArgs e)
        {
            StartGameActivity(e.Position);
        }

        private void StartGameActivity(int position)
        {
            if (canStartAction)
            {
                canStartAction = false;
                // The position indexes unitList, which is the same list the adapter was given.
                Unit selectedUnit = unitList[position];
                // The chosen unit is kept in MenuManager, and GameIntroActivity is started without
                // extras.
                MenuManager.SetCurrentUnit(selectedUnit);

                // Listening units need text-to-speech. If it is not installed, or the debug mock
                // says it is not, a warning dialog is shown instead. Example: IsListening true and
                // IsInstalled false leads to the dialog; IsListening false always goes straight to
                // the intro.
                if (selectedUnit.IsListening && (!TextToSpeechPlayer.IsInstalled || MainConfig.Debug.MockTtsNotInstalled))
                {
                    CreateWarningTTS();
                }
                else
                {
                    StartActivityForResult(new Intent(Application.Context, typeof(GameIntroActivity)), 1);
                }
            }
        }

        private void CreateWarningTTS()
        {
            warningTTS = new DialogueWarningTTS(DialogueWarningTTS.CurrentActivity.UNIT_SELECT, false);
            AndroidX.Fragment.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
            warningTTS.Cancelable = true;
            warningTTS.Show(ft, "TTS");
            // Handlers are attached after Show and removed either when the dialog completes or in
            // OnDestroy.
            warningTTS.SkipUnit += WarningTTS_SkipUnit;
            warningTTS.NextButton += WarningTTS_NextButton;
            warningTTS.OnDialogueComplete += WarningTTS_OnDialogueComplete;
        }

        private void WarningTTS_NextButton(object sender, EventArgs e)
        {
            StartActivityForResult(new Intent(Application.Context, typeof(GameIntroActivity)), 1);
        }

        private void WarningTTS_SkipUnit(object sender, EventArgs e)
        {
            // Moves MenuManager on to the next unit, then starts the intro for that unit.
            MenuManager.SetNextUnit(false);
            StartActivityForResult(new Intent(Application.Context, typeof(GameIntroActivity)), 1);
        }

        private void WarningTTS_OnDialogueComplete(object sender, OnDialogueAlertArgs e)
        {
            if (warningTTS != null)
            {
                warningTTS.SkipUnit -= WarningTTS_SkipUnit;
                warningTTS.NextButton -= WarningTTS_NextButton;
                warningTTS.OnDialogueComplete -= WarningTTS_OnDialogueComplete;
                warningTTS = null;
            }
            // Completing the dialog is what re-enables taps here; the Next and Skip handlers leave
            // the flag false until OnResume runs after the child activity.
            canStartAction = true;
        }

        private void OnDialogueComplete(object sender, OnDialogueAlertArgs e)
        {
            canStartAction = true;
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (LoadingSetup.FinishedLoading)
            {
                bannerAdView?.Pause();

                debugText.Pause();

                // The back-arrow handler is removed on pause and added on resume, so it is
                // subscribed once while the activity is in the foreground.
                imgBackFromUnit.Click -= ImgBackFromUnit_Click;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (LoadingSetup.FinishedLoading)
            {
                // Re-enables taps after returning from any child activity or dialog flow.
                canStartAction = true;

                imgBackFromUnit.Click += ImgBackFromUnit_Click;

                bannerAdView?.Resume();

                debugText.Resume();

                //LogAnalytics
                ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogScreenView("unit_select");
            }
            else
            {
                // ClearTop returns to an existing MainActivity, removing the activities above it;
                // this activity then finishes itself.
                Intent intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                Finish();
            }
        }

        protected override void OnDestroy()
        {
            if (LoadingSetup.FinishedLoading)
            {
                if (warningTTS != null)
                {
                    warningTTS.SkipUnit -= WarningTTS_SkipUnit;
                    warningTTS.NextButton -= WarningTTS_NextButton;
                    warningTTS.OnDialogueComplete -= WarningTTS_OnDialogueComplete;
                    warningTTS = null;
                }
                // Cleared only when loading was done, matching the condition under which OnCreate
                // set it.
                IsInActivitysStack = false;
                bannerAdView?.Destroy();
            }
            base.OnDestroy();
        }
    }
}
