/*
 * Draws one straight line between two points with a given SKPaint, as a poolable command in a
 * sprite's draw list; Reset reloads the endpoints and paint when an instance is reused.
 */
using SkiaSharp;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    class DrawCommandLine : DrawCommandAbstract, IDrawCommand
    {
        public override DrawCommandType DrawType { get { return DrawCommandType.LINE; } }
        private SKPaint paint;
        /// <summary>
        /// Endpoint coordinates, taken in whatever canvas transform is in effect when DrawSelf
        /// runs.
        /// </summary>
        private float _x0;
        private float _y0;
        private float _x1;
        private float _y1;

        public DrawCommandLine(ISprite sprite, DrawBuffer drawBuffer,
            float x0, float y0, float x1, float y1, SKPaint paint) : base(sprite, drawBuffer)
        {
            this._x0 = x0;
            this._y0 = y0;
            this._x1 = x1;
            this._y1 = y1; 
            this.paint = paint;
        }

        public DrawCommandLine Reset(ISprite sprite, DrawBuffer drawBuffer,
            float x0, float y0, float x1, float y1, SKPaint paint)
        {
            base.Reset(sprite, drawBuffer);
            this._x0 = x0;
            this._y0 = y0;
            this._x1 = x1;
            this._y1 = y1;
            this.paint = paint;
            return this;
        }

        protected override void DrawSelf(SKCanvas canvas, DrawBuffer drawBuffer)
        {
            // A command whose paint was cleared by SetAsPooled or Destroy draws nothing rather
            // than passing null to Skia.
            if(this.paint != null)
            {
                canvas.DrawLine(this._x0, this._y0, this._x1, this._y1, this.paint);
            }
        }

        public override void Destroy()
        {
            this.paint = null; 
            base.Destroy();
        }

        //Paints are disposed in draw manager cache and should not be destroyed here 
        public override void SetAsPooled()
        {
            // The endpoint fields are kept; Reset overwrites them on reuse.
            this.paint = null;
        }
    }
}
