/*
 * A straight-line sprite from (X0, Y0) to (X1, Y1), drawn with the stroke paint either directly on
 * a canvas or through a line draw command.
 */
using SkiaSharp;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.GFXSprites
{
    public class LineObject : Sprite, ISprite
    {
        float _x0 { get; set; }
        float _y0 { get; set; }
        float _x1 { get; set; }
        float _y1 { get; set; }

        public float X0 { get => _x0; set => _x0 = value; }
        public float Y0 { get => _y0; set => _y0 = value; }
        public float X1 { get => _x1; set => _x1 = value; }
        public float Y1 { get => _y1; set => _y1 = value; }

        /// <summary>
        /// The base takes only the paint, so the position and both endpoints go straight into
        /// fields. A line never takes focus or touch.
        /// </summary>
        public LineObject(float X, float Y, float X0, float Y0, float X1, float Y1, PaintAttributes paintAttributes) : base(paintAttributes)
        {
            _x = X; _y = Y; _x0 = X0; _y0 = Y0; _x1 = X1; _y1 = Y1;

            _isFocus = false;
            _isTouchable = false;
        }


        protected override void DrawSelf(SKCanvas canvas)
        {
            canvas.DrawLine(_x0, _y0, _x1, _y1, PaintProperties.Stroke);
        }

        /// <summary>
        /// A hidden line yields a node command instead of a line command, so nothing is painted.
        /// </summary>
        public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            // Node -->  not in View

            if (this.IsVisible)
                return DrawBuffer.CreateDrawCommandLine(drawBuffer, this, _x0, _y0, _x1, _y1, PaintProperties.Stroke);
            else
                return DrawBuffer.CreateDrawCommandNode(drawBuffer, this);
        }
    }
}
