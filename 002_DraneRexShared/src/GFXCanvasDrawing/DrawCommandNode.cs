/*
 * A draw command of type NODE that draws nothing itself, because its DrawSelf is empty, so any
 * output comes only from the shared base class logic.
 */
using SkiaSharp;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    internal class DrawCommandNode : DrawCommandAbstract, IDrawCommand
    {
        public override DrawCommandType DrawType => DrawCommandType.NODE;

        public DrawCommandNode(ISprite sprite, DrawBuffer drawBuffer) : base(sprite, drawBuffer)
        {

        }

        /// <summary>
        /// Returns this, so a caller can reinitialise an existing instance and use it in the same
        /// expression.
        /// </summary>
        public DrawCommandNode Reset(ISprite sprite, DrawBuffer drawBuffer)
        {
            base.Reset(sprite, drawBuffer);
            return this;
        }

        protected override void DrawSelf(SKCanvas canvas, DrawBuffer drawBuffer)
        {
            // do nothing
        }
    }
}
