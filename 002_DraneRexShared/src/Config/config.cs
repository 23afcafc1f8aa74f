/*
 * Holds the app's build-wide configuration as static state. MainConfig builds a DebugSettings from
 * debugType when the class is first used, and other code reads flags such as Debug.IsAudioDisabled
 * through MainConfig.Debug. The platform-dependent getters in MainConfig and AdMobConstants read
 * Xamarin.Essentials DeviceInfo.Platform on each call and branch on Android versus iOS; the
 * MainConfig ones also branch on PaidType. MainConfig falls back to Android values on other
 * platforms, while AdMobConstants throws. ValueCalculations maps a score percentage to a star
 * index.
 */
using System;

using Xamarin.Essentials;

using DraneRex.Shared.ViewModels;
using DraneRex.Shared.Models;
using DraneRex.Shared.ContentData;

using static DraneRex.Shared.Helpers.MathHelper;

#nullable enable

namespace DraneRex.Shared.Config
{
    /// <summary>
    /// A set of flags whose values come only from the constructor's branch on DebugTypeEnum.
    /// Assigning MainConfig.debugType alone changes nothing until SetDebugSettings builds a new
    /// instance.
    /// </summary>
    public class DebugSettings
    {
        /// <summary>
        /// Stays true under both RELEASE and DEBUG, since the constructor never assigns it; only
        /// code outside this class can turn it off.
        /// </summary>
        public bool IsDataSavedAsTransaction = true; // False only used in test project to speed things up. No iOS - breaks due to problem with sqlite swift

        public bool IsBypassRestore;

        public bool IsNoInternet;
        public bool IsCompleteAppPurchasedDebug;
        public bool IsTestAppStoreReviewDummyDlg;
        public bool IsTestNativeAppStoreReview;
        public bool IsTestGDPRNotInEEA;
        public bool IsTestGDPRInEEA;
        public bool IsResetTestGDPR;
        public bool IsTestV2UserDataConversion;

        public bool IsTestDevice;
        public bool AllowNavigationIntoLockedUnitByProgress;
        public bool MockPaid;
        public bool IsForceShowPurchaseButton;
        public bool IsEmulator;

        public bool IsCreateDummyData;
        public bool IsPopulateDummyUnitCompleteData;
        public bool IsUseRawUserData;
        public bool IsCopyContentDatabase;
        public bool IsCopyUserDatabase;

        public bool IsDebugStatsShown;
        public bool IsOnScreenDebugLoggerEnabled;
        public bool IsForceGCOnActivityResume;
        public bool IsMemoryMeasuredInDebug;

        public bool IsGameBypassed;

        public bool IsForceGameplayPrompt;
        public bool IsForceGameplayTip;

        public bool RunDataTestScripts;
        public bool UseContrastingBackgroundInSkia;

        public string? ForcedLocale;
        public bool ForceRateDlg;

        public bool MockPreferredTtsEngineNotInstalled;
        public bool MockTtsNotInstalled;

        public bool IsTestFirebase;
        public bool ForceIsShowTipHighlightToTranslate;

        public bool BypassShuffleMode;
        /// <summary>
        /// Neither constructor branch assigns it, so it is 2000 under every debug type.
        /// </summary>
        public int MockDelayTimeInIntroLoadingSeqence = 2000;

        public bool IsForceChapterComplete;
        public bool IsForceCourseComplete;
        public bool IsForceAppComplete;
        public bool IsForceListeningIfNoTTS;

        // Tutorials
        public bool IsDisableTutorials;
        public bool IsDisableTutorialScaleCapping;
        public bool ExportTutorials;

        // Ads
        public bool IsTestAdsDebug;
        public bool TestAdsReturnValue;
        public bool IsForceInterAds;

