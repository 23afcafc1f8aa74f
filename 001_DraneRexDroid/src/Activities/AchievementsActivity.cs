/*
 * Shows the achievements list with a title, a back image and a banner ad, using the same loading
 * guard as the About screen. While LoadingSetup.FinishedLoading is false no layout is set, and
 * OnResume sends the user to MainActivity and finishes. The list is built once in OnCreate from
 * AchievementsViewModel's data and drawn by AchievementsAdapter in a vertical linear layout. The
 * back handler is attached in OnResume and removed in OnPause, and both back paths finish through
 * BackButtonPressed with an Ok result carrying REFRESH = true.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using DraneRex.Droid.Adapters;
using DraneRex.Droid.Views;
using DraneRex.Shared.Config;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Droid.Activities
{
    [Activity(Label = "AchievementsActivity", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class AchievementsActivity : Activity
    {
        TextView txtPageTitle;
        FocusableImageViewButton imgBackFromAchievements;

        RecyclerView achievementRecyclerView;
        AchievementsAdapter achievementMultiAdapter;
        BannerAdViewContainer bannerAdView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (Droid.SetupScripts.LoadingSetup.FinishedLoading)
            {
                SetContentView(Resource.Layout.achievements);
                imgBackFromAchievements = (FocusableImageViewButton)FindViewById(Resource.Id.imgBackFromAchievements);
                txtPageTitle = FindViewById<TextView>(Resource.Id.txtPageTitle);
                txtPageTitle.Text = "Achievements";

                bannerAdView = (BannerAdViewContainer)FindViewById(Resource.Id.bannerAdView);
                bannerAdView.RefreshAdView(AdMobConstants.AdUnitBannerAchievement);
                SetUpAchievementsRecylerView();
            }
        }


        /// <summary>
        /// Builds the list once: the adapter receives whatever GetAchievementRecyclerDataList
        /// returns at creation, and this activity does not rebuild it on resume. Changes to that
        /// data show only when the activity is created again.
        /// </summary>
        void SetUpAchievementsRecylerView()
        {
            achievementRecyclerView = (RecyclerView)FindViewById(Resource.Id.achievementRecyclerView);
            achievementRecyclerView.SetLayoutManager(new LinearLayoutManager(achievementRecyclerView.Context));
            achievementMultiAdapter = new AchievementsAdapter(AchievementsViewModel.GetAchievementRecyclerDataList());
            achievementRecyclerView.SetAdapter(achievementMultiAdapter);
        }

        private void ImgBackFromAchievements_Click(object sender, EventArgs e)
        {
            BackButtonPressed();
        }

        public override void OnBackPressed()
        {
            BackButtonPressed();
        }

        private void BackButtonPressed()
        {
            var data = new Intent();
            data.PutExtra(PutExtraKey.REFRESH.ToString(), true);
            SetResult(Android.App.Result.Ok, data);
            Finish();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // Runs outside the loading check. When loading had not finished, the banner field was
            // never assigned, and the null-conditional call then does nothing.
            bannerAdView?.Pause();
            if (Droid.SetupScripts.LoadingSetup.FinishedLoading)
            {
                imgBackFromAchievements.Click -= ImgBackFromAchievements_Click;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (Droid.SetupScripts.LoadingSetup.FinishedLoading)
            {
                bannerAdView?.Resume();
                imgBackFromAchievements.Click += ImgBackFromAchievements_Click;
                Shared.Helpers.ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogScreenView("achievements");
            }
            else
            {
                // ClearTop brings an existing MainActivity forward by removing the activities
                // above it, and Finish then closes this screen, which has no layout.
                var intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                Finish();
            }
        }

        protected override void OnDestroy()
        {
            if (Droid.SetupScripts.LoadingSetup.FinishedLoading)
            {
                bannerAdView?.Destroy();
            }
            base.OnDestroy();
        }
    }
}
