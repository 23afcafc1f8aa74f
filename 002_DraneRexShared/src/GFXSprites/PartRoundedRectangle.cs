/*
 * An outline of _w by _h whose corners are rounded by args.Radius only where their flag is set.
 * The path is built once, in the constructor.
 */
using System;
using SkiaSharp;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.GFXSprites
{
    public class PartRoundedRectangle : LinePath, ISprite
    {
        public PartRoundedRectangle(SprArgs args, PaintAttributes paintAttributes, Boolean topLeft, Boolean topRight, Boolean bottomLeft, Boolean bottomRight) : base(args, paintAttributes)
        {
            path.MoveTo(0f, _h * 0.5f);

            // A radius of 0 makes ArcTo meet the corner at a sharp angle.
            path.ArcTo(0f, 0f, _w * 0.5f, 0f, topLeft ? args.Radius : 0f);
            path.ArcTo(_w, 0f, _w, _h * 0.5f, topRight ? args.Radius : 0f);
            path.ArcTo(_w, _h, _w * 0.5f, _h, bottomRight ? args.Radius : 0f);
            path.ArcTo(0f, _h , 0f, _h * 0.5f, bottomLeft ? args.Radius : 0f);
            path.Close();
        }
    }
}
