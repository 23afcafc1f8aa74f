/*
 * Declares draw commands as a tree: each has a type tag and child commands added through
 * AddChildDrawCommand. Draw renders onto a Skia canvas with the concrete DrawBuffer passed in, and
 * SetAsPooled and Destroy are also exposed.
 */
using SkiaSharp;
using System.Collections.Generic;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    public interface IDrawCommand
    {
        List<IDrawCommand> Children { get; set; }

        DrawCommandType DrawType { get; }

        void AddChildDrawCommand(IDrawCommand drawCommand);
        void Destroy();
        void Draw(SKCanvas canvas, DrawBuffer drawBuffer);

        void SetAsPooled();
    }

    #region [ ENUMS ]

    public enum DrawCommandType
    {
        BITMAP,
        RENDERED_TEXT,
        SPRITE_FONT,
        NODE,
        LINE,
        PATH,
        RECT,
        ROUND_RECT,
        TEXT,
        CLIP,
        INVISIBLE
    }
    #endregion
}
