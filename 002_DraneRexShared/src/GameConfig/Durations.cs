/*
 * Groups the game's tween, delay and timer lengths in one place; the _MS suffix and the tutorial
 * timer's comment show these are milliseconds. Most level-complete timings are derived from three
 * base gaps, so changing a base gap retimes that whole sequence. The const fields are copied into
 * calling code when it compiles, while the static fields are set once when the class is first used
 * and can be reassigned while the game runs.
 */
namespace DraneRex.Shared.GameConfig
{
    public static class Durations
    {
        // Animation times 
        public const float TWEEN_TIME_GROW_IN = 300;
        public const float DELAY_TIME_GROW_IN = 100;
        public const float TWEEN_TIME_GROW_OUT = 200;
        public const float TWEEN_TIME_CORRECT_THROB = 180;
        public const float TWEEN_TIME_INCORRECT_THROB = 180;
        public const float TIMER_TIME_INCORRECT = 200;

        public static float TWEEN_TIME_FADE_IN_MS = 150;
        public static float TWEEN_TIME_FADE_OUT_MS = 50;

        public const float TWEEN_TIME_CORRECT_MOVE = 300;
        public const float TWEEN_TIME_SMASH_LINE_TO_TOP_ON_COMPLETE = 300;
        public const float NEXT_QUESTION_WAIT_TIME = 500;
        public const float TIMER_HOLD_CORRECT_CARD_BEFORE_FADE_OUT = 1500;
        public const float TIMER_HOLD_CORRECT_CARD_BEFORE_FADE_OUT_SMASH = 1500;

        public const float TWEEN_TIME_TUT_HAND_LINK = 300;
        public const float TWEEN_TIME_TUT_HAND_TAP = 200;
        public const float TWEEN_TIME_TUT_HAND_LINK_DELAY = 500;

        public const float TIMER_SCORE_INDICATOR_SEQUENCE_GAP = 20;

        public const float TIMER_CYCLED_PICTURE_CARD_CYCLE_TIME = 1000;

        //Level complete
        public const int TIMER_LEVEL_COMPLETE_ANIMATION_GAP_SEMI_Q = 98;
        public const int TIMER_LEVEL_COMPLETE_ANIMATION_GAP_QUAVER = 198;
        public const int TIMER_LEVEL_COMPLETE_ANIMATION_GAP_BEAT = 398;

        public const float TIMER_GAMEPLAY_TUTORIAL_TIMER = 10000;//ms before firsttutorial cam on

        public const float TIMER_LISTENING_TTS_ERROR_FALLBACK = 2500;

        /// <summary>
        /// These static fields take their starting values from the constants when the class
        /// initializes. Changing a base gap later at runtime is not possible because the gaps are
        /// const.
        /// </summary>
        public static float TIMER_STARS_TIME_GAP = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_QUAVER;
        public static float TIMER_STARS_TIME_GAP_SHORT = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_QUAVER;

        public static float TWEEN_TIME_STARS_STAMP_TIME = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_SEMI_Q;
        /// <summary>
        /// Adds the two smaller gaps, 198 + 98 = 296.
        /// </summary>
        public static float TWEEN_TIME_TROPHY_STAMP_TIME = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_QUAVER + TIMER_LEVEL_COMPLETE_ANIMATION_GAP_SEMI_Q;
        public static float TWEEN_TIME_SCROLL_STAMP_TIME = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_QUAVER;
        public static float TWEEN_TIME_ACHIEVEMENT_THROB = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_BEAT;
        public static float TWEEN_TIME_STAR_THROB = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_BEAT;
        public static float TWEEN_TIME_POPPING_LABEL = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_QUAVER;

        /// <summary>
        /// Worked values: the stars start at 398 × 2.5 = 995, the trophy at 398 × 3.5 = 1393, the
        /// mortar exit gap is 398 × 1.75 = 696.5, and the course-complete list starts at 199.
        /// </summary>
        public static float TIMER_STARS_START_TIME_GAP = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_BEAT * 2.5f;
        public static float TIMER_TROPHY_START_TIME_GAP = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_BEAT * (2.5f + 1);
        public static float TWEEN_TIME_MORTAR = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_BEAT * 1f;
        public static float TIMER_MORTAR_START_TIME_GAP = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_BEAT * 2.5f;
        public static float TWEEN_TIME_MORTAR_EXIT = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_QUAVER;
        public static float TIMER_MORTAR_EXIT_TIME_GAP = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_BEAT * 1.75f;
        public static float TWEEN_TIME_MORTAR_REBOUND = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_SEMI_Q;
        public static float TIMER_SCROLL_START_TIME_GAP = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_BEAT * 2.5f;
        public static float TIMER_COURSE_COMPLETE_LIST_START_TIME_GAP = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_BEAT * 0.5f;
        public static float TWEEN_TIME_LEVEL_COMPLETE_LABEL_MOVE = TIMER_LEVEL_COMPLETE_ANIMATION_GAP_QUAVER;
        public static int TIMER_LEVEL_COMPLETE_WAIT_SHOW_RATE_PROMPT = 800;

        /// <summary>
        /// Audio offsets for the stars, scroll and trophy stamps, which are separate from the stamp
        /// tween times above.
        /// </summary>
        public const float TIMER_STARS_STAMP_AUDIO_DELAY = 60;
        public const float TIMER_SCROLL_STAMP_AUDIO_DELAY = 158;
        public const float TIMER_TROPHY_AUDIO_DELAY = 248;

        //Level Complete
        public const float TIMER_PERCENT_TICKER = 20;

    }
}
