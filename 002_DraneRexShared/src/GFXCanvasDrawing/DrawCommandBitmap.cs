/*
 * Draws one cached image onto the canvas as part of a sprite's draw list. Construction or Reset
 * records the image's cache id on the DrawBuffer. DrawSelf takes the bitmap from the shared
 * DrawBuffer.CachedBitmaps map, and loads it through ThisDevice.ResourceHelper when it is missing,
 * null or empty. It also resets the entry's pass count so that DrawManager's cleaning keeps the
 * bitmap.
 */
using System.Collections.Generic;
using SkiaSharp;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Interfaces;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    class DrawCommandBitmap : DrawCommandAbstract, IDrawCommand
    {
        public override DrawCommandType DrawType { get { return DrawCommandType.BITMAP; } }

        /// <summary>
        /// Uniform scale taken from BitmapMetrics.BitmapScale; a value of exactly 1 lets DrawSelf
        /// skip the canvas save, scale and restore.
        /// </summary>
        public float BitmapScaling { get; set; } = 1;

        private BitmapMaskPaint alphaPaint;
        private BitmapMetrics bitmapMetrics;

        public DrawCommandBitmap(ISprite sprite, DrawBuffer drawBuffer, BitmapMetrics bitmapMetrics, BitmapMaskPaint alphaPaint = null) : base(sprite, drawBuffer)
        {
            this.BitmapScaling = bitmapMetrics.BitmapScale;
            this.alphaPaint = alphaPaint;
            this.bitmapMetrics = bitmapMetrics;

            // The id is logged while the command is built, so it reaches the buffer even when
            // DrawSelf later draws nothing because the command is not visible.
            drawBuffer.LogBitmapAsUsed(bitmapMetrics.CacheId);
        }

        public DrawCommandBitmap Reset(ISprite sprite, DrawBuffer drawBuffer, BitmapMetrics bitmapMetrics, BitmapMaskPaint alphaPaint = null)
        {
            base.Reset(sprite, drawBuffer);
            this.BitmapScaling = bitmapMetrics.BitmapScale;
            this.alphaPaint = alphaPaint;
            this.bitmapMetrics = bitmapMetrics;

            drawBuffer.LogBitmapAsUsed(bitmapMetrics.CacheId);

            return this;
        }

        protected override void DrawSelf(SKCanvas canvas, DrawBuffer drawBuffer)
        {
            if (this.IsVisible)
            {
                SKBitmap bitmap;

                if (!DrawBuffer.CachedBitmaps.TryGetValue(this.bitmapMetrics.CacheId, out var cachedStuff)) //No bitmap in cache so loads a new one
                {
                    bitmap = ThisDevice.ResourceHelper.GetSKBitmap(this.bitmapMetrics.ImageName);
                    // A short-term bitmap starts at 0 passes, a medium-term one at DrawManager's
                    // allowed pass count of 2.
                    cachedStuff = (bitmap, DrawManager.InitialCachePassedValue(this.bitmapMetrics.IsCachedMediumTerm));
                    DrawBuffer.CachedBitmaps.TryAdd(this.bitmapMetrics.CacheId, cachedStuff);
                }
                else //Bitmap in cache, but is it disposed ?
                {
                    bitmap = cachedStuff.bitmap;

                    // Drawing restores the starting pass count, so a medium-term entry lowered to
                    // 0 by cleanings goes back to 2 and again outlasts two cleanings in which it
                    // is unused.
                    if (cachedStuff.cachePasses != DrawManager.InitialCachePassedValue(this.bitmapMetrics.IsCachedMediumTerm))
                    {
                        var updatedCachedStuff = (bitmap, DrawManager.InitialCachePassedValue(this.bitmapMetrics.IsCachedMediumTerm));
                        DrawBuffer.CachedBitmaps.TryUpdate(this.bitmapMetrics.CacheId, updatedCachedStuff, cachedStuff);
                    }
                }

                if (bitmap.IsNull || bitmap.IsEmpty) //Bitmap was disposed so replaces it with a new one
                {
                    bitmap = ThisDevice.ResourceHelper.GetSKBitmap(this.bitmapMetrics.ImageName);
                    var updatedCachedStuff = (bitmap, DrawManager.InitialCachePassedValue(this.bitmapMetrics.IsCachedMediumTerm));

                    // If the update does not take, TryAdd is tried so the reloaded bitmap can
                    // still enter the cache.
                    if (!DrawBuffer.CachedBitmaps.TryUpdate(this.bitmapMetrics.CacheId, updatedCachedStuff, cachedStuff))
                    {
                        DrawBuffer.CachedBitmaps.TryAdd(this.bitmapMetrics.CacheId, updatedCachedStuff);
                    }

                }

                // Drawing is skipped when the bitmap is still unusable, even after a reload.
                if (!bitmap.IsNull && bitmap.ReadyToDraw && !bitmap.IsEmpty)
                {
                    if (this.BitmapScaling != 1)
                    {
                        canvas.Save();
                        // Scaling is about the canvas origin, so at 0.5 a 200x100 bitmap covers
                        // 100x50 from 0,0; Restore keeps the scale from reaching later commands.
                        canvas.Scale(this.BitmapScaling, this.BitmapScaling);
                        canvas.DrawBitmap(bitmap, 0, 0, this.alphaPaint);
                        canvas.Restore();
                    }
                    else //Can be less computing intensive if Save() and Scale() commands are erased
                    {
                        canvas.DrawBitmap(bitmap, 0, 0, this.alphaPaint);
                    }
                }
            }
        }

        //All paints are disposed in DrawManager, we don't want to dispose of them here
        public override void SetAsPooled()
        {
            // Only the paint reference is cleared; bitmapMetrics and BitmapScaling stay until
            // Reset overwrites them.
            this.alphaPaint = null;
        }

        public override void Destroy()
        {
            this.alphaPaint = null;
            base.Destroy();
        }
    }
}
