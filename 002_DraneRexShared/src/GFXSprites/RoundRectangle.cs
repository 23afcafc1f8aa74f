/*
 * Defines a sprite that paints a filled rounded rectangle in its own local space, with its
 * top-left corner at the origin. The shape is built from the base-class size and radius when the
 * sprite is constructed and again on Reset. It can either paint itself directly or emit a
 * round-rect draw command.
 */
using SkiaSharp;

using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.GFXSprites
{
    /// <summary>
    /// RoundRectangle.
    /// </summary>
    #nullable enable
    public class RoundRectangle : Sprite, ISprite
    {
        // Context platform drawing objects
        
        private SKRoundRect roundRect;

        private SKRect destRect;

        public RoundRectangle(SprArgs args, PaintAttributes paintAttributes) : base(args, paintAttributes)
        {
            // The base constructor has already run here, so _w and _h are read after it; for
            // example, _w = 100 and _h = 40 give the rect (0,0)-(100,40).
            destRect = new SKRect(0, 0, _w, _h); 
            roundRect = new SKRoundRect(destRect, _radius, _radius);
        }

        public override void Reset(SprArgs args, PaintAttributes paintAttributes)
        {
            // The base reset runs first, so the rect below is rebuilt from whatever _w, _h and
            // _radius hold after it.
            base.Reset(args, paintAttributes);
            this.destRect.Left = 0;
            this.destRect.Top = 0;
            this.destRect.Right = _w;
            this.destRect.Bottom = _h;

            // Updating destRect's fields does not reshape roundRect, which is built from a copy of
            // the rect struct, so a new one is created.
            this.roundRect = new SKRoundRect(destRect, _radius, _radius);
        }

        // painting method
        protected override void DrawSelf(SKCanvas canvas)
        {
            canvas.DrawRoundRect(roundRect, PaintProperties.Fill);
        }

        public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            // When the sprite is hidden or has no shape, it falls through to a plain node command,
            // so nothing is painted for it.
            if ((this.roundRect != null) && IsVisible)
            {
                return DrawBuffer.CreateDrawCommandRoundRect(drawBuffer, this, this.roundRect, this.PaintProperties);
            }
            return DrawBuffer.CreateDrawCommandNode(drawBuffer, this);
        }
    }
}
