/*
 * A sprite that draws its string from a sprite font. Creation or reset only measures the text to
 * find an optional vertical offset and bundles the text, offset and paint into a fresh metrics
 * object. The sprite's size comes from the arguments, not from the text. Alpha, brightness and
 * dimming are sent to a mask paint that goes to the draw command with the metrics.
 */
using SkiaSharp;
using DraneRex.Shared.GFXEngine;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.GFXSprites
{
    public class TextRenderedAsSpriteFont : Sprite, ISprite
    {
        SpriteFontTextMetrics spriteFontTextMetrics;
        PaintAttributes textPaintProperties;

        BitmapMaskPaint bitmapMaskPaint = new BitmapMaskPaint();

        public TextRenderedAsSpriteFont(SprArgs args, PaintAttributes textPaintAttributes, string textValue, bool positioningAsNormalSprite = false) : base(args)
        {
            textPaintProperties = textPaintAttributes;

            spriteFontTextMetrics = GetSpriteFontTextMetrics(textValue, textPaintProperties.Fill, positioningAsNormalSprite);
        }
        public void Reset(SprArgs args, PaintAttributes textPaintAttributes, string textValue, bool positioningAsNormalSprite = false)
        {
            // Clears mask state from the previous use before the base reset and the new metrics.
            bitmapMaskPaint.Reset();
            base.Reset(args);
            textPaintProperties = textPaintAttributes;

            spriteFontTextMetrics = GetSpriteFontTextMetrics(textValue, textPaintProperties.Fill, positioningAsNormalSprite);
        }

        /// <summary>
        /// Builds a new metrics object on each call instead of reusing one.
        /// </summary>
        SpriteFontTextMetrics GetSpriteFontTextMetrics(string textValue, SKPaint textPaint, bool positioningAsNormalSprite = false)
        {
            SKRect textBounds = default(SKRect);
            textPaint.MeasureText(textValue, ref textBounds);

            // textBounds.Top is negative, so for normal positioning the offset is the ascent. For
            // example, Top = -18 gives 18, which puts the top of the glyphs at the sprite's Y
            // rather than its baseline.
            return new SpriteFontTextMetrics(textValue, positioningAsNormalSprite ? -textBounds.Top : 0, textPaint);
        }

        public override void SetDimSwitchOn(bool on, float brightness)
        {
            bitmapMaskPaint.SetDimSwitchOn(on, brightness);
            base.SetDimSwitchOn(on, brightness);
        }
        public override void SetBrightness(float brightness)
        {
            bitmapMaskPaint.Brightness = brightness;
            base.SetBrightness(brightness);
        }
        public override void SetAlpha(float alphaValue)
        {
            bitmapMaskPaint.Alpha = alphaValue;
            base.SetAlpha(alphaValue);
        }

        /// <summary>
        /// Hands over the same metrics and mask paint objects each frame, so later changes to them
        /// show in the next buffered frame.
        /// </summary>
        public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            return DrawBuffer.CreateDrawCommandSpriteFont(drawBuffer, this, spriteFontTextMetrics, bitmapMaskPaint);
        }
    }
}
