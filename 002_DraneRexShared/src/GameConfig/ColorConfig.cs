/*
 * Holds the game's palette as mutable static colors, maps card color modes and card configurations
 * to fill, stroke and mask colors, and builds SkiaSharp paints and PaintAttributes from them.
 * SetUpColorGroups copies the per-slot A–D fields into indexed lists and a part-of-speech map, and
 * passes the lightness multipliers to PaintAttributes. It must run before any INDEXED card color
 * is looked up, because GameObjectsFill and GameObjectsMask stay null until then. SKColor is a
 * value type, so the lists hold copies taken at setup time. The extension methods in
 * ColorConfigExtensions write these colors back onto existing PaintAttributes and make them the
 * new defaults.
 */
using System.Collections.Generic;
using SkiaSharp;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.GameConfig
{
    public class ColorConfig
    {
        public static SKColor TextDebug = SKColors.OrangeRed;
        public static float HIGHLIGHT_MULTIPLIER { get; } = 1.4f; //Amount to multiply by L value to highlight
        public static float DARKEN_MULTIPLIER { get; } = 0.6f; //Amount to multiply by L value to darken

        // Default Colors.
        public static SKColor MainScreenBackground = SKColor.Parse("#212A65");
        public static SKColor GamePanelBackground = SKColor.Parse("#212A65");
        public static SKColor GameplayPanelBackground = SKColor.Parse("#212A65");
        public static SKColor PanelTappedBackground;

        public static SKColor GameplayTipTextBackground = SKColor.Parse("#212A65");

        public static SKColor FadeMaskColor = SKColors.Black;
        /// <summary>
        /// Lightness factor used only by GetColorDarkenedIntoBackground; at 0.25 an HSL lightness
        /// of 60 becomes 15, which is much darker than the 0.6 darken step.
        /// </summary>
        public static float FadeMaskDarkenedAmount = 0.25f;

        public static SKColor TextGameMain = SKColors.White;

        //LevelComplete

        public static SKColor TextLevelCompleteNextUnit = SKColors.White;
        public static SKColor TextLevelCompleteAchievement = SKColors.Yellow;
        public static SKColor TextLevelCompletePercentTicker = SKColors.Yellow;
        public static SKColor TextLevelCompleteTime = SKColors.Yellow;
        public static SKColor TextLevelCompleteWellDone = SKColors.LightBlue;
        public static SKColor TextLevelCompleteYouHaveCompleted = SKColors.White;
        public static SKColor TextLevelCompleteChapter = SKColors.Blue;
        public static SKColor TextLevelCompleteUnit = SKColors.Blue;
        public static SKColor TextUnitListen = SKColors.Blue;
        public static SKColor LevelCompleteTickColor = SKColors.GreenYellow;
        public static SKColor LevelCompleteBlankStarColor = SKColors.DarkGray;
        public static SKColor TextOnTrophy = SKColors.White;
        public static SKColor GameObjectSpot = SKColors.White;



        /// <summary>
        /// The four slots A–D are copied in that order into GameObjectsFill, GameObjectsStroke and
        /// GameObjectsMask, so slot A is index 0. Reassigning a slot after SetUpColorGroups has run
        /// does not change the lists until it is called again.
        /// </summary>
        public static SKColor GameObjectAFill = SKColors.Red;
        public static SKColor GameObjectAStroke = SKColors.Red;
        public static SKColor GameObjectAMask = SKColors.Red;

        public static SKColor GameObjectBFill = SKColors.Red;
        public static SKColor GameObjectBStroke = SKColors.Red;
        public static SKColor GameObjectBMask = SKColors.Red;

        public static SKColor GameObjectCFill = SKColors.Red;
        public static SKColor GameObjectCStroke = SKColors.Red;
        public static SKColor GameObjectCMask = SKColors.Red;

        public static SKColor GameObjectDFill = SKColors.Red;
        public static SKColor GameObjectDStroke = SKColors.Red;
        public static SKColor GameObjectDMask = SKColors.Red;

        /// <summary>
        /// In CORRECT_HIGHLIGHTED mode this one color is returned for fill, mask and stroke alike,
        /// so the separate Correct fill, stroke and mask fields do not apply in that mode.
        /// </summary>
        public static SKColor GameObjectCorrectHighlighted = SKColor.Parse("#77FF1D");
        public static SKColor GameObjectCorrectFill = SKColor.Parse("#77FF1D");
        public static SKColor GameObjectCorrectStroke = SKColor.Parse("#77FF1D");
        public static SKColor GameObjectCorrectMask = SKColor.Parse("#77FF1D");

        public static SKColor GameObjectChoiceFill = SKColor.Parse("#FF961D");
        public static SKColor GameObjectChoiceStroke = SKColor.Parse("#FF961D");
        public static SKColor GameObjectChoiceMask = SKColor.Parse("#FF961D");

        public static SKColor GameObjectIncorrectFill = SKColor.Parse("#FF1D4A");
        public static SKColor GameObjectIncorrectStroke = SKColor.Parse("#FF1D4A");
        public static SKColor GameObjectIncorrectMask = SKColor.Parse("#FF1D4A");

        public static SKColor GameObjectUnfocusedFill = SKColor.Parse("#FF1D4A");
        public static SKColor GameObjectUnfocusedStroke = SKColor.Parse("#FF1D4A");
        public static SKColor GameObjectUnfocusedMask = SKColor.Parse("#FF1D4A");

        public static SKColor GameObjectTutChoiceFill = SKColor.Parse("#FF961D");
        public static SKColor GameObjectTutChoiceStroke = SKColor.Parse("#FF961D");
        public static SKColor GameObjectTutChoiceMask = SKColor.Parse("#FF961D");

        public static SKColor GameObjectTutObjectFill = SKColor.Parse("#FF961D");
        public static SKColor GameObjectTutObjectStroke = SKColor.Parse("#FF961D");
        public static SKColor GameObjectTutObjectMask = SKColor.Parse("#FF961D");

        /// <summary>
        /// Returned for both the fill and the mask of a PART_OF_SPEECH card whenever the card has a
        /// speech part.
        /// </summary>
        public static SKColor GameObjectVocabPictureFill = SKColor.Parse("#FF961D");

        // Lines / indicators / Trophies
        public static SKColor GameLinkLine = SKColors.White;
        public static SKColor GameScoreIndicatorBackground = SKColors.DarkSlateGray;
        public static SKColor GameScoreIndicator = SKColors.GreenYellow;
        public static SKColor GameBoundary = SKColor.Parse("#1D9CFF");
        public static SKColor GameObjectsMaskNotCurrent = SKColors.Black;

        /// <summary>
        /// Builds the indexed color lists and the part-of-speech stroke map from the current slot
        /// fields, replacing any lists built earlier. GetCardPaintColorByConfig and
        /// GetMaskPaintColorByConfig index into these lists in INDEXED mode, so this must be called
        /// first and called again after any slot color changes.
        /// </summary>
        public static void SetUpColorGroups()
        {
            GameObjectsStroke = new List<SKColor>()
            {
                GameObjectAStroke,
                GameObjectBStroke,
                GameObjectCStroke,
                GameObjectDStroke
            };

            GameObjectsFill = new List<SKColor>()
            {
                GameObjectAFill,
                GameObjectBFill,
                GameObjectCFill,
                GameObjectDFill
            };

            GameObjectsMask = new List<SKColor>()
            {
                GameObjectAMask,
                GameObjectBMask,
                GameObjectCMask,
                GameObjectDMask
            };

            // NOUN and PRONOUN share slot A, and ADJECTIVE and ADVERB share slot C. Only these six
            // keys are present, so looking up any other value with the indexer throws
            // KeyNotFoundException.
            PartOfSpeechStroke = new Dictionary<PartOfSpeech, SKColor>()
            {
                { PartOfSpeech.NOUN, GameObjectAStroke },
                { PartOfSpeech.PRONOUN, GameObjectAStroke },
                { PartOfSpeech.VERB, GameObjectBStroke },
                { PartOfSpeech.ADJECTIVE, GameObjectCStroke },
                { PartOfSpeech.ADVERB, GameObjectCStroke },
                { PartOfSpeech.PREPOSITION, GameObjectDStroke }
            };

            //Pass to engine.
            PaintAttributes.DARKEN_MULTIPLIER = DARKEN_MULTIPLIER;
            // Gives the engine's PaintAttributes the same multipliers that GetColorHighlighted and
            // GetColorDarkened use here. Both source properties are get-only, so the copied values
            // stay in step.
            PaintAttributes.HIGHLIGHT_MULTIPLIER = HIGHLIGHT_MULTIPLIER;
        }

        public static SKColor LevelExitTweenTo = SKColors.White;

        //Value Scale
        public static SKColor ValueScaleProceed = SKColors.Green;
        public static SKColor ValueScaleWarn = SKColors.Orange;
        public static SKColor ValueScaleDanger = SKColors.Red;

        // Abstracted Methods

        public static SKColor GetCardFillColor(CardColorMode mode)
        {
            // Only the seven listed modes have their own colors. Any other mode, including INDEXED
            // and PART_OF_SPEECH, falls through to the unfocused fill.
            switch (mode)
            {
                case CardColorMode.CHOICE:
                    return GameObjectChoiceFill;
                case CardColorMode.INCORRECT:
                    return GameObjectIncorrectFill;
                case CardColorMode.CORRECT:
                    return GameObjectCorrectFill;
                case CardColorMode.CORRECT_HIGHLIGHTED:
                    return GameObjectCorrectHighlighted;
                case CardColorMode.UNFOCUSED:
                    return GameObjectUnfocusedFill;
                case CardColorMode.TUT_CHOICE:
                    return GameObjectTutChoiceFill;
                case CardColorMode.TUT_OBJECT:
                    return GameObjectTutObjectFill;
                default:
                    return GameObjectUnfocusedFill;
            }
        }

        /// <summary>
        /// Uses the same mode-to-slot mapping as GetCardFillColor but reads the Mask fields.
        /// CORRECT_HIGHLIGHTED shares its single color with fill and stroke, and unlisted modes get
        /// the unfocused mask.
        /// </summary>
        public static SKColor GetMaskFillColor(CardColorMode mode)
        {
            switch (mode)
            {
                case CardColorMode.CHOICE:
                    return GameObjectChoiceMask;
                case CardColorMode.INCORRECT:
                    return GameObjectIncorrectMask;
                case CardColorMode.CORRECT:
                    return GameObjectCorrectMask;
                case CardColorMode.CORRECT_HIGHLIGHTED:
                    return GameObjectCorrectHighlighted;
                case CardColorMode.UNFOCUSED:
                    return GameObjectUnfocusedMask;
                case CardColorMode.TUT_CHOICE:
                    return GameObjectTutChoiceMask;
                case CardColorMode.TUT_OBJECT:
                    return GameObjectTutObjectMask;
                default:
                    return GameObjectUnfocusedMask;
            }
        }

        /// <summary>
        /// Stroke counterpart of GetCardFillColor; unlisted modes fall back to the unfocused
        /// stroke.
        /// </summary>
        public static SKColor GetCardStrokeColor(CardColorMode mode)
        {
            switch (mode)
            {
                case CardColorMode.CHOICE:
                    return GameObjectChoiceStroke;
                case CardColorMode.INCORRECT:
                    return GameObjectIncorrectStroke;
                case CardColorMode.CORRECT:
                    return GameObjectCorrectStroke;
                case CardColorMode.CORRECT_HIGHLIGHTED:
                    return GameObjectCorrectHighlighted;
                case CardColorMode.UNFOCUSED:
                    return GameObjectUnfocusedStroke;
                case CardColorMode.TUT_CHOICE:
                    return GameObjectTutChoiceStroke;
                case CardColorMode.TUT_OBJECT:
                    return GameObjectTutObjectStroke;
                default:
                    return GameObjectUnfocusedStroke;
            }
        }

        /// <summary>
        /// These three lists are null until SetUpColorGroups runs, and each then holds exactly four
        /// entries, for slots A to D.
        /// </summary>
        public static List<SKColor> GameObjectsStroke;
        public static List<SKColor> GameObjectsFill;
        public static List<SKColor> GameObjectsMask;
        public static Dictionary<PartOfSpeech, SKColor> PartOfSpeechStroke;

        // Methods to get SKPaint objects for various things.

        /// <summary>
        /// Gets the text paint from a given config.
        /// </summary>
        /// <returns>The text paint.</returns>
        /// <param name="color">Color.</param>
        /// <param name="textSize">Text size.</param>
        public static SKPaint GetTextPaint(SKColor color, float textSize)
        {
            // Returns a new SKPaint on each call. SKPaint is IDisposable, so the caller owns it
            // and is responsible for disposing it.
            return new SKPaint
            {
                Color = color,
                TextSize = textSize,
                Style = SKPaintStyle.Fill,
                IsAntialias = true
            };
        }

        /// <summary>
        /// Gets the block paint.
        /// </summary>
        /// <returns>The block paint.</returns>
        /// <param name="color">Color.</param>
        private static SKPaint _GetBlockPaint(SKColor color)
        {
            return new SKPaint
            {
                Color = color,
                Style = SKPaintStyle.Fill,
                IsAntialias = true
            };
        }

        /// <summary>
        /// Gets the line paint.
        /// </summary>
        /// <returns>The line paint.</returns>
        /// <param name="color">Color.</param>
        /// <param name="strokeWidth">Stroke width.</param>
        private static SKPaint _GetLinePaint(SKColor color, float strokeWidth)
        {


            // Stroke style means only the outline is drawn, at strokeWidth. The block paint above
            // uses Fill style and no width.
            return new SKPaint
            {
                Color = color,
                StrokeWidth = strokeWidth,
                Style = SKPaintStyle.Stroke,
                IsAntialias = true
            };
        }

        /// <summary>
        /// Converts to HSL, scales only the lightness and rebuilds the color. For example, a
        /// lightness of 50 becomes 50 × 1.4 = 70. Alpha is not passed to FromHsl, so the result
        /// takes its default opaque alpha.
        /// </summary>
        public static SKColor GetColorHighlighted(SKColor color)
        {
            float hue, saturation, lightness;
            color.ToHsl(out hue, out saturation, out lightness);

            return SKColor.FromHsl(hue, saturation, lightness * HIGHLIGHT_MULTIPLIER);
        }

        /// <summary>
        /// Same HSL round trip with the 0.6 factor, so a lightness of 50 becomes 30. Hue and
        /// saturation are kept, but alpha is not carried over.
        /// </summary>
        public static SKColor GetColorDarkened(SKColor color)
        {
            float hue, saturation, lightness;
            color.ToHsl(out hue, out saturation, out lightness);

            return SKColor.FromHsl(hue, saturation, lightness * DARKEN_MULTIPLIER);
        }

        /// <summary>
        /// Takes a color (presumably a mask color) and darks it to a far bigger extent.
        /// </summary>
        /// <returns>The color darkened into background.</returns>
        /// <param name="color">The Color to be darkened</param>
        public static SKColor GetColorDarkenedIntoBackground(SKColor color)
        {
            // A lightness of 60 becomes 60 × 0.25 = 15, with hue and saturation kept. As in the
            // other two helpers, alpha is not carried over.
            float hue, saturation, lightness;
            color.ToHsl(out hue, out saturation, out lightness);

            return SKColor.FromHsl(hue, saturation, lightness * FadeMaskDarkenedAmount);
        }

        /// <summary>
        /// Gets the line paint attributes.
        /// </summary>
        /// <returns>The line paint attributes.</returns>
        /// <param name="color">Color.</param>
        /// <param name="stroke">Stroke.</param>
        public static PaintAttributes GetLinePaintAttributes(SKColor color, float stroke)
        {
            // Only Stroke is set on the new PaintAttributes. The block and text variants below set
            // only Fill instead.
            return new PaintAttributes
            {
                Stroke = _GetLinePaint(color, stroke)
            };

        }

        /// <summary>
        /// Gets the block paint attributes.
        /// </summary>
        /// <returns>The block paint attributes.</returns>
        /// <param name="color">Color.</param>
        public static PaintAttributes GetBlockPaintAttributes(SKColor color)
        {
            return new PaintAttributes
            {
                Fill = _GetBlockPaint(color)
            };

        }

        /// <summary>
        /// Gets the text paint attributes.
        /// </summary>
        /// <returns>The text paint attributes.</returns>
        /// <param name="color">Color.</param>
        /// <param name="fontSize">Font size.</param>
        public static PaintAttributes GetTextPaintAttributes(SKColor color, float fontSize)
        {

            return new PaintAttributes
            {
                Fill = GetTextPaint(color, fontSize)
            };
        }

        /// <summary>
        /// Returns the appropriate fill color for the given card configuration.
        /// Used by create object paint attributes.
        /// </summary>
        /// <param name="C"></param>
        /// <returns></returns>
        public static SKColor GetCardPaintColorByConfig(CardConfiguration C)
        {
            // In INDEXED mode the card's BatchIndex cycles through the fill list only when
            // ExtendedPalette is set. For example, BatchIndex 6 with 4 colors gives 6 % 4 = 2,
            // which is slot C. Without ExtendedPalette the divisor is 1, so every card gets slot
            // A. A PART_OF_SPEECH card without a speech part goes to GetCardFillColor, which has
            // no case for that mode and returns the unfocused fill.
            switch (C.ColorMode)
            {
                case CardColorMode.INDEXED:
                    return GameObjectsFill[C.BatchIndex % (C.ExtendedPalette ? GameObjectsFill.Count : 1)];
                case CardColorMode.PART_OF_SPEECH:
                    var part = C.SpeechPart;
                    if (part.HasValue)
                        return ColorConfig.GameObjectVocabPictureFill;

                    return ColorConfig.GetCardFillColor(C.ColorMode);
                default:
                    return ColorConfig.GetCardFillColor(C.ColorMode);
            }
        }

        /// <summary>
        /// Returns the appropriate mask color for the given card configuration.
        /// </summary>
        /// <param name="C"></param>
        /// <returns></returns>
        public static SKColor GetMaskPaintColorByConfig(CardConfiguration C)
        {
            switch (C.ColorMode)
            {
                case CardColorMode.INDEXED:
                    // Reads the mask list but takes the modulo from the fill list's count. Both
                    // lists are built with four entries, so the two counts agree. The rest of the
                    // selection matches GetCardPaintColorByConfig, including the vocab picture
                    // fill for cards that have a speech part.
                    return GameObjectsMask[C.BatchIndex % (C.ExtendedPalette ? GameObjectsFill.Count : 1)];
                case CardColorMode.PART_OF_SPEECH:
                    var part = C.SpeechPart;
                    if (part.HasValue)
                        return ColorConfig.GameObjectVocabPictureFill;

                    return ColorConfig.GetMaskFillColor(C.ColorMode);
                default:
                    return ColorConfig.GetMaskFillColor(C.ColorMode);
            }
        }

        /// <summary>
        /// Gets the create object paint attributes.
        /// </summary>
        /// <returns>The create object paint attributes.</returns>
        public static PaintAttributes GetCardPaintAttributes(CardConfiguration C)
        {
            // Creates a new filled block paint whose color comes from the card configuration, so
            // each call allocates a fresh SKPaint.
            return new PaintAttributes
            {
                Fill = _GetBlockPaint(GetCardPaintColorByConfig(C))
            };
        }

        public static PaintAttributes GetMaskPaintAttributes(CardConfiguration C)
        {
            // When BrightMasks is set, the mask is painted with the card's own fill color rather
            // than its mask color.
            if (C.BrightMasks)
                return GetCardPaintAttributes(C);

            return new PaintAttributes
            {
                Fill = _GetBlockPaint(GetMaskPaintColorByConfig(C))
            };
        }
    }

    /// <summary>
    /// Each Reset method sets a color on an existing PaintAttributes and then calls
    /// SetCurrentColorsAsDefault, so that color becomes the one later restores return to. Each
    /// returns the same instance, so calls can be chained.
    /// </summary>
    public static class ColorConfigExtensions
    {

        public static PaintAttributes ResetCardPaintAttributes(this PaintAttributes paint, CardConfiguration C)
        {
            paint.SetFillColor(ColorConfig.GetCardPaintColorByConfig(C));
            paint.SetCurrentColorsAsDefault();

            return paint;
        }

        public static PaintAttributes ResetMaskPaintAttributes(this PaintAttributes paint, CardConfiguration C)
        {
            paint.SetFillColor(ColorConfig.GetMaskPaintColorByConfig(C));
            paint.SetCurrentColorsAsDefault();

            return paint;
        }

        public static PaintAttributes ResetPaintAttributes(this PaintAttributes paint, SKColor Color)
        {
            paint.SetFillColor(Color);
            paint.SetCurrentColorsAsDefault();

            return paint;
        }

        /// <summary>
        /// Sets the stroke from the mode's stroke color, using the same fallback to the unfocused
        /// stroke for unlisted modes.
        /// </summary>
        public static PaintAttributes ResetLinePaintAttributes(this PaintAttributes paint, CardColorMode colorMode)
        {
            paint.SetStrokeColor(ColorConfig.GetCardStrokeColor(colorMode));
            paint.SetCurrentColorsAsDefault();

            return paint;
        }

        public static PaintAttributes ResetLinePaintAttributes(this PaintAttributes paint, SKColor color)
        {
            paint.SetStrokeColor(color);
            paint.SetCurrentColorsAsDefault();

            return paint;
        }

        /// <summary>
        /// This overload takes the stroke from the card's fill color as chosen by
        /// GetCardPaintColorByConfig, not from a stroke field, so an INDEXED card's outline matches
        /// its fill.
        /// </summary>
        public static PaintAttributes ResetLinePaintAttributes(this PaintAttributes paint, CardConfiguration C)
        {
            paint.SetStrokeColor(ColorConfig.GetCardPaintColorByConfig(C));
            paint.SetCurrentColorsAsDefault();

            return paint;
        }

        public static void SetTempCardPaintAttributes(this PaintAttributes paint, CardColorMode colorMode)
        {
            // Changes only the current fill and does not call SetCurrentColorsAsDefault, so a
            // later restore goes back to the previous default. A null paint is skipped through the
            // null-conditional call.
            paint?.SetFillColor(ColorConfig.GetCardFillColor(colorMode));
        }
    }
}