        public bool IsAddMockDelaysIntoLoadingSequence;
        public bool IsDisabledOpportuneGC; // note that this temporarily allocates memory to simulate what android probably does internally during GS
        /// <summary>
        /// DumpTutorialDataKeys, DumpTutorialContentType, DumpTutorialGameType and ForcedTrophy are
        /// left null by both constructor branches, so only code outside the constructor sets them.
        /// </summary>
        public string? DumpTutorialDataKeys;
        public TutorialBoxType? DumpTutorialContentType;
        public GameLoopType? DumpTutorialGameType;
        public string? ForcedTrophy;
        public bool ExportTutorialViewsAsPngs;
        public bool InvertTutorialColorsForPrinting;

        // Audio
        public bool IsTTSDisabled;
        /// <summary>
        /// Read by AudioSFXPlayer: when true, Init creates no player and leaves IsLoaded false, and
        /// PlayAudio returns without playing anything.
        /// </summary>
        public bool IsAudioDisabled;

        // Ads
        public bool IsAdsDisabled;

        public bool UseDummyGrammarData;
        public bool IsDisableFrameTimeCapping;

        public DebugSettings(DebugTypeEnum debugType)
        {
            // RELEASE leaves every field at its initializer or C# default: bools are false and
            // nullable fields are null, except IsDataSavedAsTransaction, which is true, and
            // MockDelayTimeInIntroLoadingSeqence, which is 2000. Any DebugTypeEnum value other
            // than RELEASE and DEBUG falls through both branches and gets the same values.
            if (debugType == DebugTypeEnum.RELEASE)
            {
                // No debug settings for release version
            }
            else if (debugType == DebugTypeEnum.DEBUG)
            {
                // The DEBUG branch overrides only the fields it names. The rest, such as
                // IsDisableTutorialScaleCapping, ExportTutorials, IsForceGameplayTip and
                // IsDisableFrameTimeCapping, keep their defaults. Most assignments here repeat the
                // default false and change nothing. The only ones that differ from RELEASE are
                // IsForceInterAds, IsEmulator, IsTestDevice, IsTestGDPRNotInEEA, IsResetTestGDPR,
                // IsBypassRestore and ForcedLocale.
                IsNoInternet = false;
                IsCompleteAppPurchasedDebug = false;

                IsTestAdsDebug = false;
                TestAdsReturnValue = false;

                IsForceInterAds = true;

                IsTestAppStoreReviewDummyDlg = false;
                IsTestNativeAppStoreReview = false;

                AllowNavigationIntoLockedUnitByProgress = false;

                MockPaid = false;
                IsForceShowPurchaseButton = false;
                IsEmulator = true;
                IsTestDevice = true;
                // The two GDPR region flags get opposite values, so under DEBUG only the NotInEEA
                // flag is on.
                IsTestGDPRInEEA = false;
                IsTestGDPRNotInEEA = true;
                IsResetTestGDPR = true;

                IsBypassRestore = true;

                IsCopyContentDatabase = false;
                IsCopyUserDatabase = false;
                IsCreateDummyData = false;
                IsPopulateDummyUnitCompleteData = false;
                IsUseRawUserData = false;

                IsDebugStatsShown = false;
                IsOnScreenDebugLoggerEnabled = false;
                IsMemoryMeasuredInDebug = false;
                IsForceGCOnActivityResume = false;

                IsGameBypassed = false;

                IsDisableTutorials = false;
                IsForceChapterComplete = false;
                IsForceCourseComplete = false;
                IsForceAppComplete = false;
                IsForceListeningIfNoTTS = false;

                IsForceGameplayPrompt = false;

                RunDataTestScripts = false;
                UseContrastingBackgroundInSkia = false;

                // RELEASE leaves ForcedLocale null, while DEBUG pins it to a fixed culture name.
                ForcedLocale = "de-DE";
                ForceRateDlg = false;

                // NOTE: ensure these settings are also setto false in release
                MockPreferredTtsEngineNotInstalled = false;
                MockTtsNotInstalled = false;

                IsTestFirebase = false;
                IsTTSDisabled = false;
                IsAudioDisabled = false;
                UseDummyGrammarData = false;
                BypassShuffleMode = false;

                IsAddMockDelaysIntoLoadingSequence = false;

                IsAdsDisabled = false;
            }
        }
    }

