/*
 * Sprite that shows one string and sizes itself by measuring the text with the fill paint. Text is
 * drawn at the local origin, which is the baseline, so Top and Bottom come from the measured glyph
 * bounds around Y rather than from H and AnchorY. Changing TextValue re-measures W and H, and the
 * draw command carries the text together with its paint.
 */
using System;
using SkiaSharp;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.Helpers;

namespace DraneRex.Shared.GFXSprites
{
    public class TextObject : Sprite, ISprite
    {
        string _textValue = string.Empty;

        /// <summary>
        /// bounds.Top is normally negative because it lies above the baseline: with Y 100 and
        /// bounds.Top -20, Top is 80.
        /// </summary>
        public override float Top
        {
            get => _y + bounds.Top;
            set => _y = value - bounds.Top;
        }

        public override float Bottom
        {
            get => bounds.Bottom + _y;
            set => _y = value - bounds.Bottom;
        }


        public string TextValue
        {
            get => _textValue;
            set
            {
                _textValue = value;
                SetDimensions();
            }
        }

        SKRect bounds;


        /// <summary>
        /// Measures before applying args and writes the measured W and H into the caller's args, so
        /// SetValues keeps the measured size in place of any size passed in.
        /// </summary>
        public TextObject(SprArgs args, PaintAttributes paintAttributes, string textValue) : base(paintAttributes)
        {
            TextValue = textValue;
            SetDimensions();
            args.W = this.W;
            args.H = this.H;
            SetValues(args);
        }


        public void Reset(SprArgs args, PaintAttributes paintAttributes, string textValue)
        {
            base.Reset(paintAttributes);
            TextValue = textValue;
            SetDimensions();
            args.W = this.W;
            args.H = this.H;
            SetValues(args);
        }


        /// <summary>
        /// Leaves W and H unchanged when there is no fill paint or no text. W rounds the right
        /// edge, measured from the origin, up to a whole number, so 57.3 becomes 58.
        /// </summary>
        public void SetDimensions()
        {
            if (PaintProperties.Fill != null && TextValue != null && TextValue.Length > 0)
            {
                PaintProperties.Fill.MeasureText(TextValue, ref bounds);

                W = (float)Math.Ceiling(bounds.Right);
                H = bounds.Height;
            }
        }


        protected override void DrawSelf(SKCanvas canvas)
        {
            if (PaintProperties != null)
            {
                // The fill is drawn before the stroke, so an outline is painted over the fill.
                if (PaintProperties.Fill != null)
                    canvas.DrawText(_textValue, 0, 0, PaintProperties.Fill);

                if (PaintProperties.Stroke != null )
                    canvas.DrawText(_textValue, 0, 0, PaintProperties.Stroke);
            }
        }


        public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            // Hidden or null text falls back to a plain node, so the child commands still have a
            // parent node to attach to.
            if (_textValue != null && IsVisible == true)
            {
                return DrawBuffer.CreateDrawCommandText(drawBuffer, this, _textValue, PaintProperties);
            }
            else
            {
                return DrawBuffer.CreateDrawCommandNode(drawBuffer, this);
            }
        }
    }
}
