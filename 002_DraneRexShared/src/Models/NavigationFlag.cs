namespace DraneRex.Shared.Models
{
    /// <summary>
    /// Implicit values by order; BACK is 6, so inserting before it renumbers it.
    /// </summary>
    public enum NavigationFlag
    {
        RETURN_TO_GAME_INTRO_SCREEN,
        NEW_GAME_SCREEN,
        NEW_TTS_WARNING_FRAGMENT,
        NEW_PURCHASE_SCREEN,

        NEW_CHAPTER_SELECT_SCREEN,
        NEW_UNIT_SELECT_SCREEN,

        BACK,

        /// <summary>
        /// Where the purchase offer was opened from.
        /// </summary>
        NAVIGATED_FROM_MENU,
        NAVIGATED_FROM_ON_BOARDING
    }
}
