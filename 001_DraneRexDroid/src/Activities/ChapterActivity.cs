/*
 * Lists the chapters of the current course in a RecyclerView, with a banner ad and a purchase
 * button that appears only when the course is neither purchased nor free. Tapping a chapter stores
 * it in MenuManager and opens UnitActivity for a result. Tapping purchase opens
 * BillingOfferActivity with MENU as its source. When either child returns, OnActivityResult
 * reloads the chapters and re-evaluates the purchase button. Click handlers are attached in
 * OnResume and detached in OnPause, and canStartAction is reset on each resume, so only one
 * navigation can start per resume.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using DraneRex.Droid.Adapters;
using DraneRex.Droid.SetupScripts;
using DraneRex.Droid.Views;
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using System.Collections.Generic;

namespace DraneRex.Droid.Activities
{
    [Activity(Label = "@string/app_name",
        Theme = "@style/AppTheme",
        MainLauncher = false,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize ,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait
        )]
    public class ChapterActivity : Activity
    {
        TextView txtPageTitle;
        Button btnPurchaseInChapter;
        private FocusableImageViewButton imgBackFromChapter;
        private RecyclerView chapterRecyclerView;
        private ChapterAdapter chapterAdapter;
        private List<Chapter> chapterList;
        private BannerAdViewContainer bannerAdView;
        private DebugTextView debugText;
        private bool canStartAction = true;
        /// <summary>
        /// Overwritten from the COURSE_ID extra in OnCreate, which yields null when the extra is
        /// missing.
        /// </summary>
        private string _selectedCourseId = "0";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (LoadingSetup.FinishedLoading)
            {
                _selectedCourseId = Intent.GetStringExtra(PutExtraKey.COURSE_ID.ToString());
                SetContentView(Resource.Layout.activity_chapter);

                btnPurchaseInChapter = (Button)FindViewById(Resource.Id.btnPurchaseInChapter);

                txtPageTitle = (TextView)FindViewById(Resource.Id.txtPageTitle);
                // The title comes from MenuManager's current course, not from the intent extra.
                txtPageTitle.Text = MenuManager.GetTitle(MenuManager.TitleType.CurrentCourseTitleShort);

                imgBackFromChapter = (FocusableImageViewButton)FindViewById(Resource.Id.imgBackFromChapter);

                bannerAdView = (BannerAdViewContainer)FindViewById(Resource.Id.bannerAdChapter);
                bannerAdView.RefreshAdView(AdMobConstants.AdUnitBannerChapter);

                // The adapter must exist before OnResume, because OnResume subscribes to its
                // ItemClick and PurchaseClick events.
                SetupChapterRecyclerView();

                ShowPurchaseButton();

                debugText = FindViewById<DebugTextView>(Resource.Id.debugText);
                // Either debug flag makes the view visible. OnPause and OnResume call Pause and
                // Resume on it whether or not it is shown.
                if (MainConfig.Debug.IsDebugStatsShown || MainConfig.Debug.IsOnScreenDebugLoggerEnabled)
                {
                    debugText.Visibility = Android.Views.ViewStates.Visible;
                    debugText.Resume();
                }
            }
        }

        private void SetupChapterRecyclerView()
        {
            chapterRecyclerView = (RecyclerView)FindViewById(Resource.Id.chapterRecyclerView);
            // The adapter receives this same list, so adapter positions index chapterList in
            // ChapterAdapter_ItemClick.
            chapterList = MenuManager.GetChapterList(0);
            chapterRecyclerView.SetLayoutManager(new LinearLayoutManager(chapterRecyclerView.Context));

            // Create your application adapter
            chapterAdapter = new ChapterAdapter(chapterList);
            chapterRecyclerView.SetAdapter(chapterAdapter);
        }

        private void ShowPurchaseButton()
        {
            // Not purchased or free: the button keeps its visibility and gets the purchase
            // handler. Otherwise the button is hidden and the banner ad is refreshed.
            if (!MenuManager.IsCurrentCoursePurchasedOrFree)
            {
                btnPurchaseInChapter.Click += PurchaseButton_Click;
            }
            else
            {
                btnPurchaseInChapter.Visibility = Android.Views.ViewStates.Gone;
                bannerAdView.RefreshAdView(AdMobConstants.AdUnitBannerChapter);
            }
        }

        private void ImgBackFromChapter_Click(object sender, System.EventArgs e)
        {
            BackButtonPressed();
        }

        public override void OnBackPressed()
        {
            BackButtonPressed();
        }

        /// <summary>
        /// REFRESH=true tells the caller to reload its own data after this screen closes.
        /// </summary>
        private void BackButtonPressed()
        {
            Intent returnIntent = new Intent();
            returnIntent.PutExtra(PutExtraKey.REFRESH.ToString(), true);
            SetResult(Result.Ok, returnIntent);
            Finish();
        }

        /// <summary>
        /// requestCode and resultCode are ignored. Returning from either UnitActivity or
        /// BillingOfferActivity reloads the chapters and the purchase state.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (LoadingSetup.FinishedLoading)
            {
                chapterList = MenuManager.GetChapterList(0);

                // Rebinding the adapter and changing view visibility must happen on the UI thread.
                RunOnUiThread(() =>
                {
                    chapterAdapter.UpdateDataSource(chapterList);
                    chapterAdapter.NotifyDataSetChanged();
                    ShowPurchaseButton();
                });
            }
        }

        /// <summary>
        /// Used for both the layout button and the adapter's PurchaseClick. After it runs, further
        /// taps are ignored until OnResume sets canStartAction again.
        /// </summary>
        private void PurchaseButton_Click(object sender, System.EventArgs e)
        {
            if (canStartAction)
            {
                canStartAction = false;
                var intent = new Intent(this, typeof(BillingOfferActivity));
                intent.PutExtra(PutExtraKey.IAB_VIA.ToString(), BillingViewModel.IABPurchasedVia.MENU.ToString());
                StartActivityForResult(intent, 1);
            }
        }

        /// <summary>
        /// e.Position indexes chapterList. For example, tapping the third row selects
        /// chapterList[2], and its ChapterId is passed as a string in the CHAPTER_ID extra.
        /// </summary>
        private void ChapterAdapter_ItemClick(object sender, ChapterAdapterClickEventArgs e)
        {
            if (canStartAction)
            {
                canStartAction = false;
                MenuManager.SetCurrentChapter(chapterList[e.Position]);
                var intent = new Intent(this, typeof(UnitActivity));
                string courseParentId = chapterList[e.Position].ChapterId.ToString();
                intent.PutExtra(PutExtraKey.CHAPTER_ID.ToString(), courseParentId);

                StartActivityForResult(intent, 1);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (LoadingSetup.FinishedLoading)
            {
                bannerAdView?.Pause();
                debugText.Pause();
                // Handlers are removed here and added again in OnResume so each is attached
                // exactly once per resume.
                imgBackFromChapter.Click -= ImgBackFromChapter_Click;
                // Detaching here pairs with attaching in OnResume, so a pause and resume cycle
                // never doubles a handler.
                chapterAdapter.ItemClick -= ChapterAdapter_ItemClick;
                chapterAdapter.PurchaseClick -= PurchaseButton_Click;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (LoadingSetup.FinishedLoading) 
            { 
                // Returning from a child activity always passes through OnResume, which makes this
                // the point where taps are accepted again.
                canStartAction = true;
                bannerAdView?.Resume();
                debugText.Resume();
                imgBackFromChapter.Click += ImgBackFromChapter_Click;
                chapterAdapter.ItemClick += ChapterAdapter_ItemClick;
                chapterAdapter.PurchaseClick += PurchaseButton_Click;

                ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogScreenView("chapter_select");
            }
            else
            {
                // Without finished loading the views were never set up, so the user is sent to
                // MainActivity and this activity closes.
                var intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                Finish();
            }
        }

        protected override void OnDestroy()
        {
            // The banner ad is created only when setup ran, which needs this flag.
            if (LoadingSetup.FinishedLoading)
            {
                bannerAdView?.Destroy();
            }

            base.OnDestroy();
        }
    }
}
