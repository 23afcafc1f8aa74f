/*
 * Contract for an analytics service. Two nested enums name the events and timing kinds, and one
 * method is declared for each logged action, mostly keyed by a level name.
 */
namespace DraneRex.Shared.Interfaces
{
    public interface IFirebaseAnalyticsService
    {
        /// <summary>
        /// Nested types inside an interface need C# 8 or later; code outside refers to this one as
        /// IFirebaseAnalyticsService.EventNameEnum. Members have no explicit values, so
        /// level_replay is 0 and iab_offer_via_progress is 19.
        /// </summary>
        public enum EventNameEnum
        {
            level_replay,
            level_start_again,
            level_end_again,
            store_rated_via_non_native_view,
            share,
            first_action_course_click,
            first_game_intro,
            first_unit_attempted,
            first_iab_screen_via_progress,
            first_iab_screen_via_browse,
            first_action_start_button_click,
            first_text_toolbar_selection,
            total_study_time,
            session_time,
            session_count,
            total_units_passed,
            iab_purchase_via_progress,
            iab_purchase_via_menu,
            iab_purchase_via_sidebar,
            iab_offer_via_progress
        }

        /// <summary>
        /// TotalStudyTime is 0 and SessionTime is 1, by declaration order.
        /// </summary>
        public enum LogTimeEnum
        {
            TotalStudyTime,
            SessionTime
        }

        void LogLevelStart(string levelName);

        /// <summary>
        /// The success flag lets a single method report both a finished level and a failed one.
        /// </summary>
        void LogLevelEnd(string levelName, bool success);

        void LogUnlockAchievement(string achievementId);

        void LogShare(string contentType, string itemId);

        void LogLevelReplay(string levelName);

        void LogLevelStartAgain(string levelName);

        void LogLevelEndAgain(string levelName);

        void LogStoreRateViaNonNativeView();

        void LogIabOfferViaProgress(string levelName);

        void LogIabPurchaseViaProgress(string levelName);

        void LogIabPurchaseViaSidebar();

        void LogIabPurchaseViaMenu();

        void LogFirstCourseClick();

        void LogFirstGameIntro(string levelName);

        void LogFirstUnitAttempted(string levelName);

        void LogFirstTextToolbarSelection();

        void LogFirstIABScreenViaProgress();

        void LogFirstIABScreenViaBrowse();

        void LogFirstStartButtonClick();

        /// <summary>
        /// Takes no arguments, so the time it reports cannot come from the caller and must come
        /// from state kept by the implementation.
        /// </summary>
        void LogTotalStudyTime();

        /// <summary>
        /// Like LogTotalStudyTime, it takes no value; the count and time it reports come from the
        /// implementation itself.
        /// </summary>
        void LogSessionCountAndTime();

        /// <summary>
        /// Unlike the two timing methods above, this one receives its total directly from the
        /// caller.
        /// </summary>
        void LogTotalUnitsPassed(int value);

        void LogScreenView(string screenName);
    }
}
