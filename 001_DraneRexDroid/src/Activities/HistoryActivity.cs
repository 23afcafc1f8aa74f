/*
 * Shows the saved sentence history as a scrolling list and speaks an entry aloud when it is
 * tapped. OnCreate builds the views, the banner ad and the list adapter, but only once shared
 * loading has finished; otherwise OnResume sends the user to MainActivity and closes this screen.
 * Click and tip handlers are attached in OnResume and removed in OnPause, so they are live only
 * while the screen is in the foreground. Both ways out, the back image and the back key, return
 * Result.Ok with a "refresh" extra to the caller.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using DraneRex.Droid.Adapters;
using DraneRex.Droid.Helpers;
using DraneRex.Droid.SetupScripts;
using DraneRex.Droid.Views;
using DraneRex.Shared;
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.TextToSpeech;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Droid.Activities
{
    [Activity(Label = "HistoryActivity", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class HistoryActivity : Activity
    {
        private Button btnSpeech;
        private FocusableImageViewButton imgBackFromHistory;

        private RecyclerView historyRecyclerView;
        private HistoryAdapter historyAdapter;
        private List<History> historyList;

        private BannerAdViewContainer bannerAdView;

        private TextView txtPageTitle;

        private DismissibleTipView dismissibleTip;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Views are only created when setup has completed; when it hasn't, the fields stay
            // null and OnResume redirects instead.
            if (LoadingSetup.FinishedLoading)
            {
                SetContentView(Resource.Layout.historyactivity);

                txtPageTitle = (TextView)FindViewById(Resource.Id.txtPageTitle);
                txtPageTitle.Text = "Sentence history";

                imgBackFromHistory = (FocusableImageViewButton)FindViewById(Resource.Id.imgPageBack);

                bannerAdView = (BannerAdViewContainer)FindViewById(Resource.Id.bannerAdView);
                // The ad is loaded once here; the lifecycle methods below only resume, pause and
                // destroy it.
                bannerAdView.RefreshAdView(AdMobConstants.AdUnitBannerHistory);

                dismissibleTip = FindViewById<DismissibleTipView>(Resource.Id.dismissibleTip);

                // Must run before OnResume, which subscribes to events on historyAdapter.
                SetupHistoryRecyclerView();
            }
        }

        private void ImgBackFromHistory_Click(object sender, EventArgs e)
        {
            BackButtonPressed();
        }

        public override void OnBackPressed()
        {
            BackButtonPressed();
        }

        /// <summary>
        /// Shared by the back image and the hardware back key, so every exit sets Result.Ok with
        /// "refresh" = true, which the calling activity can read in its result callback.
        /// </summary>
        private void BackButtonPressed()
        {
            var activityResult = new Intent();
            activityResult.PutExtra("refresh", true);
            SetResult(Result.Ok, activityResult);

            Finish();
        }


        private void SetupHistoryRecyclerView()
        {
            // Kept as a field because the click handler indexes into it by adapter position, and
            // the adapter is given this same list.
            historyList = HistoryViewModel.GetSentenceHistoryList();
            historyRecyclerView = (RecyclerView)FindViewById(Resource.Id.historyRecyclerView);

            var layoutManager = new LinearLayoutManager(historyRecyclerView.Context);
            historyRecyclerView.SetLayoutManager(layoutManager);

            historyAdapter = new HistoryAdapter(historyList);

            historyRecyclerView.SetAdapter(historyAdapter);
        }

        private void HistoryAdapter_SpeakClick(object sender, HistoryAdapterClickEventArgs e)
        {
            btnSpeech = e.SpeakButton;
            btnSpeech.Text = GetString(Resource.String.icon_voice_sound_on);
        }

        private void HistoryAdapter_Click(object sender, HistoryAdapterClickEventArgs e)
        {
            // e.Position is the tapped row's adapter position, used directly as the index into
            // historyList.
            var listItem = historyList[e.Position];

            // Stopping first means a new tap cuts off any sentence still being spoken before the
            // chosen one starts.
            TextToSpeechPlayer.Stop();
            TextToSpeechPlayer.Speak(listItem.SpokenText, e.Locale, false);
        }


        protected override void OnPause()
        {
            base.OnPause();
            // Same guard as OnCreate, because without finished loading the adapter and views were
            // never created.
            if (LoadingSetup.FinishedLoading)
            {
                if (bannerAdView != null) { bannerAdView.Pause(); }

                // Mirrors the subscriptions in OnResume; without removing them, each resume would
                // add another copy and one tap would trigger speech several times.
                historyAdapter.ListenClick -= HistoryAdapter_Click;
                historyAdapter.ItemClick -= HistoryAdapter_Click;

                // Removing a handler that was never attached, when the tip stayed hidden, is
                // harmless for C# events.
                dismissibleTip.CheckedChange -= DismissibleTip_CheckedChange;
                imgBackFromHistory.Click -= ImgBackFromHistory_Click;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (LoadingSetup.FinishedLoading)
            {
                if (bannerAdView != null) { bannerAdView.Resume(); }

                // The tip shows when the stored setting is on or a debug flag forces it, and its
                // checked-change handler is attached only in that case.
                if (AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsShowTipHighlightToTranslate) || MainConfig.Debug.ForceIsShowTipHighlightToTranslate)
                {
                    dismissibleTip.Visibility = ViewStates.Visible;
                    dismissibleTip.CheckedChange += DismissibleTip_CheckedChange;

                    dismissibleTip.SetMessage(AppOptionEnum.IsShowTipHighlightToTranslate);
                }
                else
                {
                    dismissibleTip.Visibility = ViewStates.Gone;
                }
                imgBackFromHistory.Click += ImgBackFromHistory_Click;

                historyAdapter.ListenClick += HistoryAdapter_Click;
                historyAdapter.ItemClick += HistoryAdapter_Click;

                //Firebase Analytics
                var firebaseAnalyticsService = ServiceContainer.Resolve<IFirebaseAnalyticsService>();
                firebaseAnalyticsService.LogScreenView("history");
            }
            else
            {
                // ClearTop brings an existing MainActivity to the front and clears activities
                // above it; this screen then finishes.
                var intent = new Intent(this, typeof(MainActivity))
                    .AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);

                Finish();
            }
        }

        private void DismissibleTip_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Inverted: ticking the box stores false, so the tip stays hidden on later resumes.
            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipHighlightToTranslate, !e.IsChecked);
        }

        protected override void OnDestroy()
        {
            if (LoadingSetup.FinishedLoading)
            {
                // The ad only exists when loading had finished, and it is released before the base
                // teardown.
                if (bannerAdView != null) { bannerAdView.Destroy(); }
            }
            base.OnDestroy();
        }
    }
}
