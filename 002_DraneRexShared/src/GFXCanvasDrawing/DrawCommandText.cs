/*
 * Draws a string at the canvas origin with the optional fill and stroke paints of a
 * PaintAttributes, as a poolable command.
 */
using SkiaSharp;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    class DrawCommandText : DrawCommandAbstract, IDrawCommand
    {
        public override DrawCommandType DrawType { get { return DrawCommandType.TEXT; } }
        private string _text;
        private GFXGameEngine.PaintAttributes paintProperties;

        public DrawCommandText(ISprite sprite, DrawBuffer drawBuffer,
            string text, GFXGameEngine.PaintAttributes paintProperties) : base(sprite, drawBuffer)
        {
            this._text = text;
            this.paintProperties = paintProperties;
        }

        public DrawCommandText Reset(ISprite sprite, DrawBuffer drawBuffer,
        string text, GFXGameEngine.PaintAttributes paintProperties)
        {
            base.Reset(sprite, drawBuffer);
            this._text = text;
            this.paintProperties = paintProperties;
            return this;
        }

        protected override void DrawSelf(SKCanvas canvas, DrawBuffer drawBuffer)
        {
            if (this.paintProperties != null)
            {
                // A y of 0 is the text baseline in Skia, so glyphs rise into negative y; fill is
                // drawn first and the stroke goes over it.
                if (this.paintProperties.Fill != null)
                {
                    canvas.DrawText(this._text, 0, 0, this.paintProperties.Fill);
                }
                if (this.paintProperties.Stroke != null)
                {
                    canvas.DrawText(this._text, 0, 0, this.paintProperties.Stroke);
                }
            }
        }

        /// <summary>
        /// Unlike the other commands, pooling keeps _text and paintProperties; Reset overwrites
        /// both when the instance is reused.
        /// </summary>
        public override void SetAsPooled()
        {
        }

        /// <summary>
        /// References are kept; only the base Destroy runs.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }
    }
}
