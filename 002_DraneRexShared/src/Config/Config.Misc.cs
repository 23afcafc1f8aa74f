/*
 * Holds the store identifiers and links for two builds on each platform, an in-app billing build
 * and a paid build. They are public static fields that are not readonly, so any code can read or
 * reassign them.
 */
using Xamarin.Essentials;

using DraneRex.Shared;
using DraneRex.Shared.Models;

namespace DraneRex.Shared.Config
{
    public static class ConfigKeys
    {

        // ANDROID iab Config Keys
        public static string APP_PACKAGE_NAME_ANDROID_IAB = "com.priderio.speedygram";
        /// <summary>
        /// The paid package name is the billing name plus a suffix. Each package name appears again
        /// inside the matching rate and app links below, so renaming one means editing those links
        /// too.
        /// </summary>
        public static string APP_PACKAGE_NAME_ANDROID_PAID = "com.priderio.speedygrampaid";

        /// <summary>
        /// The market scheme opens the listing in the device's store app. The app links below give
        /// the same package ids as web pages.
        /// </summary>
        public static string RATE_URL_ANDROID_IAB = "market://details?id=com.priderio.speedygram";
        public static string RATE_URL_ANDROID_PAID = "market://details?id=com.priderio.speedygrampaid";

        public static string APP_URL_ANDROID_IAB = "https://play.google.com/store/apps/details?id=com.priderio.speedygram";
        public static string APP_URL_ANDROID_PAID = "https://play.google.com/store/apps/details?id=com.priderio.speedygrampaid";

        // IOS iab Config Keys
        public static string APP_PACKAGE_NAME_IOS_IAB = "com.priderio.speedygramios";
        public static string APP_PACKAGE_NAME_IOS_PAID = "com.priderio.speedygramiosfull";

        public static string RATE_URL_IOS_IAB = "itunes.apple.com/app/idYOUR_IOS_IAB_APP_ID?action=write-review";
        /// <summary>
        /// The itms-apps scheme opens the App Store app, and the action query asks it to show the
        /// write-review page.
        /// </summary>
        public static string RATE_URL_IOS_PAID = "itms-apps://itunes.apple.com/app/idYOUR_IOS_PAID_APP_ID?action=write-review";

        public static string APP_URL_IOS_IAB = "itms-apps://itunes.apple.com/app/idYOUR_IOS_IAB_APP_ID?action=write-review";
        public static string APP_URL_IOS_PAID = "itms-apps://itunes.apple.com/app/idYOUR_IOS_PAID_APP_ID?action=write-review";

    }
}
