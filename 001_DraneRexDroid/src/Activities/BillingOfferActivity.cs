/*
 * Shows in-app purchase offers and starts a purchase when the user taps one. OnCreate reads the
 * intent extras, starts the banner ad and creates a BillingViewModel. Once that view model reports
 * a connection, OnCreate fills a big offer panel that appears only when available, and a small
 * offer panel that is always shown. BillingMessage events open an alert dialog, and a message can
 * ask for the activity to close once the dialog completes. The canStartAction flag allows only one
 * purchase at a time. Leaving opens MainActivity when the user came from onboarding; otherwise it
 * returns an Ok result with a REFRESH extra to the caller.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using DraneRex.Droid.Fragments;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Config;
using DraneRex.Droid.Views;
using DraneRex.Droid.Helpers;
using DraneRex.Droid.SetupScripts;

namespace DraneRex.Droid.Activities
{
    /// <summary>
    /// Because the activity is locked to portrait and handles orientation and screen-size changes
    /// itself, rotating the device does not recreate it or rerun the async setup in OnCreate.
    /// </summary>
    [Activity(Label = "BillingOfferActivity",
        MainLauncher = false,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait
       )]
    public class BillingOfferActivity : AppCompatActivity
    {
        FocusableImageViewButton imgBackFromBillingOffer;
        /// <summary>
        /// Compared with NavigationFlag names in BackButtonPressed and OnResume; a missing extra
        /// leaves it null, and then neither comparison matches.
        /// </summary>
        private string navigatePreviousActivity = "";
        TextView txtPageTitle;
        TextView txtBillingOfferBigTitle, txtBillingOfferBigSubTitle, txtBillingOfferBigPrice;
        TextView txtBillingOfferSmallTitle, txtBillingOfferSmallSubTitle, txtBillingOfferSmallPrice;
        Button btnBuyBig, btnBuySmall;
        private BillingViewModel billingViewModel;

        private LinearLayout layBigOfferPanel, laySmallOfferPanel;
        /// <summary>
        /// Holds the name of a BillingViewModel.IABPurchasedVia value. Only MENU and PROGRESS lead
        /// to a purchase analytics event.
        /// </summary>
        private string IABPurchaseVia = "";
        private string navigateNextActivity;
        private BannerAdViewContainer bannerAdView;
        /// <summary>
        /// Set by the latest billing message and read when its dialog completes.
        /// </summary>
        private bool quitActivity = false;
        /// <summary>
        /// Cleared when a purchase starts and set again only when the purchase returns false. After
        /// a successful purchase both buy buttons stay inert.
        /// </summary>
        private bool canStartAction = true;

        /// <summary>
        /// Being async void, OnCreate returns to Android at the await on Init. The offer views and
        /// click handlers are wired only after Init completes, so lifecycle callbacks can run
        /// before that.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // When loading has not finished, nothing is set up here, and OnResume redirects to
            // MainActivity.
            if (LoadingSetup.FinishedLoading)
            {
                SetContentView(Resource.Layout.activity_billingoffer);

                // get values passed to this page
                navigateNextActivity = Intent.GetStringExtra(PutExtraKey.NAVIGATE_TO_NEXT_ACTIVITY.ToString());
                navigatePreviousActivity = Intent.GetStringExtra(PutExtraKey.NAVIGATE_TO_PREVIOUS_ACTIVITY.ToString());
                IABPurchaseVia = Intent.GetStringExtra(PutExtraKey.IAB_VIA.ToString());

                bannerAdView = FindViewById<BannerAdViewContainer>(Resource.Id.bannerAdBillingOffer);
                bannerAdView.RefreshAdView(AdMobConstants.AdUnitBannerBillingOffer);

                txtPageTitle = FindViewById<TextView>(Resource.Id.txtPageTitle);
                txtPageTitle.Text = ResourceHelper.GetString(Resource.String.nav_billing_offer);

                // Setup view model for billing
                billingViewModel = new BillingViewModel();
                // Subscribed before Init so that any message raised while connecting already
                // reaches a dialog.
                billingViewModel.BillingMessage += BillingViewModel_BillingMessage;
                bool connected = await billingViewModel.Init();

                // If Init reports no connection, the panels are never filled and the back image
                // gets no handler. The hardware back key still works through OnBackPressed.
                if (connected)
                {
                    // In App purchases offers
                    layBigOfferPanel = FindViewById<LinearLayout>(Resource.Id.layBillingOfferBig);
                    laySmallOfferPanel = FindViewById<LinearLayout>(Resource.Id.layBillingOfferSmall);

                    txtBillingOfferBigTitle = FindViewById<TextView>(Resource.Id.txtBillingOfferBigTitle);
                    txtBillingOfferBigSubTitle = FindViewById<TextView>(Resource.Id.txtBillingOfferBigSubTitle);
                    txtBillingOfferBigPrice = FindViewById<TextView>(Resource.Id.txtBillingOfferBigPrice);
                    btnBuyBig = FindViewById<Button>(Resource.Id.btnBillingOfferBigBuyNow);

                    // Loads the offers synchronously, so the availability flag and offer texts
                    // read below are already set.
                    billingViewModel.GetBillingOffers();

                    if (billingViewModel.IsBigOfferAvailable)
                    {
                        btnBuyBig.Click += BtnBuyBig_Click;
                        txtBillingOfferBigTitle.Text = billingViewModel.BigOfferTitle;
                        txtBillingOfferBigSubTitle.Text = billingViewModel.BigOfferSubTitle;
                        txtBillingOfferBigPrice.Text = billingViewModel.BigOfferPrice;
                        layBigOfferPanel.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        layBigOfferPanel.Visibility = ViewStates.Gone;
                    }

                    // The small offer has no availability check, unlike the big one.
                    laySmallOfferPanel.Visibility = ViewStates.Visible;

                    txtBillingOfferSmallTitle = FindViewById<TextView>(Resource.Id.txtBillingOfferSmallTitle);
                    txtBillingOfferSmallSubTitle = FindViewById<TextView>(Resource.Id.txtBillingOfferSmallSubTitle);
                    txtBillingOfferSmallPrice = FindViewById<TextView>(Resource.Id.txtBillingOfferSmallPrice);
                    btnBuySmall = FindViewById<Button>(Resource.Id.btnBillingOfferSmallBuyNow);

                    btnBuySmall.Click += BtnBuySmall_Click;
                    txtBillingOfferSmallTitle.Text = billingViewModel.SmallOfferTitle;
                    txtBillingOfferSmallSubTitle.Text = billingViewModel.SmallOfferSubTitle;
                    txtBillingOfferSmallPrice.Text = billingViewModel.SmallOfferPrice;

                    imgBackFromBillingOffer = FindViewById<FocusableImageViewButton>(Resource.Id.imgBackFromBillingOffer);
                    imgBackFromBillingOffer.Click += ImgBackFromBillingOffer_Click;
                }
            }
        }

        private void ImgBackFromBillingOffer_Click(object sender, EventArgs e)
        {
            BackButtonPressed();
        }

        private void BillingViewModel_BillingMessage(object sender, BillingViewModel.BillingMessageEventArgs e)
        {
            var title = "Billing Message";
            // Overwritten by every message, so the last message received decides whether
            // completing a dialog closes the activity.
            quitActivity = e.QuitIABActivity;

            var dialogue = new DialogueAlert(title, e.Message);
            AndroidX.Fragment.App.FragmentTransaction ft = SupportFragmentManager.BeginTransaction();
            dialogue.Cancelable = true;// Close by clicking outside the dialog
            dialogue.Show(ft, "iab_alert");

            // OnDialogueComplete reads quitActivity when the dialog finishes, not when this
            // message arrived.
            dialogue.OnDialogueComplete += OnDialogueComplete;
        }

        private void OnDialogueComplete(object sender, OnDialogueAlertArgs e)
        {
            if (quitActivity)
            {
                BackButtonPressed();
            }
        }

        /// <summary>
        /// Passing false to PurchaseOffer selects the small offer; the guard ignores taps while
        /// another purchase is pending.
        /// </summary>
        private async void BtnBuySmall_Click(object sender, EventArgs e)
        {
            if (canStartAction)
            {
                canStartAction = false;
                var purchaseResult = await billingViewModel.PurchaseOffer(false);
                LogIABPurchaseVia(purchaseResult);
            }
        }

        /// <summary>
        /// Passing true selects the big offer and shares the same guard as the small button.
        /// </summary>
        private async void BtnBuyBig_Click(object sender, EventArgs e)
        {
            if (canStartAction)
            {
                canStartAction = false;
                var purchaseResult = await billingViewModel.PurchaseOffer(true);
                LogIABPurchaseVia(purchaseResult);
            }
        }

        public override void OnBackPressed()
        {
            BackButtonPressed();
        }

        /// <summary>
        /// On success, IABPurchaseVia is compared with two different enum names, so at most one
        /// analytics event fires. On failure the buttons are re-enabled.
        /// </summary>
        private void LogIABPurchaseVia(bool purchased)
        {
            if(purchased)
            {
                if (IABPurchaseVia == BillingViewModel.IABPurchasedVia.MENU.ToString())
                {
                    ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogIabPurchaseViaMenu();
                }
                if (IABPurchaseVia == BillingViewModel.IABPurchasedVia.PROGRESS.ToString())
                {
                    ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogIabPurchaseViaProgress(MenuManager.GetCurrentUnitCodeForAnalytics());
                }
            }
            else
            {
                canStartAction = true;
            }
        }

        /// <summary>
        /// From onboarding there is no caller waiting for a result, so MainActivity is started
        /// instead. Any other caller receives REFRESH=true so it can reload. Finish runs in both
        /// cases.
        /// </summary>
        private void BackButtonPressed()
        {
            // navigate to correct activity
            if (navigatePreviousActivity == NavigationFlag.NAVIGATED_FROM_ON_BOARDING.ToString())
            {
                var intent = new Intent(this, typeof(MainActivity));
                StartActivity(intent);
            }
            else
            {
                // return to activity that called this one
                Intent returnIntent = new Intent();
                returnIntent.PutExtra(PutExtraKey.REFRESH.ToString(), true);
                SetResult(Result.Ok, returnIntent);
            }

            Finish();
        }

        protected override void OnPause()
        {
            base.OnPause();
            // The banner ad exists only if OnCreate ran its setup, which needs the same flag.
            if (LoadingSetup.FinishedLoading)
            {
                bannerAdView?.Pause();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            if (LoadingSetup.FinishedLoading)
            {
                bannerAdView?.Resume();

                // Any value other than NAVIGATED_FROM_MENU, including a missing extra, takes the
                // else branch.
                if (navigatePreviousActivity == NavigationFlag.NAVIGATED_FROM_MENU.ToString())
                {
                    ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogScreenView("iab_offer_via_progress");
                    ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogIabOfferViaProgress(MenuManager.GetCurrentUnitCodeForAnalytics());
                }
                else
                {
                    ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogScreenView("iab_offer_via_menu");
                }
            }
            else
            {
                // ClearTop removes any activities above an existing MainActivity in the back
                // stack, so the user lands on it rather than on a new copy on top.
                var intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                StartActivity(intent);
                Finish();
            }
        }

        protected override void OnDestroy()
        {
            // billingViewModel stays null when OnCreate skipped setup, so both checks are needed
            // before disposing.
            if (LoadingSetup.FinishedLoading && billingViewModel != null)
            {
                billingViewModel.Dispose();
                bannerAdView?.Destroy();
            }
            base.OnDestroy();
        }
    }
}
