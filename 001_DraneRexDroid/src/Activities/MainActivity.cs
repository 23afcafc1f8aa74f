/*
 * The launcher screen either shows the course list at once or, on the first start in a process,
 * runs the loader and shows the list when the loader raises LoadingComplete. ShowCourseList swaps
 * the loading panel for the list and menu, builds the adapter from MenuManager's course data and
 * sends every button and adapter event to StartScreen. StartScreen and the course handlers share
 * the canStartAction flag: StartScreen clears it and OnResume sets it again. Each screen is
 * started for a result, and OnActivityResult reloads the course data into the same adapter and
 * refreshes the banner.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using DraneRex.Droid.Adapters;
using DraneRex.Droid.Helpers;
using DraneRex.Droid.SetupScripts;
using DraneRex.Droid.Views;
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Droid.Activities
{
    /// <summary>
    /// The launcher and home screen. The first start in a process loads the app with its progress
    /// shown; then the courses are listed under a statistics header, with buttons to the screens
    /// that no other screen opens. Every other screen comes back here when loading has not
    /// finished.
    /// </summary>
    [Activity(Label = "@string/app_name",
        Theme = "@style/AppTheme",
        MainLauncher = true,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize,
        ScreenOrientation = ScreenOrientation.Portrait
        )]
    public class MainActivity : AppCompatActivity
    {
        LinearLayout layLoading, layMainMenu;
        ProgressBar prgLoading;
        TextView txtLoadingMessage;
        RecyclerView courseRecyclerView;
        CourseAndStatsAdapter courseAdapter;
        /// <summary>
        /// Kept so that a row position reported by the adapter can be mapped back to its course;
        /// replaced on every reload.
        /// </summary>
        List<CourseData> courseData;
        Button btnAchievements, btnHistory, btnOptions, btnStore, btnRate, btnAbout;
        BannerAdViewContainer bannerAdView;
        /// <summary>
        /// Starts true so the first tap works; only StartScreen clears it.
        /// </summary>
        private bool canStartAction = true;

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_main);

            layLoading = FindViewById<LinearLayout>(Resource.Id.layLoading);
            prgLoading = FindViewById<ProgressBar>(Resource.Id.prgLoading);
            txtLoadingMessage = FindViewById<TextView>(Resource.Id.txtLoadingMessage);
            courseRecyclerView = FindViewById<RecyclerView>(Resource.Id.courseRecyclerView);
            layMainMenu = FindViewById<LinearLayout>(Resource.Id.layMainMenu);
            btnAchievements = FindViewById<Button>(Resource.Id.btnAchievements);
            btnHistory = FindViewById<Button>(Resource.Id.btnHistory);
            btnOptions = FindViewById<Button>(Resource.Id.btnOptions);
            btnStore = FindViewById<Button>(Resource.Id.btnStore);
            btnRate = FindViewById<Button>(Resource.Id.btnRate);
            btnAbout = FindViewById<Button>(Resource.Id.btnAbout);
            bannerAdView = FindViewById<BannerAdViewContainer>(Resource.Id.bannerAdMain);

            // FinishedLoading is static, so it outlives this activity; a new MainActivity created
            // later in the same process skips the loader and the consent check.
            if (LoadingSetup.FinishedLoading)
            {
                ShowCourseList();
            }
            else
            {
                // The handlers run on the main thread; LoadingComplete comes last.
                LoadingSetup.LoadDependencies();
                var loadingSetup = new LoadingSetup();
                loadingSetup.UpdateMessage += LoadingSetup_UpdateMessage;
                loadingSetup.LoadingComplete += LoadingSetup_LoadingComplete;
                // OnCreate returns to Android at this await, so the layout with its loading panel
                // is drawn while LoadApp runs.
                await loadingSetup.LoadApp();
            }
        }

        private void LoadingSetup_UpdateMessage(object sender, CrossPlatformLoader.UpdateMessageEventArgs e)
        {
            // Each update replaces the previous message rather than adding to it.
            prgLoading.Progress = e.Progress;
            txtLoadingMessage.Text = e.Message;
        }

        /// <summary>
        /// The consent question comes once loading is done, only to learners in the EEA who have
        /// not answered it yet.
        /// </summary>
        private void LoadingSetup_LoadingComplete(object sender, EventArgs e)
        {
            ShowCourseList();

            // The learner counts as in the EEA if either the stored flag or the debug setting is
            // true. Passing false means the dialog opens only if the learner has not finished
            // answering before.
            bool isInEEA = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsInEEA) || MainConfig.Debug.IsTestGDPRInEEA;
            new GDPRConsent(this, isInEEA).ShowConsent(false);
        }

        private void ShowCourseList()
        {
            layLoading.Visibility = ViewStates.Gone;
            courseRecyclerView.Visibility = ViewStates.Visible;
            layMainMenu.Visibility = ViewStates.Visible;

            // The list is built only here, after loading, because the course data comes from
            // MenuManager.
            courseData = MenuManager.GetCourseRecyclerData();
            courseRecyclerView.SetLayoutManager(new LinearLayoutManager(courseRecyclerView.Context));
            courseAdapter = new CourseAndStatsAdapter(courseData);
            courseRecyclerView.SetAdapter(courseAdapter);

            // The adapter raises these with the tapped row's Position, which is used as an index
            // into courseData.
            courseAdapter.ItemClick += CourseAdapter_ItemClick;
            courseAdapter.ItemStatClick += CourseAdapter_ItemStatClick;
            courseAdapter.PurchaseClick += CourseAdapter_PurchaseClick;
            btnAchievements.Click += (sender, e) => StartScreen(typeof(AchievementsActivity));
            btnHistory.Click += (sender, e) => StartScreen(typeof(HistoryActivity));
            btnOptions.Click += (sender, e) => StartScreen(typeof(AppOptionsActivity));
            // The store screen is told it was opened from the side bar; the enum goes in by its
            // name.
            btnStore.Click += (sender, e) => StartScreen(typeof(BillingActivity),
                (PutExtraKey.IAB_VIA, BillingViewModel.IABPurchasedVia.SIDE_BAR.ToString()));
            btnRate.Click += (sender, e) => StartScreen(typeof(RateActivity));
            btnAbout.Click += (sender, e) => StartScreen(typeof(AboutActivity));

            // The banner is requested only once the list is shown, not during loading.
            bannerAdView.RefreshAdView(AdMobConstants.AdUnitBannerMain);
        }

        /// <summary>
        /// canStartAction stays false until OnResume, so rapid taps cannot start two screens.
        /// </summary>
        private void StartScreen(Type activityType, params (PutExtraKey Key, string Value)[] extras)
        {
            if (canStartAction)
            {
                canStartAction = false;
                var intent = new Intent(this, activityType);
                foreach (var extra in extras)
                {
                    // Keys and values both go in as strings, enums by their names, so they arrive
                    // as string extras.
                    intent.PutExtra(extra.Key.ToString(), extra.Value);
                }
                // Every screen uses request code 1. OnActivityResult does not look at it, so a
                // return from any screen reloads the list.
                StartActivityForResult(intent, 1);
            }
        }

        private void CourseAdapter_ItemClick(object sender, CourseAdapterClickEventArgs e)
        {
            // Checked here as well as in StartScreen so that a second tap neither changes the
            // current course nor logs again.
            if (canStartAction)
            {
                // The chapter screen lists the chapters of the current course.
                Course course = courseData[e.Position].Course;
                MenuManager.SetCurrentCourseById(course.CourseId);
                // The service records this only once per install.
                ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogFirstCourseClick();
                StartScreen(typeof(ChapterActivity), (PutExtraKey.COURSE_ID, course.CourseId.ToString()));
            }
        }

        private void CourseAdapter_ItemStatClick(object sender, CourseAdapterClickEventArgs e)
        {
            // No check is needed here, since nothing happens before StartScreen, which checks the
            // flag itself.
            StartScreen(typeof(AchievementsActivity));
        }

        /// <summary>
        /// The offer is for the course whose button was tapped, so it becomes the current course.
        /// </summary>
        private void CourseAdapter_PurchaseClick(object sender, CourseAdapterClickEventArgs e)
        {
            if (canStartAction)
            {
                MenuManager.SetCurrentCourseById(courseData[e.Position].Course.CourseId);
                StartScreen(typeof(BillingOfferActivity),
                    (PutExtraKey.IAB_VIA, BillingViewModel.IABPurchasedVia.MENU.ToString()),
                    (PutExtraKey.NAVIGATE_TO_PREVIOUS_ACTIVITY, NavigationFlag.NAVIGATED_FROM_MENU.ToString()),
                    (PutExtraKey.NAVIGATE_TO_NEXT_ACTIVITY, NavigationFlag.BACK.ToString()));
            }
        }

        /// <summary>
        /// Progress, purchases and cleared data all change the list, so it is read again.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Both checks keep a result that arrives before the list was built from touching a
            // null adapter.
            if (LoadingSetup.FinishedLoading && courseAdapter != null)
            {
                courseData = MenuManager.GetCourseRecyclerData();
                // The same adapter is kept, with its click handlers; only its data is swapped, and
                // NotifyDataSetChanged redraws every row.
                courseAdapter.UpdateDataSource(courseData);
                courseAdapter.NotifyDataSetChanged();
                bannerAdView.RefreshAdView(AdMobConstants.AdUnitBannerMain);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            // The banner is paused and resumed with the activity, so it does not run while the
            // screen is hidden.
            bannerAdView?.Pause();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Coming back from any screen this one started makes taps work again.
            canStartAction = true;
            bannerAdView?.Resume();
        }

        protected override void OnDestroy()
        {
            // The banner is destroyed before base.OnDestroy, while the activity is still alive.
            bannerAdView?.Destroy();
            base.OnDestroy();
        }
    }
}
