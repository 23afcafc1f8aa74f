/*
 * Draws an SKPath with a single SKPaint as a poolable command; the path and paint are only
 * referenced, and both are cleared when the command is pooled or destroyed.
 */
using SkiaSharp;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    class DrawCommandPath : DrawCommandAbstract, IDrawCommand
    {
        public override DrawCommandType DrawType { get { return DrawCommandType.PATH; } }
        private SKPaint paint;
        private SKPath path;

        public DrawCommandPath(ISprite sprite, DrawBuffer drawBuffer,
           SKPath path, SKPaint paint) : base(sprite, drawBuffer)
        {
            this.path = path;
            this.paint = paint;
        }

        public DrawCommandPath Reset(ISprite sprite, DrawBuffer drawBuffer,
        SKPath path, SKPaint paint)
        {
            base.Reset(sprite, drawBuffer);
            this.path = path;
            this.paint = paint;
            return this;
        }

        protected override void DrawSelf(SKCanvas canvas, DrawBuffer drawBuffer)
        {
            // Either reference may be null after SetAsPooled or Destroy, or if Reset was given
            // null, and then nothing is drawn.
            if (this.path != null && this.paint != null)
            {
                // The paint's style decides whether the path is filled, stroked or both.
                canvas.DrawPath(this.path, this.paint);
            }
        }

        public override void Destroy()
        {
            this.paint = null;
            this.path = null;
            base.Destroy();
        }

        //Paints are disposed in draw manager cache and should not be destroyed here 
        public override void SetAsPooled()
        {
            this.paint = null;
            this.path = null; 
        }
    }
}
