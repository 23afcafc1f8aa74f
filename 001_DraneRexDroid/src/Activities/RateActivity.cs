/*
 * Shows a rate-the-app prompt with Yes and No buttons. Yes opens the rating link through
 * LinkHelper and then closes; No, the back image and the back key just close. Every close returns
 * Result.Ok with a "refresh" extra. The prompt panel is sized to the screen in OnCreate. The Yes
 * handler is attached in OnResume and removed in OnPause, while No and back are attached once in
 * OnCreate. If shared loading hasn't finished, OnResume redirects to MainActivity.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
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
using DraneRex.Shared.TextToSpeech;
using DraneRex.Shared.ViewModels;
using System;

namespace DraneRex.Droid.Activities
{
    [Activity(Label = "RateActivity", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class RateActivity : Activity
    {
        private Button btnYes;
        private Button btnNo;

        private FocusableImageViewButton imgPageBack;

        private TextView txtPageTitle;

        private RelativeLayout panel;

        private BannerAdViewContainer bannerAdView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Views are built only after setup completes; otherwise OnResume redirects and these
            // fields stay null.
            if (LoadingSetup.FinishedLoading)
            {
                SetContentView(Resource.Layout.rateactivity);

                txtPageTitle = (TextView)FindViewById(Resource.Id.txtPageTitle);
                txtPageTitle.Text = "Rate App";

                btnYes = (Button)FindViewById(Resource.Id.btnYes);

                btnNo = (Button)FindViewById(Resource.Id.btnNo);
                btnNo.Click += BtnNo_Click;

                bannerAdView = (BannerAdViewContainer)FindViewById(Resource.Id.bannerAdView);
                bannerAdView.RefreshAdView(AdMobConstants.AdUnitBannerRate);

                imgPageBack = (FocusableImageViewButton)FindViewById(Resource.Id.imgPageBack);
                imgPageBack.Click += ImgPageBack_Click;

                panel = FindViewById<RelativeLayout>(Resource.Id.layNotRate);
                ViewGroup.LayoutParams params0 = panel.LayoutParameters;

                if (params0 != null)
                {
                    // Wide screens get the fixed dp540 width. Narrower ones fill the screen minus
                    // an sdp10 margin on each side: e.g. 1080px wide with sdp10 at 30px gives 1080
                    // - 60 = 1020px.
                    if (ThisDevice.Screen.WidthDp > MainConfig.TabletWidthDpThreshold)
                    {
                        params0.Width = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.dp540);
                    }
                    else
                    {
                        params0.Width = (int)ThisDevice.Screen.WidthPx - (2 * ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.sdp10));
                    }

                    // Reassigning LayoutParameters makes the view re-layout with the changed
                    // width.
                    panel.LayoutParameters = params0;
                }
            }
        }

        private void BtnNo_Click(object sender, EventArgs e)
        {
            BackButtonPressed();
        }
        private void BtnYes_Click(object sender, EventArgs e)
        {
            // The rating link is opened first, then the screen closes with the same result as the
            // other exits.
            LinkHelper.RateApp(this);
            BackButtonPressed();
        }

        private void ImgPageBack_Click(object sender, EventArgs e)
        {
            BackButtonPressed();
        }

        public override void OnBackPressed()
        {
            BackButtonPressed();
        }

        private void BackButtonPressed()
        {
            var activityResult = new Intent();
            activityResult.PutExtra("refresh", true);
            SetResult(Result.Ok, activityResult);

            Finish();
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (LoadingSetup.FinishedLoading)
            {
                if (bannerAdView != null) { bannerAdView.Resume(); }

                // Only Yes is tied to resume/pause, so it can't fire while paused; No and the back
                // image stay subscribed from OnCreate.
                btnYes.Click += BtnYes_Click;
            }
            else
            {
                // ClearTop returns to an existing MainActivity, clearing activities above it, and
                // this screen finishes.
                var intent = new Intent(this, typeof(MainActivity))
                    .AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);

                Finish();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (LoadingSetup.FinishedLoading)
            {
                if (bannerAdView != null) { bannerAdView.Pause(); }

                // Undoes the OnResume subscription so repeated resumes don't stack Yes handlers.
                btnYes.Click -= BtnYes_Click;
            }
        }

        protected override void OnDestroy()
        {
            if (LoadingSetup.FinishedLoading)
            {
                // The ad exists only when loading had finished, and it is released before the base
                // teardown.
                if (bannerAdView != null) { bannerAdView.Destroy(); }
            }
            base.OnDestroy();
        }
    }
}
