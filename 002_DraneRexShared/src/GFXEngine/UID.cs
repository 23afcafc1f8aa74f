/*
 * Gives value-based keys for cached bitmaps and text, plus a helper for text height. Two UID
 * objects with equal size, text and color count as the same key under the comparer, and the
 * comparer is used by the bitmap cache and the used-bitmap sets.
 */
using System.Collections.Concurrent;
using SkiaSharp;

namespace DraneRex.Shared.GFXEngine
{
    public static class SkiaHelper
    {
        /// <summary>
        /// Returns the height of the ink bounds of the text, which can differ from the font's line
        /// height.
        /// </summary>
        public static float GetTextHeight(this SKPaint font, string text)
        {
            var bounds = default(SKRect);
            font.MeasureText(text, ref bounds);

            return bounds.Height;
        }
    }

    public class UIDEqualityComparer : System.Collections.Generic.IEqualityComparer<UID>
    {
        public bool Equals(UID x, UID y)
        {
            // Compares all four fields, so keys with the same text but a different size or color
            // stay separate.
            return x.W == y.W && x.H == y.H && x.Text == y.Text && x.Color == y.Color;
        }

        public int GetHashCode(UID x)
        {
            // Equal keys give equal sums; a null Color adds 0, since a nullable with no value
            // hashes to 0.
            return (x.W.GetHashCode() + x.H.GetHashCode() + x.Text.GetHashCode() + x.Color.GetHashCode());
        }
    }

    public class UID
    {
        public int W;
        public int H;
        public string Text;
        public SKColor? Color;

        public UID(int w, int h, string text, SKColor? color = null)
        {
            W = w;
            H = h;
            Text = text;
            Color = color;
        }
        /// <summary>
        /// Overwrites all four fields and returns the same object, so a key can be reused in an
        /// expression.
        /// </summary>
        public UID Reset(int w, int h, string text, SKColor? color = null)
        {
            W = w;
            H = h;
            Text = text;
            Color = color;
            return this;
        }
    }
}
