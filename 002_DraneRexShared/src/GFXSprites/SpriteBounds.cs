/*
 * Holds a sprite's global rectangle and its accumulated scale, as produced by Sprite.GlobalBounds;
 * width, height and midpoints are derived from the edges on each read.
 */
namespace DraneRex.Shared.GFXSprites
{
    public class SpriteBounds
    {
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
        public float Scale { get; set; }

        public SpriteBounds(float left, float top, float right, float bottom, float scale)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            Scale = scale;
        }

        public float W => Right - Left;
        public float H => Bottom - Top;
        public float MidY => Top + 0.5f * H;
        public float MidX => Left + 0.5f * W;

        /// <summary>
        /// Returns the point at a fraction across the width: with Left 10 and Right 30, an anchor
        /// of 0.25 gives 15, and 0.5 equals MidX.
        /// </summary>
        public float GetX(float anchorX)
        {
            return Left + (Right - Left) * anchorX;
        }

        public float GetY(float anchorY)
        {
            return Top + (Bottom - Top) * anchorY;
        }
    }
}
