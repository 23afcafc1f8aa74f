/*
 * Supplies layout sizes for the SkiaSharp game screens. Some values are public static fields that
 * every GameDims instance reads, so changing one, directly or through the two property setters,
 * changes it for all instances at once. Most of the other properties multiply a fixed base by the
 * canvas scale captured in the constructor, so the TouchableCanvasWindow passed in should already
 * have its final CanvasScale. The ratio and fraction properties are unscaled, and the two
 * level-complete animation positions read the canvas's current geometry on each call.
 */
using DraneRex.Shared.Config;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using SkiaSharp;

namespace DraneRex.Shared.GameConfig
{
    /// <summary>
    /// An instance holds only the copied scale and the canvas reference; every other value is
    /// static or computed on each property read.
    /// </summary>
    public class GameDims
    {
        // padding and margins
        public const float SCALE_INCORRECT_THROB = 0.7f;
        /// <summary>
        /// These are constant scale factors and are not multiplied by the canvas scale.
        /// </summary>
        public const float SCALE_CORRECT_THROB = 1.4f;

        /// <summary>
        /// These are unscaled base sizes, mutable and shared by all instances; the upper-case
        /// properties below only read them back.
        /// </summary>
        public static float PaddingHorizontal = 8;
        public static float PaddingVertical = 8;
        public static float MarginHorizontalScreen = 8;
        public static float MarginVerticalScreen = 8;
        // radiuses
        public static float CardRadius = 8;
        public static float CardStroke = 0;
        public static float ScoreIndicatorGap = 16;
        public static float ScoreIndicatorRadius = 4;
        /// <summary>
        /// One of the unscaled statics; GameFonts uses it as is for the countdown clock paint.
        /// </summary>
        public static float CountdownClockFontHeight = 35;
        public static float CountdownClockAndScoreIndicatorGap = 8;
        public static float CountdownClockYOffset = 0;
        public static float ButtonHeightNextInGame = 24;
        /// <summary>
        /// Written through the TOP_ICON_HEIGHT setter and read by
        /// ANIM_LEVEL_COMPLETE_TOP_OBJECT_TO_TOP_Y.
        /// </summary>
        public static float TopIconHeight = 24;

        public float PADDING_HORIZONTAL
        {
            get
            {
                return PaddingHorizontal;
            }
        }

        public float PADDING_VERTICAL
        {
            get
            {
                return PaddingVertical;
            }
        }

        public float MARGIN_HORIZONTAL_SCREEN
        {
            get
            {
                return MarginHorizontalScreen;
            }
        }

        public float MARGIN_VERTICAL_SCREEN
        {
            get
            {
                return MarginVerticalScreen;
            }
        }

        public float RADIUS_MAIN
        {
            get
            {
                return CardRadius;
            }
        }

        public float STROKE_CARD
        {
            get
            {
                return CardStroke;
            }
        }

        public float MARGIN_HORIZONTAL_SCORE_INDICATOR
        {
            get
            {
                return ScoreIndicatorGap;
            }
        }

        public float RADIUS_SCORE_INDICATOR
        {
            get
            {
                return ScoreIndicatorRadius;
            }
        }

        public float FONT_HEIGHT_COUNT_DOWN_CLOCK
        {
            get
            {
                return CountdownClockFontHeight;
            }
        }

        public float COUNT_DOWN_CLOCK_Y_OFFSET
        {
            get
            {
                return CountdownClockYOffset;
            }
        }

        public float COUNT_DOWN_CLOCK_AND_SCORE_INDICATOR_GAP
        {
            get
            {
                return CountdownClockAndScoreIndicatorGap;
            }
        }

        /// <summary>
        /// The setter writes the static field, so every GameDims instance sees the new height, not
        /// only this one.
        /// </summary>
        public float BUTTON_HEIGHT_NEXT_IN_GAME
        {
            get
            {
                return ButtonHeightNextInGame;
            }
            set
            {
                ButtonHeightNextInGame = value;
            }
        }

        /// <summary>
        /// Shares its static storage in the same way as BUTTON_HEIGHT_NEXT_IN_GAME, and is used
        /// with no canvas scaling.
        /// </summary>
        public float TOP_ICON_HEIGHT
        {
            get
            {
                return TopIconHeight;
            }
            set
            {
                TopIconHeight = value;
            }
        }

        /// <summary>
        /// A fixed ratio that does not depend on the canvas scale.
        /// </summary>
        public float MAX_SHOOTING_WINDOW_RATIO
        {
            get
            {
                return 0.05f;
            }
        }

        public float VOCAB_CARD_INNER_IMAGE_SCALE
        {
            get
            {
                return 0.9f;
            }
        }

