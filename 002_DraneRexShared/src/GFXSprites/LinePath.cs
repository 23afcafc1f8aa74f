/*
 * Keeps a list of vertices relative to the sprite position and turns it into an SKPath in SetPath.
 * Drawing, direct or through a draw command, uses the stroke paint if set and otherwise the fill.
 * Adding or clearing points changes only the list, so SetPath must run again before the change is
 * drawn.
 */
using SkiaSharp;
using System.Collections.Generic;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.GFXSprites
{
    public class LinePath : Sprite, ISprite
    {
        protected SKPath path;
        protected List<Vertex> lineCoordinates = new List<Vertex>();

        public LinePath(SprArgs args, PaintAttributes paintAttributes) : base(args, paintAttributes)
        {
            path = new SKPath();
        }

        //PointStrokes
        public void SetPath(List<Vertex> _lineCoordinatesList = null)
        {
            // A passed list is stored by reference, not copied. Later AddToPath or ClearPath calls
            // therefore change the caller's list.
            if (_lineCoordinatesList != null)
                lineCoordinates = _lineCoordinatesList;

            if (lineCoordinates.Count > 1)
            {
                path.Reset();
                // Every path starts at the local origin, so two vertices give two segments. With
                // fewer than two vertices the path is left empty.
                path.MoveTo(0f, 0f);
                for (int i = 0; i < lineCoordinates.Count; i++)
                {
                    Vertex v = lineCoordinates[i];
                    path.LineTo(v.X, v.Y);
                }
            }
            else
            {
                path.Reset();
            }
        }

        public void ClearPath()
        {
            lineCoordinates.Clear();
        }

        public void ResetPath()
        {
            lineCoordinates.Clear();
            SetPath(null);
        }

        /// <summary>
        /// Stores the point as an offset from the sprite position: with X = 10, x = 15 is stored as
        /// 5.
        /// </summary>
        public void AddToPath(float x, float y)
        {
            //_x, point is added to pos, anyway
            lineCoordinates.Add(new Vertex(x-X, y-Y));
        }

        public void AddGlobalPointToPath(float globalX, float globalY)
        {
            float x, y;
            // LocationLocal turns the global point into local coordinates before the same offset
            // is taken.
            this.LocationLocal(out x, out y, globalX, globalY);

            //_x, point is added to pos, anyway
            lineCoordinates.Add(new Vertex(x - X, y - Y));
        }

        public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            // Node -->  not in View

            if (this.IsVisible && PaintProperties.Stroke != null)
                return DrawBuffer.CreateDrawCommandPath(drawBuffer, this, path, PaintProperties.Stroke);
            else if (this.IsVisible && PaintProperties.Fill != null)
                return DrawBuffer.CreateDrawCommandPath(drawBuffer, this, path, PaintProperties.Fill);
            else
                return DrawBuffer.CreateDrawCommandNode(drawBuffer, this);
        }

        protected override void DrawSelf(SKCanvas canvas)
        {
            if (PaintProperties.Stroke != null)
                canvas.DrawPath(path, PaintProperties.Stroke);
            else if (PaintProperties.Fill != null)
                canvas.DrawPath(path, PaintProperties.Fill);
        }
    }
}
