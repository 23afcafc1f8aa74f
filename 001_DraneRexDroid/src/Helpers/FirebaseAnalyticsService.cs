/*
 * Every event goes through LogEvent, which writes the event name and its space-separated key=value
 * parameters as one Android log line under a fixed tag. Firebase's standard event names appear
 * here as string literals, while the app's own names come from EventNameEnum through ToString.
 * LogFirstEvent puts a gate in front of LogEvent by reading and then setting a boolean setting, so
 * the shared settings store holds the state for the one-time events.
 */
using System;
using Android.Util;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.ViewModels;
using EventNameEnum = DraneRex.Shared.Interfaces.IFirebaseAnalyticsService.EventNameEnum;

namespace DraneRex.Droid.Helpers
{
    /// <summary>
    /// Records analytics events, named as Firebase names them, to the Android log; nothing is sent
    /// anywhere. The first_* events are recorded once per install, tracked by the matching
    /// IsAnalyticsLoggedFirst* setting.
    /// </summary>
    public class FirebaseAnalyticsService : IFirebaseAnalyticsService
    {
        /// <summary>
        /// The tag to filter on when reading these events in logcat.
        /// </summary>
        private const string Tag = "FirebaseAnalytics";

        private static void LogEvent(string eventName, string parameters = "")
        {
            // TrimEnd removes the trailing space left when there are no parameters. For example,
            // LogStoreRateViaNonNativeView writes just "store_rated_via_non_native_view".
            Log.Info(Tag, $"{eventName} {parameters}".TrimEnd());
        }

        private static void LogFirstEvent(EventNameEnum eventName, AppOptionEnum loggedSetting, string parameters = "")
        {
            // The flag is set before the event is written. A later call finds it true and writes
            // nothing, however many times it is called.
            if (!AppDataViewModel.GetBooleanSetting(loggedSetting))
            {
                AppDataViewModel.SetBooleanSetting(loggedSetting, true);
                LogEvent(eventName.ToString(), parameters);
            }
        }

        public void LogLevelStart(string levelName) => LogEvent("level_start", $"level_name={levelName}");

        /// <summary>
        /// The bool is written with its .NET name, for example "level_name=Intro success=True".
        /// </summary>
        public void LogLevelEnd(string levelName, bool success) => LogEvent("level_end", $"level_name={levelName} success={success}");

        public void LogUnlockAchievement(string achievementId) => LogEvent("unlock_achievement", $"achievement_id={achievementId}");

        public void LogShare(string contentType, string itemId) => LogEvent(EventNameEnum.share.ToString(), $"content_type={contentType} item_id={itemId}");

        public void LogLevelReplay(string levelName) => LogEvent(EventNameEnum.level_replay.ToString(), $"level_name={levelName}");

        public void LogLevelStartAgain(string levelName) => LogEvent(EventNameEnum.level_start_again.ToString(), $"level_name={levelName}");

        public void LogLevelEndAgain(string levelName) => LogEvent(EventNameEnum.level_end_again.ToString(), $"level_name={levelName}");

        public void LogStoreRateViaNonNativeView() => LogEvent(EventNameEnum.store_rated_via_non_native_view.ToString());

        public void LogIabOfferViaProgress(string levelName) => LogEvent(EventNameEnum.iab_offer_via_progress.ToString(), $"level_name={levelName}");

        public void LogIabPurchaseViaProgress(string levelName) => LogEvent(EventNameEnum.iab_purchase_via_progress.ToString(), $"level_name={levelName}");

        public void LogIabPurchaseViaSidebar() => LogEvent(EventNameEnum.iab_purchase_via_sidebar.ToString());

        public void LogIabPurchaseViaMenu() => LogEvent(EventNameEnum.iab_purchase_via_menu.ToString());

        public void LogFirstCourseClick() => LogFirstEvent(EventNameEnum.first_action_course_click, AppOptionEnum.IsAnalyticsLoggedFirstActionCourseClick);

        public void LogFirstGameIntro(string levelName) => LogFirstEvent(EventNameEnum.first_game_intro, AppOptionEnum.IsAnalyticsLoggedFirstGameIntro, $"level_name={levelName}");

        public void LogFirstUnitAttempted(string levelName) => LogFirstEvent(EventNameEnum.first_unit_attempted, AppOptionEnum.IsAnalyticsLoggedFirstUnitAttempted, $"level_name={levelName}");

        public void LogFirstTextToolbarSelection() => LogFirstEvent(EventNameEnum.first_text_toolbar_selection, AppOptionEnum.IsAnalyticsLoggedFirstTextToolbarSelection);

        public void LogFirstIABScreenViaProgress() => LogFirstEvent(EventNameEnum.first_iab_screen_via_progress, AppOptionEnum.IsAnalyticsLoggedFirstIABScreenViaProgress);

        public void LogFirstIABScreenViaBrowse() => LogFirstEvent(EventNameEnum.first_iab_screen_via_browse, AppOptionEnum.IsAnalyticsLoggedFirstIABScreenViaBrowse);

        public void LogFirstStartButtonClick() => LogFirstEvent(EventNameEnum.first_action_start_button_click, AppOptionEnum.IsAnalyticsLoggedFirstActionStartButtonClick);

        /// <summary>
        /// The minutes are read from AppDataViewModel when the event is logged, not passed in.
        /// </summary>
        public void LogTotalStudyTime() => LogEvent(EventNameEnum.total_study_time.ToString(), $"minutes={AppDataViewModel.GetTotalAppTimeMinutes()}");

        public void LogSessionCountAndTime()
        {
            LogEvent(EventNameEnum.session_count.ToString(), $"value={AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntSessions)}");
            // Seconds since SessionTimeStart, truncated by the int cast: a session of 95.7 seconds
            // logs "seconds=95".
            LogEvent(EventNameEnum.session_time.ToString(), $"seconds={(int)(DateTime.Now - AppDataViewModel.SessionTimeStart).TotalSeconds}");
        }

        public void LogTotalUnitsPassed(int value) => LogEvent(EventNameEnum.total_units_passed.ToString(), $"value={value}");

        /// <summary>
        /// Uses the literal name "screen_view", so no enum member is needed for it.
        /// </summary>
        public void LogScreenView(string screenName) => LogEvent("screen_view", $"screen_name={screenName}");
    }
}
