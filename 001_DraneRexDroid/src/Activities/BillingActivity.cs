/*
 * Shows a portrait-only Android screen that lists billable products, lets the user buy one or
 * restore purchases, and hosts a banner ad. If the shared loading setup has not finished, OnCreate
 * stops early and OnResume relaunches MainActivity. Products come from a view model whose Init
 * must succeed before the list is built. Its BillingMessage event opens an alert, and closing that
 * alert either returns to MainActivity or re-enables purchases. The canStartAction flag lets one
 * purchase start at a time, and button handlers are attached in OnResume and detached in OnPause
 * so resuming never stacks duplicates.
 */
#pragma warning disable CS1998, CS0618

using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using Android.Runtime;
using Android.Widget;

using DraneRex.Droid.Adapters;
using DraneRex.Droid.Fragments;
using DraneRex.Droid.SetupScripts;
using DraneRex.Droid.Views;

using DraneRex.Shared;
using DraneRex.Shared.Config;
using DraneRex.Shared.Enums;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Droid.Activities
{
    [Activity(Label = "BillingActivity", Theme = "@style/AppTheme", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, MainLauncher = false, ScreenOrientation = ScreenOrientation.Portrait)]
    public class BillingActivity : AppCompatActivity
    {
        private Button btnRestorePurchases;
        private FocusableImageViewButton imgPageBackButton;
        private RecyclerView billingRecyclerView;
        private BillingAdapter billingAdapter;
        List<BillableProduct> _billabProducts;
        private BillingViewModel billingViewModel;
        private ProgressDialogueFragment progressDialogue;
        private TextView txtPageTitle;
        private BannerAdViewContainer bannerAdView;

        /// <summary>
        /// Set from each billing message and read only when that message's alert closes, to decide
        /// whether to leave for MainActivity.
        /// </summary>
        private bool quitActivity = false;
        /// <summary>
        /// Cleared when a purchase starts; set true again by OnResume, OnActivityResult, or an
        /// alert that doesn't quit.
        /// </summary>
        private bool canStartAction = true;
        /// <summary>
        /// Taken from the launching intent's extra; it is null when that extra is absent.
        /// </summary>
        private string IABPurchaseVia = "";
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Returning here leaves every view field null; OnResume sees the same flag false and
            // relaunches MainActivity before any of them is used.
            if (!LoadingSetup.FinishedLoading)
                return;

            SetContentView(Resource.Layout.activity_billing);

            // This async void call runs only until its first await, so OnCreate finishes its view
            // lookups while products are still loading.
            SetupBillingRecyclerView();
            IABPurchaseVia = Intent.GetStringExtra(PutExtraKey.IAB_VIA.ToString());
            btnRestorePurchases = FindViewById<Button>(Resource.Id.btnRestorePurchases);
            txtPageTitle = FindViewById<TextView>(Resource.Id.txtPageTitle);
            txtPageTitle.Text = "Purchases";
            imgPageBackButton = FindViewById<FocusableImageViewButton>(Resource.Id.imgPageBackButton);
            bannerAdView = FindViewById<BannerAdViewContainer>(Resource.Id.banner_ad_view);
            bannerAdView.RefreshAdView(AdMobConstants.AdUnitBannerBilling);
        }
        private void ImgPageBackButton_Click(object sender, EventArgs e)
        {
            BackButtonPressed();
        }
        public override void OnBackPressed()
        {
            BackButtonPressed();
        }
        /// <summary>
        /// Both the hardware back key and the page back button end here, returning Ok with REFRESH
        /// set to true for the caller.
        /// </summary>
        void BackButtonPressed()
        {
            Intent actMainReturn = new Intent();
            actMainReturn.PutExtra(PutExtraKey.REFRESH.ToString(), true);
            SetResult(Result.Ok, actMainReturn);
            this.Finish();
        }
        private async void RestorePurchasesButton_Click(object sender, EventArgs e)
        {
            await billingViewModel.RestorePurchases(true);
        }

        /// <summary>
        /// If Init returns false or the product list is null, no adapter is created and no click
        /// handler is attached, so the list stays empty once the progress dialog closes.
        /// </summary>
        private async void SetupBillingRecyclerView()
        {
            ShowProgressDialogue("Loading products...");
            billingRecyclerView = FindViewById<RecyclerView>(Resource.Id.recycler_view_store);
            billingViewModel = new BillingViewModel();
            billingViewModel.BillingMessage += OnBillingMessage;

            if (await billingViewModel.Init() == true)
            {
                _billabProducts = billingViewModel.GetBillableProductList();
                
                if (_billabProducts != null)
                {
                    billingRecyclerView.SetLayoutManager(new LinearLayoutManager(billingRecyclerView.Context));
                    billingAdapter = new BillingAdapter(_billabProducts);
                    billingRecyclerView.SetAdapter(billingAdapter);
                }

                // Logged whenever Init succeeds, even when no product list was returned.
                ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogFirstIABScreenViaBrowse();
                if (billingAdapter != null)
                {
                    billingAdapter.ItemClick += BillingAdapter_ItemClick;
                }
            }

            CloseProgressDialogue();
        }
        private void OnBillingMessage(object sender, BillingViewModel.BillingMessageEventArgs e)
        {
            var changeStatusTitle = "Billing Message";
            // Stored now because the choice is acted on later, in OnBillingDialogueComplete.
            quitActivity = e.QuitIABActivity;
            var newDialogueFragment = new DialogueAlert(changeStatusTitle, e.Message);
            var ft = this.SupportFragmentManager.BeginTransaction();
            newDialogueFragment.Cancelable = true;
            newDialogueFragment.Show(ft, "iab_alert");
            newDialogueFragment.OnDialogueComplete += OnBillingDialogueComplete;
        }

        private void OnBillingDialogueComplete(object sender, OnDialogueAlertArgs e)
        {
            // ClearTop removes activities above an existing MainActivity, and finishing this
            // screen keeps it off the back stack.
            if (quitActivity)
            {
                var intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                this.StartActivity(intent);
                this.Finish();
            }
            else
            {
                canStartAction = true;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        /// <summary>
        /// e.Position indexes the same list handed to the adapter, so rows and products line up.
        /// The flag is not reset here whatever PurchaseProduct returns; it comes back only through
        /// an alert, OnResume or OnActivityResult.
        /// </summary>
        private async void BillingAdapter_ItemClick(object sender, BillingAdapterClickEventArgs e)
        {
            if (canStartAction)
            {
                canStartAction = false;

                var productId = _billabProducts[e.Position].ProductId;
                var purchaseResult = await billingViewModel.PurchaseProduct(productId);

                #region Firebase Reporting

                // Only purchases that report success are logged.
                if (purchaseResult == true)
                {
                    ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogIabPurchaseViaSidebar();
                }

                #endregion
            }
        }
        private void ShowProgressDialogue(string status)
        {         
            // The status text also serves as the fragment tag, and the dialog is non-cancelable so
            // it cannot be dismissed while loading.
            progressDialogue = new ProgressDialogueFragment(status);
            var ft = this.SupportFragmentManager.BeginTransaction();
            progressDialogue.Cancelable = false;
            progressDialogue.Show(ft, status);
        }
        private void CloseProgressDialogue()
        {
            // The reference is kept after Dismiss, so a second call would dismiss the same
            // fragment again.
            if (progressDialogue != null)
            {
                progressDialogue.Dismiss();
            }
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Returning from any started activity re-enables purchase clicks.
            canStartAction = true;
        }
        protected override void OnResume()
        {
            base.OnResume();

            if (LoadingSetup.FinishedLoading)
            {
                // unpause ad
                bannerAdView?.Resume();

                canStartAction = true;
                // Paired with the removals in OnPause, so each handler is attached exactly once
                // while the screen is in front.
                btnRestorePurchases.Click += RestorePurchasesButton_Click;
                imgPageBackButton.Click += ImgPageBackButton_Click;

                ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogScreenView("billing");
                return;
            }
            else
            {
                // Restart the App if the Initialization didn't finish in the first place
                var intent = new Intent(this, typeof(MainActivity));
                intent.AddFlags(ActivityFlags.ClearTop);
                this.StartActivity(intent);
                this.Finish();
            }
        }
        protected override void OnPause()
        {
            base.OnPause();

            if (LoadingSetup.FinishedLoading)
            {
                // pause ad
                bannerAdView?.Pause();

                btnRestorePurchases.Click -= RestorePurchasesButton_Click;
                imgPageBackButton.Click -= ImgPageBackButton_Click;
            }
        }
        protected override void OnDestroy()
        {
            // Mirrors the early return in OnCreate: when loading never finished, no events were
            // attached and nothing is undone.
            if (LoadingSetup.FinishedLoading && billingViewModel != null)
            {
                billingViewModel.BillingMessage -= OnBillingMessage;

                if (billingAdapter != null)
                {
                    billingAdapter.ItemClick -= BillingAdapter_ItemClick;
                }

                billingViewModel.Dispose();
                // Set to null after disposal so the guard above skips this block if it is reached
                // again.
                billingViewModel = null;

                bannerAdView?.Destroy();
            }

            base.OnDestroy();
        }
    }
}
#pragma warning restore CS1998, CS0618
