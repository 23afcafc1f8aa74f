/*
 * Narrows the canvas clip to a path as one command in a sprite's draw list, with the same pooled
 * Reset and SetAsPooled cycle as the other draw commands.
 */
using SkiaSharp;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    class DrawCommandClip : DrawCommandAbstract, IDrawCommand
    {
        public override DrawCommandType DrawType { get { return DrawCommandType.CLIP; } }

        private SKPath ClipPath;

        public DrawCommandClip(ISprite sprite, DrawBuffer drawBuffer, SKPath rect) : base(sprite, drawBuffer)
        {
            this.ClipPath = rect;
        }

        public DrawCommandClip Reset(ISprite sprite, DrawBuffer drawBuffer, SKPath rect)
        {
            base.Reset(sprite, drawBuffer);
            this.ClipPath = rect;

            return this;
        }

        protected override void DrawSelf(SKCanvas canvas, DrawBuffer drawBuffer)
        {
            if(this.ClipPath != null)
            {
                // Intersect lets the clip only shrink to the overlap of the current clip and the
                // path; the final true turns on antialiasing of the clip edge.
                canvas.ClipPath(this.ClipPath, SKClipOperation.Intersect, true);
            }
        }

        public override void Destroy()
        {
            this.ClipPath = null;
            base.Destroy();
        }

        public override void SetAsPooled()
        {
            this.ClipPath = null;
        }
    }
}