    public static class MainConfig
    {
        // Set the debug type here
        public static DebugTypeEnum debugType = DebugTypeEnum.RELEASE;
        /// <summary>
        /// Static field initializers run in textual order, so debugType must stay above this line.
        /// If debugType were declared below it, Debug would be built from the enum's default value
        /// instead of the assigned one.
        /// </summary>
        public static DebugSettings Debug = new DebugSettings(debugType);

        /// <summary>
        /// Drives the IAB/PAID choice in GetAppPackageName and GetRateUrl, but not in GetShareUrl.
        /// </summary>
        public static PaidTypeEnum PaidType = PaidTypeEnum.IAB;
        /// <summary>
        /// Read once, when MainConfig is first touched, unlike the getters below, which query
        /// DeviceInfo.Platform on every call.
        /// </summary>
        public static DevicePlatform Os = DeviceInfo.Platform;

        /// <summary>
        /// These are mutable statics rather than consts, so a change made at runtime is seen by
        /// every later reader.
        /// </summary>
        public static int ARTBITARY_GAMEPLAY_TIME = 120;
        public static int ARTBITARY_TUTORIAL_TIME = 120;

        public static int APP_STORE_REVIEW_INTERVAL = 31;

        public static int MaxRecenSentenceHistory = 50;  // memory allocated, linear search etc.

        /// <summary>
        /// The consts are compile-time values, so these arrays can list them even though the consts
        /// are declared further down. UserDataProgressFilenames is the same list without
        /// UserDataFilename.
        /// </summary>
        public static string[] UserDataFilenames = new string[] { UserDataFilename, UserDataElementaryFilename, UserDataIntermediateFilename, UserDataSuffixesFilename, UserDataVerbsFilename };
        public static string[] UserDataProgressFilenames = new string[] { UserDataElementaryFilename, UserDataIntermediateFilename, UserDataSuffixesFilename, UserDataVerbsFilename };

        public static string CurrentContentDatabaseFilename = "seg_db_content_v002.db";
        public static string CurrentUserDataDatabaseFilename = "seg_db_user_data_v001.db";

        // Only one previous version for now but in this case we'll just copy again if versions don't match
        public static string[] PreviousContentDatabaseFilename = new string[] { "seg_db_content_v001.db" };
        public static string[] PreviousUserDataDatabaseFilename = new string[] { "user_data_v11.db" };

        public const string PRIVACY_POLICY_URL = "https://www.appmaker.example/privacy-policy-mobile-apps.php";

        /// <summary>
        /// This is a custom .NET format string. In it, '/' is replaced by the current culture's
        /// date separator and ':' by its time separator, so formatting under de-DE puts dots
        /// between day, month and year unless InvariantCulture is passed. HH gives a 24-hour clock.
        /// </summary>
        public const string DATE_TIME_FORMAT = "dd/MM/yyyy HH:mm";

        public const string UserDataFilename = "userdata";
        public const string UserDataElementaryFilename = "userprogresse";
        public const string UserDataIntermediateFilename = "userprogressi";
        public const string UserDataStarterFilename = "userprogresss";
        public const string UserDataSuffixesFilename = "userprogresssf";
        public const string UserDataVerbsFilename = "userprogressv";
        public const string DataFileExtension = ".dat";
        public const string TextFileExtension = ".txt";
        public const string SolutionName = "DraneRex";

        public const string ImageDir = "DraneRex.Resources.drawable.";
        public const string AudioDir = "";

        /// <summary>
        /// At 120 steps per second, each logic step covers 1/120 s, about 8.33 ms.
        /// </summary>
        public const int LogicFps = 120; // Fixed rate. SKIA carries out two loops per frame to achieve this

