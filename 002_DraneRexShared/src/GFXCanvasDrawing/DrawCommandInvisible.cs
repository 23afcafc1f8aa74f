/*
 * Implements IDrawCommand directly, without DrawCommandAbstract, as a command that does nothing:
 * drawing, pooling, adding children and destroying all return at once.
 */
using System.Collections.Generic;
using SkiaSharp;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    class DrawCommandInvisible : IDrawCommand
    {
        public DrawCommandType DrawType { get { return DrawCommandType.INVISIBLE; } }
        /// <summary>
        /// Starts empty and stays empty, since AddChildDrawCommand ignores its argument.
        /// </summary>
        public List<IDrawCommand> Children { get; set; } = new List<IDrawCommand>();

        public DrawCommandInvisible()
        {
        }

        public DrawCommandInvisible Reset()
        {
            return this;
        }

        protected void DrawSelf(SKCanvas canvas, DrawBuffer drawBuffer)
        {
            return;
        }

        public void Draw(SKCanvas canvas, DrawBuffer drawBuffer)
        {
            return;
        }

        public void SetAsPooled()
        {
            return;
        }

        public void AddChildDrawCommand(IDrawCommand drawCommand)
        {
            return;
        }

        public void Destroy()
        {
            return;
        }
    }
}
