/*
 * Keys for app options, grouped by the comments into settings, text-to-speech values, tips,
 * game-type flags, consent flags, purchase data, session and analytics counters, and voice
 * choices. Each key is prefixed Is, Int or Str, or carries no prefix as with SelectedVoiceUS. None
 * has an explicit value, so each key's integer is its position counting from 0. For example,
 * IsCountdownTimerEnabled is 0 and IntGameSpeed is 1. Inserting a member anywhere shifts the
 * integer of every member after it.
 */
using Newtonsoft.Json;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;
using DraneRex.Shared.TextToSpeech;
using Xamarin.Essentials;

namespace DraneRex.Shared.ViewModels
{
    /// <summary>
    /// key field of App Options
    /// </summary>
    public enum AppOptionEnum
    {
        IsCountdownTimerEnabled,
        IntGameSpeed,
        StrSelectedTTSLocale,
        IsSoundEffectsEnabled,

        // TTS
        IsTextToSpeechEnabled,
        IntTextToSpeechPitch,
        IntTextToSpeechVolume,
        IntTextToSpeechRate,

        IsUseTranslations,
        IsShowTipHighlightToTranslate,
        IsShowTipSmash,
        IsShowTipLink,
        IsShowTipListenAndLink,
        IsShowTipCorrect,
        IsShowTipPhrasePairs,
        IsShowTipGapFill,
        IsShowTipVocabGrow,
        IsShowTipVocabMatch,
        IsShowTipSkipLevel,
        IsGoogleTextToSpeechInstalled,

        IsUnderstoodGameTypeSmash,
        IsUnderstoodGameTypeLink,
        IsUnderstoodGameTypeCorrect,
        IsUnderstoodGameTypeGather,
        IsUnderstoodGameTypeGapFill,
        IsUnderstoodGameTypeVocabGrow,
        IsUnderstoodGameTypeVocabMatch,

        IsAppRated,

        IsDataConversionCompleted,

        IsAnalytics,

        IsInEEA,
        IsGDPRConsentFinished,
        IsGDPRConsentGiven,


        // ##################################PERMANENT#########################################
        StrDateInstalled,

        // IN APP PURCHASES - PERMANENT
        StrPurchaseDate,
        StrAppType,
        StrPurchaseAppId,
        StrPurchaseReceipt,
        StrPurchaseKey,

        IntSessions,

        IsPurchased,

        // Interstitial
        IntInterstitialTimeInterval,

        // Analytics
        IntGameplayDurationTotal,
        IntTutorialDurationTotal,

        /// <summary>
        /// One flag for each first-time analytics event, paired with the LogFirst methods of the
        /// analytics service contract.
        /// </summary>
        IsAnalyticsLoggedFirstGameIntro,
        IsAnalyticsLoggedFirstUnitAttempted,
        IsAnalyticsLoggedFirstIABScreenViaProgress,
        IsAnalyticsLoggedFirstIABScreenViaBrowse,
        IsAnalyticsLoggedFirstTextToolbarSelection,
        IsAnalyticsLoggedFirstActionCourseClick,
        IsAnalyticsLoggedFirstActionStartButtonClick,

        IntAnalyticsTotalStudyTime,
        IntAnalyticsSessionTime,
        IntAnalyticsSessionCount,
        IntAnalyticsTotalUnitsPassed,

        IsDataConversionAchievementsCompleted,

        SelectedVoiceUS,
        SelectedVoiceGB,

        /// <summary>
        /// Line-break and word-wrap display options, named for the tips that explain them.
        /// </summary>
        IsLineBreakInFullScreenEnabled,
        IsWordWrapEnabled
    }
}
