/*
 * A rectangle sprite drawn only through a rect draw command, built from its cached size and paint
 * properties; DrawSelf draws nothing.
 */
using SkiaSharp;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.GFXSprites
{
    public class Rectangle : Sprite, ISprite
    {
        private Size2D size;

        public Rectangle(SprArgs args, PaintAttributes paintAttributes) : base(args, paintAttributes)
        {
            size = new Size2D(_w, _h);
        }

        public override void Reset(SprArgs args, PaintAttributes paintAttributes)
        {
            base.Reset(args, paintAttributes);
            // The cached size must follow the base reset; otherwise the draw command keeps the old
            // width and height.
            size.W = _w;
            size.H = _h;
        }        

        protected override void DrawSelf(SKCanvas canvas) { }

        public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            // Node -->  not in View

            if (this.IsVisible)
                return DrawBuffer.CreateDrawCommandRect(drawBuffer, this, size, PaintProperties);           
            else
                return DrawBuffer.CreateDrawCommandNode(drawBuffer, this);
        }
    }
}
