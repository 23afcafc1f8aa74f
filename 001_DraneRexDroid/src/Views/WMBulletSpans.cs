using Android.App;
using Android.Graphics;
using Android.Text.Style;
using ICharSequence = Java.Lang.ICharSequence;

namespace DraneRex.Droid.Views
{
    /// <summary>
    /// A round bullet in the leading margin of the paragraph where the span starts, like Android's
    /// BulletSpan, but with a radius and gap scaled by the text size multiplier and a vertical
    /// offset, on every API level (BulletSpan takes a radius only from API 28).
    /// </summary>
    public class WMBulletSpanCompat : LeadingMarginSpanStandard
    {
        /// <summary>
        /// BulletSpan's standard radius, in dp.
        /// </summary>
        private const float StandardBulletRadiusDp = 4f;

        private readonly int gapWidth;
        private readonly int yOffset;
        private readonly int offsetY;
        private readonly Color color;
        private readonly float bulletRadius;

        public WMBulletSpanCompat(int gapWidth, int yOffset, Color color, int offsetY, float textSizeMultiplier) : base(0)
        {
            this.gapWidth = (int)(gapWidth * textSizeMultiplier);
            this.yOffset = yOffset;
            this.offsetY = offsetY;
            this.color = color;
            bulletRadius = StandardBulletRadiusDp * Application.Context.Resources.DisplayMetrics.Density * textSizeMultiplier;
        }

        public override int GetLeadingMargin(bool first)
        {
            return (int)(2 * bulletRadius) + gapWidth;
        }

        public override void DrawLeadingMargin(Canvas c, Paint p, int x, int dir, int top, int baseline, int bottom,
            ICharSequence text, int start, int end, bool first, Android.Text.Layout layout)
        {
            // Only the first line of the paragraph the span starts on gets the bullet.
            if (!first || new Android.Text.SpannableString(text).GetSpanStart(this) != start)
            {
                return;
            }

            // The bullet sits centred on the line, moved down by both offsets.
            float centreX = x + dir * bulletRadius;
            float centreY = (top + bottom) * 0.5f + yOffset + offsetY;

            Color oldColor = p.Color;
            p.Color = color;
            c.DrawRoundRect(new RectF(centreX - bulletRadius, centreY - bulletRadius, centreX + bulletRadius, centreY + bulletRadius),
                bulletRadius, bulletRadius, p);
            p.Color = oldColor;
        }
    }

    /// <summary>
    /// A picture bullet in the leading margin of the paragraph where the span starts. The picture is
    /// height times the text size multiplier tall, keeps its aspect ratio, sits on the first line's
    /// baseline moved down by yOffset, and is tinted with the colour when one is given. offsetX
    /// moves only the picture, not the text: a negative offset draws it left of the margin.
    /// </summary>
    public class WMImageBulletSpan : LeadingMarginSpanStandard
    {
        private readonly Bitmap bitmap;
        private readonly int yOffset;
        private readonly int gap;
        private readonly int imageHeight;
        private readonly int imageWidth;
        private readonly int offsetX;
        private readonly Paint filterPaint;

        public WMImageBulletSpan(Bitmap bitmap, int yOffset, int gap, int height, float textSizeMultiplier, Color? color)
            : this(bitmap, yOffset, gap, height, textSizeMultiplier, color, 0)
        {
        }

        public WMImageBulletSpan(Bitmap bitmap, int yOffset, int gap, int height, float textSizeMultiplier, Color? color, int offsetX) : base(0)
        {
            this.bitmap = bitmap;
            this.yOffset = yOffset;
            this.gap = gap;
            this.offsetX = offsetX;
            imageHeight = (int)(height * textSizeMultiplier);
            imageWidth = imageHeight * bitmap.Width / bitmap.Height;
            if (color != null)
            {
                filterPaint = new Paint();
                filterPaint.SetColorFilter(new LightingColorFilter(color.Value, 1));
            }
        }

        public override int GetLeadingMargin(bool first)
        {
            return imageWidth + gap;
        }

        public override void DrawLeadingMargin(Canvas c, Paint p, int x, int dir, int top, int baseline, int bottom,
            ICharSequence text, int start, int end, bool first, Android.Text.Layout layout)
        {
            if (!first || new Android.Text.SpannableString(text).GetSpanStart(this) != start)
            {
                return;
            }

            int left = dir > 0 ? x + offsetX : x - imageWidth - offsetX;
            int imageBottom = baseline + yOffset;
            c.DrawBitmap(bitmap, null, new Rect(left, imageBottom - imageHeight, left + imageWidth, imageBottom), filterPaint);
        }
    }
}
