/*
 * Builds SkiaSharp text paints for the game screens, each combining a color from ColorConfig, a
 * size from the held GameDims and a typeface from the device resource helper. Every property and
 * LevelCompleteTrophyText creates a fresh SKPaint inside a new PaintAttributes on each call and
 * keeps no reference to it. GetTextHeight measures text with the Fill paint of such attributes.
 */
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.Interfaces;
using SkiaSharp;
using DraneRex.Shared.Config;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GameConfig
{
    public class GameFonts
    {
        /// <summary>
        /// This field is public and can be replaced; sizes come from whichever GameDims it holds at
        /// the moment a paint is requested.
        /// </summary>
        public GameDims Dims;

        public GameFonts(GameDims dims)
        {
            Dims = dims;
        }

        /// <summary>
        /// Uses fill style with antialiasing on; only the color, size and typeface differ between
        /// callers.
        /// </summary>
        private static SKPaint _GetTextPaint(SKColor color, float textSize, FontTypeEnum typeface)
        {
            return new SKPaint()
            {
                Color = color,
                TextSize = textSize,
                Style = SKPaintStyle.Fill,
                IsAntialias = true,
                Typeface = ThisDevice.ResourceHelper.GetSKTypeface(typeface),
            };
        }

        /// <summary>
        /// Returns the height of the tight bounds SkiaSharp measures for this text, so the result
        /// depends on the glyphs ("a" is shorter than "Ag"). It returns 0 when there is no Fill
        /// paint.
        /// </summary>
        public static float GetTextHeight(PaintAttributes font, string text)
        {
            if (font.Fill is object)
            {
                SKRect _bounds = new SKRect();
                font.Fill.MeasureText(text, ref _bounds);
                return _bounds.Height;
            }
            else
                return 0;
        }

        /// <summary>
        /// Only Fill is set on the returned attributes.
        /// </summary>
        private static PaintAttributes _GetTextPaintAttributes(SKColor color, float fontSize, FontTypeEnum typeface)
        {
            return new PaintAttributes() { Fill = _GetTextPaint(color, fontSize, typeface) };
        }

        /// <summary>
        /// Each get builds a new paint, so caching the result avoids creating an SKPaint on every
        /// access; this class never disposes the paints it hands out.
        /// </summary>
        public PaintAttributes LevelCompletePercentTicker
        {
            get
            {
                return _GetTextPaintAttributes(ColorConfig.TextLevelCompletePercentTicker, Dims.FONT_HEIGHT_PERCENT_TICKER, FontTypeEnum.TITLES);
            }
        }

        public PaintAttributes LevelCompleteTime
        {
            get
            {
                return _GetTextPaintAttributes(ColorConfig.TextLevelCompleteTime, Dims.FONT_HEIGHT_LEVEL_COMPLETE_TIME, FontTypeEnum.TITLES);
            }
        }

        public PaintAttributes LevelCompleteAchievement
        {
            get
            {
                return _GetTextPaintAttributes(ColorConfig.TextLevelCompleteAchievement, Dims.FONT_HEIGHT_LEVEL_COMPLETE_ACHIEVEMENT, FontTypeEnum.VIBE);
            }
        }

        public PaintAttributes LevelCompleteWellDone
        {
            get
            {
                return _GetTextPaintAttributes(ColorConfig.TextLevelCompleteWellDone, Dims.FONT_HEIGHT_WELL_DONE, FontTypeEnum.VIBE);
            }
        }

        public PaintAttributes LevelCompleteYouHaveCompleted
        {
            get
            {
                return _GetTextPaintAttributes(ColorConfig.TextLevelCompleteYouHaveCompleted, Dims.FONT_HEIGHT_LEVEL_COMPLETE_YOU_HAVE_COMPLETED, FontTypeEnum.TITLES);
            }
        }

        public PaintAttributes LevelCompleteChapter
        {
            get
            {
                return _GetTextPaintAttributes(ColorConfig.TextLevelCompleteChapter, Dims.FONT_HEIGHT_LEVEL_COMPLETE_UNIT, FontTypeEnum.TITLES);
            }
        }

        public PaintAttributes LevelCompleteUnit
        {
            get
            {
                return _GetTextPaintAttributes(ColorConfig.TextLevelCompleteUnit, Dims.FONT_HEIGHT_LEVEL_COMPLETE_UNIT, FontTypeEnum.TITLES);
            }
        }

        public PaintAttributes LevelCompleteNextUnit
        {
            get
            {
                return _GetTextPaintAttributes(ColorConfig.TextLevelCompleteNextUnit, Dims.FONT_HEIGHT_LEVEL_COMPLETE_NEXT_UNIT, FontTypeEnum.DEFAULT);
            }
        }

        public PaintAttributes ListeningUnitListen
        {
            get
            {
                return _GetTextPaintAttributes(ColorConfig.TextUnitListen, Dims.FONT_HEIGHT_LISTENING_UNIT_LISTEN, FontTypeEnum.VIBE);
            }
        }

        /// <summary>
        /// Uses ColorConfig.ValueScaleProceed for its color and the unscaled static countdown font
        /// height from GameDims.
        /// </summary>
        public PaintAttributes CountDownClockGreen
        {
            get
            {
                return _GetTextPaintAttributes(ColorConfig.ValueScaleProceed, Dims.FONT_HEIGHT_COUNT_DOWN_CLOCK, FontTypeEnum.TITLES);
            }
        }

        public PaintAttributes Debug
        {
            get
            {
                return _GetTextPaintAttributes(ColorConfig.TextDebug, Dims.FONT_HEIGHT_DEBUG, FontTypeEnum.DEFAULT);
            }
        }

        /// <summary>
        /// The main game font size is 25 times the canvas scale.
        /// </summary>
        public PaintAttributes GameMain
        {
            get
            {
                return _GetTextPaintAttributes(ColorConfig.TextGameMain, Dims.FONT_HEIGHT_MAIN_GAME, FontTypeEnum.GAME);
            }
        }

        /// <summary>
        /// This text size follows the trophy, not the canvas: trophyHeight times 0.2, so a 200 px
        /// trophy gives 40 px text.
        /// </summary>
        public PaintAttributes LevelCompleteTrophyText(float trophyHeight)
        {
            return _GetTextPaintAttributes(ColorConfig.TextOnTrophy, trophyHeight * Dims.FONT_HEIGHT_FRACTION_TROPHY_TEXT, FontTypeEnum.TITLES);
        }
    }
}
