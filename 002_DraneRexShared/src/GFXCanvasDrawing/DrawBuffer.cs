/*
 * Declares a buffer that takes draw commands from a sprite tree, starting at the stage, and draws
 * them onto a Skia canvas; callers share its lock object and a status naming its state.
 */
using SkiaSharp;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    /// <summary>
    /// Handles the buffered output of draw commands
    /// </summary>
    public interface IDrawBuffer
    {
        void BufferDrawCommands(ISprite stage);
        void Destroy();
        void Draw(SKCanvas canvas);
        object BufferLock { get; set; }
        BufferDrawStatus DrawStatus { get; set; }
        int Id { get; set; }
    }

    public enum BufferDrawStatus
    {
        DRAWING,
        BUFFERED,
        BUFFERING,
        FREE,
    }
}