        public static int DefaultUserGameSpeed = 50;

        // Screen size thresholds
        public const int TabletWidthDpThreshold = 540; 

        /// <summary>
        /// Rebuilds Debug from the current debugType. This is needed after debugType is reassigned,
        /// because the static initializer built Debug only once. Code that kept a reference to the
        /// old DebugSettings instance still sees the old flags.
        /// </summary>
        public static void SetDebugSettings()
        {
            Debug = new DebugSettings(debugType);
        }

        /// <summary>
        /// Picks the package-name key by platform and PaidType: IAB gives the IAB key, and any
        /// other PaidType gives the PAID key. A platform other than Android or iOS gets the Android
        /// IAB key rather than an exception.
        /// </summary>
        public static string GetAppPackageName()
        {
            var deviceType = DeviceInfo.Platform;

            if (deviceType == DevicePlatform.Android)
            {
                if (PaidType == PaidTypeEnum.IAB)
                {
                    return ConfigKeys.APP_PACKAGE_NAME_ANDROID_IAB;
                }
                else
                {
                    return ConfigKeys.APP_PACKAGE_NAME_ANDROID_PAID;
                }
            }
            else if (deviceType == DevicePlatform.iOS)
            {
                if (PaidType == PaidTypeEnum.IAB)
                {
                    return ConfigKeys.APP_PACKAGE_NAME_IOS_IAB;
                }
                else
                {
                    return ConfigKeys.APP_PACKAGE_NAME_IOS_PAID;
                }
            }
            else
            {
                return ConfigKeys.APP_PACKAGE_NAME_ANDROID_IAB;
            }
        }

        /// <summary>
        /// Uses the same platform and PaidType branching as GetAppPackageName, and returns the
        /// RATE_URL keys on Android and iOS.
        /// </summary>
        public static string GetRateUrl()
        {
            var deviceType = DeviceInfo.Platform;

            if (deviceType == DevicePlatform.Android)
            {
                if (PaidType == PaidTypeEnum.IAB)
                {
                    return ConfigKeys.RATE_URL_ANDROID_IAB;
                }
                else
                {
                    return ConfigKeys.RATE_URL_ANDROID_PAID;
                }
            }
            else if (deviceType == DevicePlatform.iOS)
            {
                if (PaidType == PaidTypeEnum.IAB)
                {
                    return ConfigKeys.RATE_URL_IOS_IAB;
                }
                else
                {
                    return ConfigKeys.RATE_URL_IOS_PAID;
                }
            }
            else
            {
                return ConfigKeys.APP_PACKAGE_NAME_ANDROID_IAB;
            }
        }

        /// <summary>
        /// Ignores PaidType. Android and any non-iOS platform get APP_URL_ANDROID_IAB, and iOS gets
        /// APP_URL_IOS_IAB, so paid builds return the IAB values too.
        /// </summary>
        public static string GetShareUrl()
        {
            var deviceType = DeviceInfo.Platform;

            if (deviceType == DevicePlatform.Android)
            {
                return ConfigKeys.APP_URL_ANDROID_IAB;
            }
            else if (deviceType == DevicePlatform.iOS)
            {
                return ConfigKeys.APP_URL_IOS_IAB;
            }
            else
            {
                return ConfigKeys.APP_URL_ANDROID_IAB;
            }
        }
    }

    /// <summary>
    /// Each property here that branches on platform reads DeviceInfo.Platform on every access and
    /// throws InvalidOperationException for any platform other than Android or iOS. Callers must
    /// therefore not read them elsewhere, unlike MainConfig's getters, which fall back to Android
    /// values.
    /// </summary>
    public static class AdMobConstants
    {
        public static string AdMobAppID
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_ADMOB_APP_ID_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return "";
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        /// <summary>
        /// This and AdMobInterstitialMinutesBeforeShowFirst return fixed numbers (3 and 5) with no
        /// platform branch, so unlike the ID properties they never throw.
        /// </summary>
        public static int AdMobInterstitialMinutesInterval
        {
            get
            {
                return 3;
            }
        }

