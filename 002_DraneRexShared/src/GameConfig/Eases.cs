/*
 * Maps each kind of game motion to an easing curve by name, so a motion can be retuned in one
 * place; several purposes share the same curve.
 */
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.GameConfig
{
    public static class Eases
    {
        public const EaseType CHAPTER_COMPLETE_IMAGE = EaseType.IN_SINE;
        public const EaseType POPPING_START = EaseType.OUT_SINE;
        public const EaseType POPPING_END = EaseType.IN_SINE;
        public const EaseType POPPING_LABEL = EaseType.OUT_BACK_BIG;
        public const EaseType OBJECT_MOVEMENT_LEVEL_COMPLETE = EaseType.IN_OUT_SINE;

        public const EaseType SMASH_TO_TOP_END_OF_GAME = EaseType.OUT_BACK;

        public const EaseType CUP_STAMP = EaseType.IN_SINE;
        public const EaseType SCROLL_STAMP = EaseType.IN_SINE;
        public const EaseType SCROLL_JIGGLE = EaseType.IN_OUT_SINE;
        public const EaseType MORTAR = EaseType.IN_SINE;
        public const EaseType MORTAR_REBOUND = EaseType.OUT_SINE;
        public const EaseType STAR_STAMP = EaseType.OUT_BOUNCE;

        /// <summary>
        /// Growing in overshoots with a back ease, while growing out and both fades settle with the
        /// same sine ease.
        /// </summary>
        public const EaseType GROW_IN = EaseType.OUT_BACK;
        public const EaseType GROW_OUT = EaseType.OUT_SINE;
        public const EaseType FADE_IN = EaseType.OUT_SINE;
        public const EaseType FADE_OUT = EaseType.OUT_SINE;

        public const EaseType HAND_MOVEMENT_TO_START = EaseType.IN_OUT_SINE;
        public const EaseType HAND_MOVEMENT_CONTINUED = EaseType.IN_OUT_SINE;
        /// <summary>
        /// Pulling the hand back uses a back ease, which dips backward before moving, unlike the
        /// sine used for its forward movement.
        /// </summary>
        public const EaseType HAND_MOVEMENT_PULL_BACK = EaseType.IN_BACK;

        /// <summary>
        /// Both halves of a throb use one curve, so growing and shrinking mirror each other.
        /// </summary>
        public const EaseType OBJECT_THROB_GROW = EaseType.IN_OUT_SINE;
        public const EaseType OBJECT_THROB_SHRINK = EaseType.IN_OUT_SINE;

        public const EaseType LINK_CARDS_MOVE_TOGETHER = EaseType.IN_OUT_SINE;
    }
}
