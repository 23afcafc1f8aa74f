/*
 * Defines a sprite that outlines a rounded rectangle using the stroke paint. Its shape is anchored
 * at the origin and sized from the base-class width, height and radius.
 */
using SkiaSharp;

using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.GFXSprites
{
    /// <summary>
    /// Rect Frame
    /// </summary>
    #nullable enable
    public class RoundRectangleFrame : Sprite, ISprite
    {
        
        private SKRoundRect roundRect;

        private SKRect destRect;

        public RoundRectangleFrame(SprArgs args, PaintAttributes paintAttributes) : base(args, paintAttributes)
        {
            destRect = new SKRect(0, 0, _w, _h);

            // The shape is built only in the constructor, so later changes to _w, _h or _radius do
            // not reshape it.
            roundRect = new SKRoundRect(destRect, this._radius, this._radius);

           
        }

        // painting method
        
        protected override void DrawSelf(SKCanvas canvas)
        {
            // The stroke paint is used rather than the fill, so only the outline is drawn.
            canvas.DrawRoundRect(roundRect, PaintProperties.Stroke);
        }

        public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            if ((this.roundRect != null) && IsVisible)
            {
                return DrawBuffer.CreateDrawCommandRoundRect(drawBuffer, this, this.roundRect, this.PaintProperties);
            }
            return DrawBuffer.CreateDrawCommandNode(drawBuffer, this);
        }
    }
}