        public static int AdMobInterstitialMinutesBeforeShowFirst
        {
            get
            {
                return 5;
            }
        }

        /// <summary>
        /// AdUnitBannerMain, AdUnitBannerTest and AdUnitInterstitial are the only properties in
        /// this class that return a non-empty string on iOS; the app ID and every other unit return
        /// an empty string there.
        /// </summary>
        public static string AdUnitBannerMain
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_BANNER_MAIN_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return "YOUR_AD_UNIT_ID_BANNER_MAIN_IOS";
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        public static string AdUnitBannerChapter
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_BANNER_CHAPTER_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return ""; // NOT ON IOS
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        public static string AdUnitBannerAppOptions
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_BANNER_APP_OPTIONS_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return ""; // NOT ON IOS
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        public static string AdUnitBannerBilling
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_BANNER_BILLING_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return ""; // NOT ON IOS
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        public static string AdUnitBannerBillingOffer
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_BANNER_BILLING_OFFER_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return ""; // NOT ON IOS
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }
        
        public static string AdUnitBannerUnit
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_BANNER_UNIT_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return ""; // NOT ON IOS
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        public static string AdUnitBannerAchievement
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_BANNER_ACHIEVEMENT_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return ""; // NOT ON IOS
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        public static string AdUnitBannerHistory
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_BANNER_HISTORY_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return ""; // NOT ON IOS
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        public static string AdUnitBannerGame
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_BANNER_GAME_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return ""; // NOT ON IOS
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        public static string AdUnitBannerGameIntro
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_BANNER_GAME_INTRO_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return ""; // NOT ON IOS
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        public static string AdUnitBannerProgressComplete
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_BANNER_PROGRESS_COMPLETE_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return ""; // NOT ON IOS
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        public static string AdUnitBannerRate
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_BANNER_RATE_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return ""; // NOT ON IOS
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        public static string AdUnitBannerAbout
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_BANNER_ABOUT_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return ""; // NOT ON IOS
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        /// <summary>
        /// This is the only property whose Android and iOS branches return the same string.
        /// </summary>
        public static string AdUnitBannerTest
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "ca-app-pub-3940256099942544/6300978111";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return "ca-app-pub-3940256099942544/6300978111";
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        public static string AdUnitInterstitial
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_INTERSTITIAL_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return "YOUR_AD_UNIT_ID_INTERSTITIAL_IOS";
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }

        public static string AdUnitRewarded
        {
            get
            {
                var deviceType = DeviceInfo.Platform;

                if (deviceType == DevicePlatform.Android)
                {
                    return "YOUR_AD_UNIT_ID_REWARDED_ANDROID";
                }
                else if (deviceType == DevicePlatform.iOS)
                {
                    return ""; // NO IOS
                }
                else
                {
                    throw new InvalidOperationException("Invalid platform");
                }
            }
        }
    }

    // OK these are tied into the visual and numeric configuration as well as scoring 
    public static class ValueCalculations
    {
        /// <summary>
        /// Maps a percentage to one of four indices. Exactly 100 gives 6. Above 80, including
        /// values over 100, gives 5. Above 0 up to and including 80 gives 4. Zero, negative values
        /// and NaN give 0, because every comparison with NaN is false. Indices 1 to 3 are never
        /// returned. For example, 80 gives 4 and 80.5 gives 5.
        /// </summary>
        public static int GetStarIndexForScore(float percent)
        {
            // This is exact float equality, so a percentage that comes out as 99.99998 from a
            // rounding division gets 5, not 6.
            if (percent == 100)
            {
                return 6;
            }
            else if (percent > 80)
            {
                return 5;
            }
            else if (percent > 0)
            {
                return 4;
            }
            else
            {
                return 0;
            }
        }
    }
}
