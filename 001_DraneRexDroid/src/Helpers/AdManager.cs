using System;
using Android.App;
using Android.Content;
using Android.Gms.Ads;
using Android.Gms.Ads.Interstitial;
using DraneRex.Shared.Config;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Droid.Helpers
{
    /// <summary>
    /// Decides and requests the app's AdMob ads. Ads are for the in-app-billing build only, and stop
    /// once the learner has bought anything: the Free row of the free course is always there, so a
    /// second purchase row means a store purchase. Interstitials also wait until the learner has
    /// studied AdMobInterstitialMinutesBeforeShowFirst minutes, and come at most once per
    /// AdMobInterstitialMinutesInterval.
    /// </summary>
    public static class AdManager
    {
        private static bool _isInterAdsEnabled = false;
        private static InterstitialAd _interstitialAd;
        private static DateTime _lastInterstitialShown = DateTime.MinValue;

        public static bool IsBannerAdsEnabled()
        {
            return !MainConfig.Debug.IsAdsDisabled
                && MainConfig.PaidType == PaidTypeEnum.IAB
                && !MenuManager.IsCompleteAppPurchased
                && MenuManager.GetLocalPurchasesCount() <= 1;
        }

        public static AdView GetBannerAdView(Context context, string adUnitId)
        {
            return new AdView(context) { AdUnitId = adUnitId };
        }

        public static AdRequest RequestBannerAd()
        {
            return new AdRequest.Builder().Build();
        }

        public static void SetInterAdsEnabledByProgress()
        {
            _isInterAdsEnabled = IsBannerAdsEnabled()
                && (MainConfig.Debug.IsForceInterAds || AppDataViewModel.GetTotalAppTimeMinutes() >= AdMobConstants.AdMobInterstitialMinutesBeforeShowFirst);
        }

        /// <summary>
        /// Shows the interstitial loaded earlier, if any; otherwise loads one for the next call.
        /// </summary>
        public static void ShowInterstitialAd(Activity activity, Context context)
        {
            if (!_isInterAdsEnabled || DateTime.Now - _lastInterstitialShown < TimeSpan.FromMinutes(AdMobConstants.AdMobInterstitialMinutesInterval))
            {
                return;
            }

            if (_interstitialAd != null)
            {
                _interstitialAd.Show(activity);
                _interstitialAd = null;
                _lastInterstitialShown = DateTime.Now;
            }
            else
            {
                InterstitialAd.Load(context, AdMobConstants.AdUnitInterstitial, RequestBannerAd(), new InterstitialLoadCallback());
            }
        }

        private class InterstitialLoadCallback : InterstitialAdLoadCallback
        {
            public override void OnAdLoaded(InterstitialAd interstitialAd)
            {
                _interstitialAd = interstitialAd;
            }
        }
    }
}
