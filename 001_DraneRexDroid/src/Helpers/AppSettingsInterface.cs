using Android.Content;
using Android.Provider;
using DraneRex.Shared.Interfaces;

namespace DraneRex.Droid.Helpers
{
    /// <summary>
    /// Opens the system settings screens. They are started from the application context, so each
    /// needs a new task.
    /// </summary>
    public class AppSettingsInterface : IAppSettingsHelper
    {
        public void OpenAppSettings()
        {
            var context = Android.App.Application.Context;
            StartSettings(new Intent(Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + context.PackageName)));
        }

        public void OpenAccessibilitySettings()
        {
            StartSettings(new Intent(Settings.ActionAccessibilitySettings));
        }

        private static void StartSettings(Intent intent)
        {
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }
    }
}