        // GAME DIMENSIONS, requiring canvas scale to be correct!!!
        private float _canvasScale;
        /// <summary>
        /// Base 12 times the captured scale: with CanvasScale 2 this returns 24. It stays 24 even
        /// if the canvas scale changes later, because the scale was copied at construction.
        /// </summary>
        public float MAX_GROW_SPEED
        {
            get
            {
                return 12 * _canvasScale;
            }
        }

        public float PADDING_PASSAGE_BOX_HORIZONTAL
        {
            get
            {
                return 8 * _canvasScale;
            }
        }

        public float PADDING_MAIN
        {
            get
            {
                return 4 * _canvasScale;
            }
        }

        public float PADDING_VOCAB_CARD
        {
            get
            {
                return 12 * _canvasScale;
            }
        }

        public float PADDING_WORD_MASK_VERTICAL
        {
            get
            {
                return 6 * _canvasScale;
            }
        }

        public float PADDING_WORD_MASK_HORIZONTAL
        {
            get
            {
                return 2 * _canvasScale;
            }
        }


        public float PADDING_SMASH_WORD_MASK
        {
            get
            {
                return 4 * _canvasScale;
            }
        }

        public float RADIUS_SMASH_MASK
        {
            get
            {
                return 4 * _canvasScale;
            }
        }

        /// <summary>
        /// The scaled sizes all follow the same rule; at scale 1.5 this one gives 72.
        /// </summary>
        public float CARD_WIDTH_MIN_VOCAB
        {
            get
            {
                return 48 * _canvasScale;
            }
        }

        public float CARD_WIDTH_SMASH_TUTORIAL
        {
            get
            {
                return 124 * _canvasScale;
            }
        }

        public float CARD_HEIGHT_TEXT_MAIN
        {
            get
            {
                return 48 * _canvasScale;
            }
        }

        public float CARD_HEIGHT_PASSAGE
        {
            get
            {
                return 32 * _canvasScale;
            }
        }


        public float CORRECTIONS_TO_OPTIONS_GAP_Y
        {
            get
            {
                return 48 * _canvasScale;
            }
        }

        public float CORRECTIONS_LINE_GAP
        {
            get
            {
                return 8 * _canvasScale;
            }
        }

        public float HAND_HEIGHT
        {
            get
            {
                return 32 * _canvasScale;
            }
        }

        /// <summary>
        /// Both boundary stroke widths use base 10 and scale together, so at scale 2 each is 20.
        /// </summary>
        public float BOUNDARY_SMASH_LINE_STROKE_WIDTH
        {
            get
            {
                return 10 * _canvasScale;
            }
        }

        public float BOUNDARY_GROW_FRAME_STROKE_WIDTH
        {
            get
            {
                return 10 * _canvasScale;
            }
        }

        public float LINE_LINK_DIAMETER
        {
            get
            {
                return 10 * _canvasScale;
            }
        }

        public float LINE_LINK_GAP
        {
            get
            {
                return 20 * _canvasScale;
            }
        }

        public float LINE_TEXT_GAP_MAIN
        {
            get
            {
                return 9 * _canvasScale;
            }
        }

        public float LINE_TEXT_GAP_PASSAGE
        {
            get
            {
                return 12 * _canvasScale;
            }
        }

        public float LINE_TEXT_GAP_CORRECTIONS
        {
            get
            {
                return 17 * _canvasScale;
            }
        }

        public float CARD_TEXT_Y_OFFSET_VOCAB
        {
            get
            {
                return 5 * _canvasScale;
            }
        }

        public float CARD_TEXT_Y_MAIN
        {
            get
            {
                return 30 * _canvasScale;
            }
        }

        /// <summary>
        /// GameFonts.GameMain reads this size, so at scale 2 the main game text is 50 units high.
        /// </summary>
        public float FONT_HEIGHT_MAIN_GAME
        {
            get
            {
                return 25 * _canvasScale;
            }
        }

        public float FONT_HEIGHT_DEBUG
        {
            get
            {
                return 20 * _canvasScale;
            }
        }

        #region listening-modes
        public float FONT_HEIGHT_LISTENING_UNIT_LISTEN
        {
            get
            {
                return 52 * _canvasScale;
            }
        }
        #endregion

        #region stamped-stars
        /// <summary>
        /// The stamped-star values are plain fractions with no canvas scaling, unlike the font
        /// heights around them.
        /// </summary>
        public float STAMPED_STAR_SPACING_FRACTION_HORIZONTAL
        {
            get
            {
                return 0.344f;
            }
        }

        public float STAMPED_STAR_FRACTION_WIDTH
        {
            get
            {
                return 0.313f;
            }
        }

        public float STAMPED_STAR_SPACING_FRACTION_VERTICAL
        {
            get
            {
                return 0.094f;
            }
        }
        #endregion


