/*
 * Defines a sprite that clips instead of painting, restricting later drawing to a rounded
 * rectangle. It is placed at the X and Y from its arguments, not at the origin. The constructor
 * and Reset rebuild the rect, then the round rect, then the path, in that order. DrawSelf and the
 * draw command both use that path.
 */
using SkiaSharp;

using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.GFXSprites
{
    /// <summary>
    /// RoundRectangleClip.
    /// </summary>
    #nullable enable
    public class RoundRectangleClip : Sprite, ISprite
    {
        private SKRoundRect? roundRect;

        private SKRect destRect;

        private SKPath path = new SKPath();

        public RoundRectangleClip(SprArgs clipArgs)
        {
            // The radius is copied straight from the arguments, because this constructor does not
            // pass them to a base constructor.
            _radius = clipArgs.Radius;
            // Right and bottom are offsets from X and Y; for example, X=10, Y=20, W=100, H=50 give
            // (10,20)-(110,70).
            this.destRect = new SKRect(clipArgs.X, clipArgs.Y, clipArgs.X + clipArgs.W, clipArgs.Y + clipArgs.H);
            this.roundRect = new SKRoundRect(destRect,_radius, _radius);
            // This must follow the roundRect assignment, because _SetPath reads it.
            this._SetPath();
        }

        public override void Reset(SprArgs clipArgs)
        {
            base.Reset();
            this.destRect.Left = clipArgs.X;
            this.destRect.Top = clipArgs.Y;
            this.destRect.Right = clipArgs.X + clipArgs.W;
            this.destRect.Bottom = clipArgs.Y + clipArgs.H;
            _radius = clipArgs.Radius;
            this.roundRect = new SKRoundRect(destRect, _radius, _radius);
            this._SetPath();
        }

        private void _SetPath()
        {
            // Clearing the path first stops each Reset from adding another contour to the old
            // outline.
            path.Reset();
            path.AddRoundRect(roundRect, SKPathDirection.Clockwise);
        }

        // painting method
        protected override void DrawSelf(SKCanvas canvas)
        {
            if(path != null)
            {
                // The clip is intersected with the current clip and antialiased, and it stays on
                // the canvas after this method returns.
                canvas.ClipPath(path, SKClipOperation.Intersect, true);
            }

        }

        public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            if (path != null)
            {
                return DrawBuffer.CreateDrawCommandClip(drawBuffer, this, this.path);
            }
            return DrawBuffer.CreateDrawCommandNode(drawBuffer, this);
        }

    }
}
