/*
 * A sprite that shows a string as a rendered text bitmap. On construction or reset it measures the
 * text with the fill paint, shrinks the font if the text is wider than an optional maximum, writes
 * the measured width and height into the sprite arguments, and only then applies those arguments.
 * It keeps one metrics object and one mask paint across resets. Alpha, brightness and dimming go
 * to that mask paint, which is passed to the draw command along with the metrics.
 */
using System;
using SkiaSharp;
using DraneRex.Shared.GFXEngine;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.GFXSprites
{
    public class TextRenderedAsBitmap : Sprite, ISprite
    {
        RenderedTextMetrics renderedTextMetrics;

        public PaintAttributes TextPaintProperties;
        /// <summary>
        /// Last measured bounds of the text relative to its baseline; BaseLine reads it, so it must
        /// be current after each measure.
        /// </summary>
        SKRect textBounds;
        public float BaseLine
        {
            get
            {
                // textBounds.Bottom is the descent below the baseline, so the baseline sits that
                // far above the sprite's bottom edge.
                if (yZeroIsTop)
                {
                    //for text rendering stage using bitmap y=zero is at top-left for bitmaps
                    return Bottom - textBounds.Bottom; //y is bottom
                }
                else
                {
                    return Y; //y is baseline
                }
            }
        }
        /// <summary>
        /// Stays false unless the maxWidth constructor or Reset sets it; the other Reset keeps the
        /// value the instance already had.
        /// </summary>
        bool yZeroIsTop;

        /// <summary>
        /// Receives alpha, brightness and dimming and is handed to every draw command, so one
        /// object carries the look across frames.
        /// </summary>
        BitmapMaskPaint bitmapMaskPaint = new BitmapMaskPaint();

        public float ScaleDueToMaxWidth = 1.0f;

        public TextRenderedAsBitmap(SprArgs args, PaintAttributes textPaintAttributes, string textValue, bool bitmapIsCachedmediumTerm = false)
        {
            TextPaintProperties = textPaintAttributes;
            // Passes -1 for maxWidth, so the text is never shrunk.
            renderedTextMetrics = GetRenderedTextMetrics(args, textValue, TextPaintProperties, -1, yZeroIsTop, bitmapIsCachedmediumTerm);
            ScaleDueToMaxWidth = renderedTextMetrics.ScaleDueToMaxWidth;

            // Must come after the metrics step, which has just set args.W and args.H from the
            // text.
            SetValues(args);
        }
        public void Reset(SprArgs args, PaintAttributes textPaintAttributes, string textValue, bool bitmapIsCachedmediumTerm = false)
        {
            IsVisible = true;
            ScaleDueToMaxWidth = 1.0f;
            // Clears alpha and dimming left from the instance's previous use.
            bitmapMaskPaint.Reset();
            TextPaintProperties = textPaintAttributes;
            renderedTextMetrics = GetRenderedTextMetrics(args, textValue, TextPaintProperties, -1, yZeroIsTop, bitmapIsCachedmediumTerm);
            ScaleDueToMaxWidth = renderedTextMetrics.ScaleDueToMaxWidth;
            // Runs last so the base reset sees the width and height measured from the new text.
            base.Reset(args);
        }
        public TextRenderedAsBitmap(SprArgs args, PaintAttributes textPaintAttributes, string textValue, float maxWidth, bool yZeroIsTop = false)
        {
            TextPaintProperties = textPaintAttributes;
            this.yZeroIsTop = yZeroIsTop;
            renderedTextMetrics = GetRenderedTextMetrics(args, textValue, TextPaintProperties, maxWidth, yZeroIsTop);
            ScaleDueToMaxWidth = renderedTextMetrics.ScaleDueToMaxWidth;

            SetValues(args);
        }
        public void Reset(SprArgs args, PaintAttributes textPaintAttributes, string textValue, float maxWidth, bool yZeroIsTop = false)
        {
            IsVisible = true;
            ScaleDueToMaxWidth = 1.0f;
            this.yZeroIsTop = yZeroIsTop;
            bitmapMaskPaint.Reset();
            TextPaintProperties = textPaintAttributes;
            renderedTextMetrics = GetRenderedTextMetrics(args, textValue, TextPaintProperties, maxWidth, yZeroIsTop);
            ScaleDueToMaxWidth = renderedTextMetrics.ScaleDueToMaxWidth;
            base.Reset(args);
        }

        /// <summary>
        /// Measures the text and fits it to maxWidth, with -1 meaning no limit. Example: a bound
        /// width of 200 with maxWidth 150 gives a scale of 0.75. The fill paint's TextSize is
        /// multiplied by that scale in place, so the caller's paint is changed, and the text is
        /// measured again. The metrics object is reused through Reset when one already exists.
        /// </summary>
        RenderedTextMetrics GetRenderedTextMetrics(SprArgs args, string textValue, PaintAttributes textPaint, float maxWidth, bool yZeroIsTop, bool isCachedMediumTerm = false)
        {
            textPaint.Fill.MeasureText(textValue, ref textBounds);

            float scaleDueToMaxWidth = 1.0f;
            if (maxWidth != -1 && textBounds.Width > maxWidth)
            {
                scaleDueToMaxWidth = maxWidth / textBounds.Width;
                textPaint.Fill.TextSize *= scaleDueToMaxWidth;
                textPaint.Fill.MeasureText(textValue, ref textBounds);
            }

            // Width is the rounded-up advance width, while height is the ink-bound height.
            args.W = (float)Math.Ceiling(textPaint.Fill.MeasureText(textValue));
            args.H = textBounds.Height;
            if (renderedTextMetrics != null)
            {
                // textBounds.Top is negative, above the baseline; the second offset is 0 when y
                // zero is at the top.
                renderedTextMetrics.Reset(textValue, (int)args.W, (int)args.H, textBounds.Top, yZeroIsTop ? 0 : textBounds.Top, scaleDueToMaxWidth, textPaint, isCachedMediumTerm);
            }
            else
            {
                renderedTextMetrics = new RenderedTextMetrics(textValue, (int)args.W, (int)args.H, textBounds.Top, yZeroIsTop ? 0 : textBounds.Top, scaleDueToMaxWidth, textPaint, isCachedMediumTerm);
            }

            return renderedTextMetrics;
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

        public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            return DrawBuffer.CreateDrawCommandRenderedText(drawBuffer, this, renderedTextMetrics, bitmapMaskPaint);
        }
    }
}
