/*
 * Root container sprite that draws nothing itself and emits the same plain draw-command node as
 * the base Sprite, so only its children produce visible output.
 */
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Helpers;
using SkiaSharp;

namespace DraneRex.Shared.GFXSprites
{
    class Stage : Sprite, ISprite
    {
        public Stage()
        {
        }

        protected override void DrawSelf(SKCanvas canvas)
        {
        }

        public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            return DrawBuffer.CreateDrawCommandNode(drawBuffer, this);
        }
    }
}
