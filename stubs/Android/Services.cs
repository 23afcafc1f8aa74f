// Stand-in for Android.Util.Log (lines written to standard error, as logcat shows them),
// Android.Provider.Settings (the intent actions of the system settings screens) and
// Android.Gms.Ads.Interstitial (an interstitial ad that, like the banner, never loads: no ad network
// is reached).
using System;
using Android.App;
using Android.Content;
using Android.Gms.Ads;

namespace Android.Util
{
    public static class Log
    {
        public static int Info(string tag, string msg)
        {
            Console.Error.WriteLine($"I/{tag}: {msg}");
            return 0;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionAccessibilitySettings = "android.settings.ACCESSIBILITY_SETTINGS";
    }
}

namespace Android.Gms.Ads.Interstitial
{
    public abstract class InterstitialAdLoadCallback : Java.Lang.Object
    {
        public virtual void OnAdLoaded(InterstitialAd interstitialAd) { }
    }

    public abstract class InterstitialAd : Java.Lang.Object
    {
        /// <summary>No ad network is reached: nothing loads, so the callback never hears of an ad.</summary>
        public static void Load(Context context, string adUnitId, AdRequest adRequest, InterstitialAdLoadCallback loadCallback) { }

        public abstract void Show(Activity activity);
    }
}
