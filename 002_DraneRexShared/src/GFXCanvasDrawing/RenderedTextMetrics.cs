using DraneRex.Shared.GFXEngine;
using DraneRex.Shared.GFXGameEngine;
using SkiaSharp;


using System.Drawing;


namespace DraneRex.Shared.GFXCanvasDrawing
{
    public class RenderedTextMetrics
    {
        //For caching purposes, to minimize amount of things such as maintaining scale further maintaining offset y and the like.
        public string TextValue;
        public UID CacheId;
        public int TextWidth;
        public int TextHeight;
        public float Top;
        public float OffsetY;
        public float ScaleDueToMaxWidth;

        //the paint with which the text has been rendered. 
        public PaintAttributes TextPaint;


        public bool IsCachedMediumTerm = false;

        public RenderedTextMetrics(string textValue, int textWidth, int textHeight, float top, float offsetY, float scaleDueToMaxWidth, PaintAttributes textPaint, bool isCachedMediumTerm = false)
        {
            this.TextValue = textValue;
            this.TextWidth = textWidth;
            this.TextHeight = textHeight;
            this.Top = top;
            this.OffsetY = offsetY;
            this.ScaleDueToMaxWidth = scaleDueToMaxWidth;
            this.TextPaint = textPaint;
            //The cache id is built from the size, the text and the fill colour of the rendered text.
            CacheId = new UID(TextWidth, TextHeight, textValue, TextPaint.Fill.Color);
            this.IsCachedMediumTerm = isCachedMediumTerm;
        }




        /// <summary>
        /// Reuses this instance for new text instead of allocating another; every field and the
        /// cache id are overwritten.
        /// </summary>
        public void Reset(string textValue, int textWidth, int textHeight, float top, float offsetY, float scaleDueToMaxWidth, PaintAttributes textPaint, bool isCachedMediumTerm = false)
        {
            TextValue = textValue;
            TextWidth = textWidth;
            TextHeight = textHeight;
            Top = top;
            OffsetY = offsetY;
            ScaleDueToMaxWidth = scaleDueToMaxWidth;
            TextPaint = textPaint;
            //The cache id is built from the size, the text and the fill colour of the rendered text.
            CacheId = new UID(TextWidth, TextHeight, textValue, TextPaint.Fill.Color);
            // The flag defaults to false, so a Reset call that omits it clears an earlier
            // medium-term setting.
            this.IsCachedMediumTerm = isCachedMediumTerm;
        }
    }
}