        #region level-complete
        /// <summary>
        /// GameFonts reads these level-complete font sizes each time a paint is requested, so they
        /// reflect this instance's scale.
        /// </summary>
        public float FONT_HEIGHT_WELL_DONE
        {
            get
            {
                return 51 * _canvasScale;
            }
        }

        public float FONT_HEIGHT_LEVEL_COMPLETE_UNIT
        {
            get
            {
                return 24 * _canvasScale;
            }
        }

        public float FONT_HEIGHT_LEVEL_COMPLETE_YOU_HAVE_COMPLETED
        {
            get
            {
                return 20 * _canvasScale;
            }
        }

        public float TICK_HEIGHT_LEVEL_COMPLETE
        {
            get
            {
                return 24 * _canvasScale;
            }
        }

        /// <summary>
        /// This is the only negative base. At scale 2 it returns -8, which moves a point upward
        /// when added to a y coordinate, because SkiaSharp's y axis points down.
        /// </summary>
        public float TICK_OFFSET_Y_LEVEL_COMPLETE
        {
            get
            {
                return -4 * _canvasScale;
            }
        }

        public float FONT_HEIGHT_LEVEL_COMPLETE_ACHIEVEMENT
        {
            get
            {
                return 20 * _canvasScale;
            }
        }

        /// <summary>
        /// This is a fraction, not a size: GameFonts multiplies it by the trophy height, so a 150
        /// px trophy gets 30 px text.
        /// </summary>
        public float FONT_HEIGHT_FRACTION_TROPHY_TEXT
        {
            get
            {
                return 0.2f;
            }
        }

        public float FONT_HEIGHT_PERCENT_TICKER
        {
            get
            {
                return 48 * _canvasScale;
            }
        }

        public float FONT_HEIGHT_LEVEL_COMPLETE_TIME
        {
            get
            {
                return 16 * _canvasScale;
            }
        }

        public float FONT_HEIGHT_LEVEL_COMPLETE_NEXT_UNIT
        {
            get
            {
                return 20 * _canvasScale;
            }
        }

        public float LARGE_GAP_VERTICAL_LEVEL_COMPLETE
        {
            get
            {
                return 24 * _canvasScale;
            }
        }

        public float GROUP_GAP_VERTICAL_LEVEL_COMPLETE
        {
            get
            {
                return 16 * _canvasScale;
            }
        }

        public float SUB_GROUP_GAP_VERTICAL_LEVEL_COMPLETE
        {
            get
            {
                return 10 * _canvasScale;
            }
        }

        public float SCALE_TWEEN_POPPING_LABEL
        {
            get
            {
                return 1.5f;
            }
        }

        /// <summary>
        /// Both trophy fractions are unscaled ratios, 0.2 for course complete and 0.3 for level
        /// complete.
        /// </summary>
        public float COURSE_COMPLETE_MAX_TROPHY_FRACTION
        {
            get
            {
                return 0.2f;
            }
        }

        public float LEVEL_COMPLETE_MAX_TROPHY_FRACTION
        {
            get
            {
                return 0.3f;
            }
        }

        /// <summary>
        /// Built from two scaled values, (24 + 10) times the scale, so it is 34 at scale 1 and 51
        /// at scale 1.5.
        /// </summary>
        public float LINE_TEXT_GAP_UNIT_GROUP
        {
            get
            {
                return FONT_HEIGHT_LEVEL_COMPLETE_UNIT + SUB_GROUP_GAP_VERTICAL_LEVEL_COMPLETE;
            }
        }

        /// <summary>
        /// Reads the canvas's ContentCenterY on every call, so it follows the current layout, and
        /// only the 100 offset is scaled: a center of 500 at scale 2 gives 300.
        /// </summary>
        public float ANIM_LEVEL_COMPLETE_TOP_OBJECT_INIT_TOP_Y
        {
            get
            {
                return canvas.ContentCenterY - 100 * _canvasScale;
            }
        }

        /// <summary>
        /// Adds the shared, unscaled TopIconHeight to the canvas's current WindowTop, so a change
        /// made through the TOP_ICON_HEIGHT setter moves this target too.
        /// </summary>
        public float ANIM_LEVEL_COMPLETE_TOP_OBJECT_TO_TOP_Y
        {
            get
            {
                return canvas.WindowTop + TOP_ICON_HEIGHT;
            }
        }

        #endregion

        /// <summary>
        /// Kept so the animation positions can read live canvas geometry rather than the copied
        /// scale.
        /// </summary>
        private DraneRex.Shared.GFXGameEngine.TouchableCanvasWindow canvas;
        public GameDims(TouchableCanvasWindow canvasWindow)
        {
            canvas = canvasWindow;
            // The scale is copied once, here, and every scaled property uses this copy; to pick up
            // a new canvas scale, a new GameDims has to be built.
            _canvasScale = canvasWindow.CanvasScale;
        }
    }
}
