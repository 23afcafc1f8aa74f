/*
 * Supplies fixed reference canvas sizes and aspect-ratio bounds for the main game, unit-complete
 * and chapter-complete screens, and for gameplay tutorial sequences. For tutorials, the game mode
 * picks one of three reference sizes and one bounds pair. The height ratio is derived from
 * whichever size the mode picks.
 */
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Models;

namespace DraneRex.Shared.GameConfig
{
    public static class CanvasDims
	{

        /// <summary>
        /// Divides height by width of the mode's reference size; for example, the default 344 by
        /// 254 gives about 0.738, the wide size gives about 0.651 and the tall size about 1.523.
        /// </summary>
        public static float CanvasHeightRatioGameplayTutSequences(GameLoopType gameMode)
        {
            var d = StandardDimensionsGameplayTutSequences(gameMode);
            return d.H / d.W;
        }
        /// <summary>
        /// Every mode not listed explicitly falls back to the default 344 by 254 size, the same
        /// size SMASH, LINK, PHRASE_PAIRS and GAP_FILL get.
        /// </summary>
        public static Size2D StandardDimensionsGameplayTutSequences(GameLoopType gameMode)
        {
            switch (gameMode)
            {
                case GameLoopType.SMASH:
                    return StandardDimensionsTutDefault;
                case GameLoopType.LINK:
                    return StandardDimensionsTutDefault;
                case GameLoopType.PHRASE_PAIRS:
                    return StandardDimensionsTutDefault;
                case GameLoopType.GAP_FILL:
                    return StandardDimensionsTutDefault;
                case GameLoopType.CORRECT:
                    return StandardDimensionsTutWide;
                case GameLoopType.QA_GAP_FILL:
                    return StandardDimensionsTutTall;
			    default:
                    return StandardDimensionsTutDefault;
            }
        }
        /// <summary>
        /// All listed modes share the 0.5 to 2.0 pair except SMASH, which raises the lower bound to
        /// 0.6; unlisted modes get 0.8 to 2.0.
        /// </summary>
        public static MinMax ConstrainedAspectRatioGameplayTutSequences(GameLoopType gameMode)
        {
            switch (gameMode)
            {
                case GameLoopType.CORRECT:
                    return new MinMax(0.5f,2.0f);
                case GameLoopType.GAP_FILL:
                    return new MinMax(0.5f,2.0f);
                case GameLoopType.LINK:
                    return new MinMax(0.5f,2.0f);
                case GameLoopType.SMASH:
                    return new MinMax(0.6f,2.0f);
                case GameLoopType.QA_GAP_FILL:
                    return new MinMax(0.5f,2.0f);
                case GameLoopType.PHRASE_PAIRS:
                    return new MinMax(0.5f,2.0f);
                default:
                    return new MinMax(0.8f,2.0f);
            }
        }
	
	    /// <summary>
	    /// These sizes are all 344 wide, so only the height changes the ratio between screens.
	    /// </summary>
	    public static Size2D StandardDimensionsGame = new Size2D(344, 524);
        public static MinMax ConstrainedAspectRatioGame = new MinMax(0.8f, 2.5f);
        public static Size2D StandardDimensionsUnitComplete = new Size2D(344, 524);
        public static MinMax ConstrainedAspectRatioUnitComplete = new MinMax(0.5f, 2.0f);
        public static Size2D StandardDimensionsChapterComplete = new Size2D(344, 164);
        public static MinMax ConstrainedAspectRatioChapterComplete = new MinMax(0.5f, 2.0f);
		public static Size2D StandardDimensionsTutDefault = new Size2D(344, 254);
		public static Size2D StandardDimensionsTutWide = new Size2D(344, 224);
		public static Size2D StandardDimensionsTutTall = new Size2D(344, 524);
	}
}
