/*
 * Draws a rectangle of a given width and height at the canvas origin, filling and then stroking it
 * with the optional paints of a PaintAttributes, as a poolable command.
 */
using SkiaSharp;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    class DrawCommandRect : DrawCommandAbstract, IDrawCommand
    {
        public override DrawCommandType DrawType { get { return DrawCommandType.RECT; } }
        /// <summary>
        /// Only W and H are used; the rectangle always starts at 0,0 in the current canvas space.
        /// </summary>
        private GFXGameEngine.Size2D rect;
        private GFXGameEngine.PaintAttributes paintProperties;

        public DrawCommandRect(ISprite sprite, DrawBuffer drawBuffer,
            GFXGameEngine.Size2D rect, GFXGameEngine.PaintAttributes paintProperties) : base(sprite, drawBuffer)
        {
            this.rect = rect;
            this.paintProperties = paintProperties;
        }

        public DrawCommandRect Reset(ISprite sprite, DrawBuffer drawBuffer,
            GFXGameEngine.Size2D rect, GFXGameEngine.PaintAttributes paintProperties)
        {
            base.Reset(sprite, drawBuffer);
            this.rect = rect;
            this.paintProperties = paintProperties;
            return this;
        }

        protected override void DrawSelf(SKCanvas canvas, DrawBuffer drawBuffer)
        {
            if (this.paintProperties != null)
            {
                // Fill is drawn before stroke so the outline lies on top; with W 40 and H 10 both
                // calls cover 0,0 to 40,10, and the stroke is centred on that edge.
                if (this.paintProperties.Fill != null)
                {
                    canvas.DrawRect(0, 0, this.rect.W, this.rect.H, this.paintProperties.Fill);
                }
                if (this.paintProperties.Stroke != null)
                {
                    canvas.DrawRect(0, 0, this.rect.W, this.rect.H, this.paintProperties.Stroke);
                }
            }
        }

        public override void Destroy()
        {
            this.paintProperties = null;
            base.Destroy();
        }

        //Paints are disposed in draw manager cache and should not be destroyed here 
        public override void SetAsPooled()
        {
            // Only the paint bundle is cleared; rect keeps its last size until Reset.
            this.paintProperties = null;
        }
    }
}
