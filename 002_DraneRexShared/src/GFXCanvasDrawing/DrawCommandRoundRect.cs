/*
 * Draws a rounded rectangle described by an SKRoundRect with the optional fill and stroke paints
 * of a PaintAttributes, as a poolable command whose references are cleared on pooling or
 * destruction.
 */
using SkiaSharp;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    class DrawCommandRoundRect : DrawCommandAbstract, IDrawCommand
    {
        public override DrawCommandType DrawType { get { return DrawCommandType.ROUND_RECT; } }

        private SKRoundRect roundRect;
        private GFXGameEngine.PaintAttributes paintProperties;

        public DrawCommandRoundRect(ISprite sprite, DrawBuffer drawBuffer,
            SKRoundRect rect, GFXGameEngine.PaintAttributes paintProperties) : base(sprite, drawBuffer)
        {
            this.roundRect = rect;
            this.paintProperties = paintProperties;
        }

        public DrawCommandRoundRect Reset(ISprite sprite, DrawBuffer drawBuffer,
            SKRoundRect rect, GFXGameEngine.PaintAttributes paintProperties)
        {
            base.Reset(sprite, drawBuffer);
            // The SKRoundRect is kept by reference, so later changes to that object show up in the
            // next draw.
            this.roundRect = rect;
            this.paintProperties = paintProperties;

            return this;
        }

        protected override void DrawSelf(SKCanvas canvas, DrawBuffer drawBuffer)
        {
            // Both the shape and the paint bundle are needed; a command with either one null, as
            // after SetAsPooled, draws nothing.
            if(this.paintProperties != null && this.roundRect != null)
            {
                // Fill comes before stroke, so the outline is drawn over the filled area; either
                // paint may be absent on its own.
                if (this.paintProperties.Fill != null)
                {
                    canvas.DrawRoundRect(this.roundRect, this.paintProperties.Fill);
                }

                if (this.paintProperties.Stroke != null)
                {
                    canvas.DrawRoundRect(this.roundRect, this.paintProperties.Stroke);
                }
            }
        }

        public override void Destroy()
        {
            this.paintProperties = null;
            this.roundRect = null;
            base.Destroy();
        }

        //Paints are disposed in draw manager cache and should not be destroyed here 
        public override void SetAsPooled()
        {
            this.paintProperties = null;
            this.roundRect = null;
        }
    }
}
