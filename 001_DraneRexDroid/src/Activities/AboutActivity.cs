/*
 * Shows the About screen with a banner ad, a page title and the installed version name, but only
 * once LoadingSetup.FinishedLoading is true. Otherwise OnCreate sets no layout and OnResume starts
 * MainActivity and finishes, so the view fields stay null and every use of them sits behind the
 * same flag. The back image and privacy link handlers are attached in OnResume and detached in
 * OnPause, so each is attached once and only while the activity is in front. The hardware back key
 * and the back image share BackButtonPressed, and the banner follows the activity through pause,
 * resume and destroy.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.DrawerLayout.Widget;
using DraneRex.Droid.Helpers;
using DraneRex.Droid.SetupScripts;
using DraneRex.Droid.Views;
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;

namespace DraneRex.Droid.Activities
{
    [Activity(Label = "AboutActivity", MainLauncher = false, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait)]
    public class AboutActivity : Activity
    {
        FocusableImageViewButton imgBackFromAbout;
        TextView txtPageTitle;
        TextView txtPrivacyLink;
        TextView txtVersion;
        BannerAdViewContainer bannerAdView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (LoadingSetup.FinishedLoading)
            {
                SetContentView(Resource.Layout.about);
                bannerAdView = (BannerAdViewContainer)FindViewById(Resource.Id.bannerAdView);
                bannerAdView.RefreshAdView(AdMobConstants.AdUnitBannerAbout);
                txtPageTitle = FindViewById<TextView>(Resource.Id.txtPageTitle);
                txtPageTitle.Text = ResourceHelper.GetString(Resource.String.title_about);
                imgBackFromAbout = (FocusableImageViewButton)FindViewById(Resource.Id.imgBackFromAbout);
                txtVersion = FindViewById<TextView>(Resource.Id.txtVersion);
                // Reads VersionName from the package info of this app's own package name,
                // requested with no extra flags (0), so the label shows the installed version
                // string as is.
                txtVersion.Text = Application.Context.ApplicationContext.PackageManager.GetPackageInfo(Application.Context.ApplicationContext.PackageName, 0).VersionName;
                txtPrivacyLink = FindViewById<TextView>(Resource.Id.txtPrivacyLink);
            }
        }

        private void TxtPrivacyLink_Click(object sender, EventArgs e)
        {
            // Hands the privacy page address to the system as an ACTION_VIEW intent, so whichever
            // installed app handles that URI opens it outside this activity.
            Android.Net.Uri uri = Android.Net.Uri.Parse("https://www.studio-site.example/privacy-policy-mobile-apps.php");
            Intent intent = new Intent(Intent.ActionView, uri);
            StartActivity(intent);
        }

        private void ImgBackFromAbout_Click(object sender, EventArgs e)
        {
            BackButtonPressed();
        }

        public override void OnBackPressed()
        {
            BackButtonPressed();
        }

        /// <summary>
        /// Finishes with Result.Ok and a REFRESH extra set to true, keyed by the enum member's
        /// name, so an activity that started this one for a result gets the flag back.
        /// </summary>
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
            if (LoadingSetup.FinishedLoading)
            {
                bannerAdView?.Pause();
                // Handlers are removed on pause and added again on resume.
                imgBackFromAbout.Click -= ImgBackFromAbout_Click;
                txtPrivacyLink.Click -= TxtPrivacyLink_Click;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (LoadingSetup.FinishedLoading)
            {
                bannerAdView?.Resume();
                imgBackFromAbout.Click += ImgBackFromAbout_Click;
                txtPrivacyLink.Click += TxtPrivacyLink_Click;
                ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogScreenView("about");
            }
            else
            {
                // Loading has not finished, so this screen has no layout. ClearTop removes any
                // activities above an existing MainActivity so that instance comes forward, and
                // Finish closes this screen.
                var intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                Finish();
            }
        }

        protected override void OnDestroy()
        {
            if (LoadingSetup.FinishedLoading)
            {
                bannerAdView?.Destroy();
            }
            base.OnDestroy();
        }
    }
}
