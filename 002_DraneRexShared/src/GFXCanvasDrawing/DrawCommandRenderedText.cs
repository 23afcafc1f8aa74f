/*
 * Draws a text string that is rendered once into a bitmap and then reused from the shared
 * DrawBuffer.CachedBitmaps map under the metrics' cache id. Construction or Reset copies the text
 * size into H and W and records the cache id on the buffer. DrawSelf builds the bitmap when the
 * entry is missing or holds a null or empty bitmap, and otherwise refreshes its pass count. The
 * mask paint is applied only when it changes alpha or brightness.
 */
using SkiaSharp;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    class DrawCommandRenderedText : DrawCommandAbstract, IDrawCommand
    {
        public override DrawCommandType DrawType { get { return DrawCommandType.RENDERED_TEXT; } }

        private BitmapMaskPaint alphaPaint;
        private RenderedTextMetrics renderedTextMetrics;

        public DrawCommandRenderedText(ISprite sprite, DrawBuffer drawBuffer,
            RenderedTextMetrics renderedTextMetrics,
            BitmapMaskPaint alphaPaint = null) : base(sprite, drawBuffer)
        {
            this.alphaPaint = alphaPaint;
            this.renderedTextMetrics = renderedTextMetrics;

            // The command's size is the rendered text's pixel size, the same size as the bitmap
            // created in DrawSelf.
            this.H = renderedTextMetrics.TextHeight;
            this.W = renderedTextMetrics.TextWidth;

            drawBuffer.LogBitmapAsUsed(renderedTextMetrics.CacheId);
        }

        public DrawCommandRenderedText Reset(ISprite sprite, DrawBuffer drawBuffer,
        RenderedTextMetrics renderedTextMetrics,
        BitmapMaskPaint alphaPaint = null)
        {
            base.Reset(sprite, drawBuffer);
            this.alphaPaint = alphaPaint;
            this.H = renderedTextMetrics.TextHeight;
            this.W = renderedTextMetrics.TextWidth;

            drawBuffer.LogBitmapAsUsed(renderedTextMetrics.CacheId);
            this.renderedTextMetrics = renderedTextMetrics;

            return this;
        }

        protected override void DrawSelf(SKCanvas canvas, DrawBuffer drawBuffer)
        {
            if (this.IsVisible)
            {
                SKBitmap bitmap;
                //No bitmap in cache so creates a new one
                if(!DrawBuffer.CachedBitmaps.TryGetValue(this.renderedTextMetrics.CacheId, out var cachedStuff))
                {
                    // The new bitmap is TextWidth by TextHeight pixels; Clear makes it transparent
                    // before the text is drawn into it.
                    bitmap = new SKBitmap(this.renderedTextMetrics.TextWidth, this.renderedTextMetrics.TextHeight);

                    using (SKCanvas tmpCanvas = new SKCanvas(bitmap))
                    {
                        tmpCanvas.Clear();
                        // The baseline is placed at -Top so text rising above it lands inside the
                        // bitmap; a Top of -12 puts the baseline at row 12.
                        tmpCanvas.DrawText(this.renderedTextMetrics.TextValue, 0, -this.renderedTextMetrics.Top, this.renderedTextMetrics.TextPaint.Fill);
                    }

                    cachedStuff = (bitmap, DrawManager.InitialCachePassedValue(this.renderedTextMetrics.IsCachedMediumTerm));
                    DrawBuffer.CachedBitmaps.TryAdd(this.renderedTextMetrics.CacheId, cachedStuff);
                }
                else //Bitmap in cache, but is it disposed ?
                {
                    bitmap = cachedStuff.bitmap;

                    // An entry whose bitmap is null or empty is re-rendered and swapped in, with
                    // its pass count reset.
                    if(bitmap.IsNull || bitmap.IsEmpty)
                    {
                        bitmap = new SKBitmap(this.renderedTextMetrics.TextWidth, this.renderedTextMetrics.TextHeight);
                        using (SKCanvas tmpCanvas = new SKCanvas(bitmap))
                        {
                            tmpCanvas.Clear();
                            tmpCanvas.DrawText(this.renderedTextMetrics.TextValue, 0, -this.renderedTextMetrics.Top, this.renderedTextMetrics.TextPaint.Fill);
                        }

                        var updatedCachedStuff = (bitmap, DrawManager.InitialCachePassedValue(this.renderedTextMetrics.IsCachedMediumTerm));
                        DrawBuffer.CachedBitmaps.TryUpdate(this.renderedTextMetrics.CacheId, updatedCachedStuff, cachedStuff);
                    }
                    else
                    {
                        // A still-valid bitmap only has its pass count restored to the starting
                        // value, which keeps it through the next cache cleanings.
                        if (cachedStuff.cachePasses != DrawManager.InitialCachePassedValue(this.renderedTextMetrics.IsCachedMediumTerm))
                        {
                            var updatedCachedStuff = (bitmap, DrawManager.InitialCachePassedValue(this.renderedTextMetrics.IsCachedMediumTerm));
                            DrawBuffer.CachedBitmaps.TryUpdate(this.renderedTextMetrics.CacheId, updatedCachedStuff, cachedStuff);
                        }
                    }
                }

                if (!bitmap.IsNull && bitmap.ReadyToDraw && !bitmap.IsEmpty)
                {
                    // The bitmap is shifted down by OffsetY; the mask paint is passed only when
                    // its Alpha or Brightness differs from 1, and otherwise null is used.
                    canvas.DrawBitmap(bitmap, 0, this.renderedTextMetrics.OffsetY, this.alphaPaint != null && (this.alphaPaint.Alpha != 1 || this.alphaPaint.Brightness != 1) ? this.alphaPaint : null);
                }
            }
        }

        public override void Destroy()
        {
            this.alphaPaint = null;
            base.Destroy();
        }

        public override void SetAsPooled()
        {
            // Clears only the paint; renderedTextMetrics, H and W remain until Reset.
            this.alphaPaint = null;
        }
    }
}
