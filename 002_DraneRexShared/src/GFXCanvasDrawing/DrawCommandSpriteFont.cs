/*
 * Draws text through SpriteFont.DrawText from precomputed SpriteFontTextMetrics, optionally with a
 * mask paint, as a poolable command in a sprite's draw list.
 */
using SkiaSharp;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    class DrawCommandSpriteFont : DrawCommandAbstract, IDrawCommand
    {
        public override DrawCommandType DrawType { get { return DrawCommandType.SPRITE_FONT; } }
        private BitmapMaskPaint alphaPaint;
        private SpriteFontTextMetrics spriteFontMetrics;

        public DrawCommandSpriteFont(ISprite sprite, DrawBuffer drawBuffer,
             SpriteFontTextMetrics spriteFontMetrics,
            BitmapMaskPaint alphaPaint = null) : base(sprite, drawBuffer)
        {
            // Both references are only stored here; laying out and drawing the text is left to
            // SpriteFont.DrawText when the command is drawn.
            this.alphaPaint = alphaPaint;
            this.spriteFontMetrics = spriteFontMetrics;
        }

        public DrawCommandSpriteFont Reset(ISprite sprite, DrawBuffer drawBuffer,
            SpriteFontTextMetrics spriteFontMetrics,
        BitmapMaskPaint alphaPaint = null)
        {
            base.Reset(sprite, drawBuffer);
            this.alphaPaint = alphaPaint;
            this.spriteFontMetrics = spriteFontMetrics;
            return this;
        }

        protected override void DrawSelf(SKCanvas canvas, DrawBuffer drawBuffer)
        {
            // A command whose metrics were cleared by SetAsPooled or Destroy draws nothing; a null
            // alphaPaint is still passed on.
            if (spriteFontMetrics != null)
            {
                SpriteFont.DrawText(canvas, this.spriteFontMetrics, this.alphaPaint);
            }
        }

        //BitmapMaskPaint belong to sprite and should not be disposed here
        public override void SetAsPooled()
        {
            // Clears the metrics as well as the paint, so a pooled instance draws nothing until
            // Reset.
            this.alphaPaint = null;
            this.spriteFontMetrics = null;
        }

        public override void Destroy()
        {
            this.alphaPaint = null;
            this.spriteFontMetrics = null;
            base.Destroy();
        }
    }
}
