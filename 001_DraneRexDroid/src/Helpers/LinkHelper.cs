using Android.App;
using Android.Content;
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.ViewModels;
using AndroidTextToSpeech = Android.Speech.Tts.TextToSpeech;

namespace DraneRex.Droid.Helpers
{
    /// <summary>
    /// Links that leave the app: the store page and the system's voice-data installer.
    /// </summary>
    public static class LinkHelper
    {
        /// <summary>
        /// Opens the app's store page. The app counts as rated from then on, so it stops asking.
        /// </summary>
        public static void RateApp(Activity activity)
        {
            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsAppRated, true);
            ServiceContainer.Resolve<IFirebaseAnalyticsService>().LogStoreRateViaNonNativeView();

            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(MainConfig.GetRateUrl()));
            activity.StartActivity(intent);
        }

        public static void DownloadTTS(Context context)
        {
            var intent = new Intent(AndroidTextToSpeech.Engine.ActionInstallTtsData);
            context.StartActivity(intent);
        }
    }
}
