using SkiaSharp;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    /// <summary>
    /// What SpriteFont needs to draw one text: the string, its vertical offset and its paint.
    /// </summary>
    public class SpriteFontTextMetrics
    {
        public string TextValue;
        public float OffsetY;
        public SKPaint TextPaint;

        public SpriteFontTextMetrics(string textValue, float offsetY, SKPaint textPaint)
        {
            TextValue = textValue;
            OffsetY = offsetY;
            TextPaint = textPaint;
        }
    }

    public static class SpriteFont
    {
        /// <summary>
        /// Draws the text at the origin, moved down by OffsetY. A mask paint, when given, lays its
        /// alpha and brightness filter over the text.
        /// </summary>
        public static void DrawText(SKCanvas canvas, SpriteFontTextMetrics metrics, BitmapMaskPaint alphaPaint)
        {
            if (alphaPaint != null)
                canvas.SaveLayer(alphaPaint);

            canvas.DrawText(metrics.TextValue, 0, metrics.OffsetY, metrics.TextPaint);

            if (alphaPaint != null)
                canvas.Restore();
        }
    }
}
