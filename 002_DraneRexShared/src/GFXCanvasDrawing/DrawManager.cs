/*
 * Hands DrawBuffers between recording a stage's draw commands and painting them, and periodically
 * evicts bitmaps from the shared DrawBuffer.CachedBitmaps cache. A buffer counts as ready when its
 * status is BUFFERED or FREE. BufferDrawCommands refills the oldest ready buffer, or a new one,
 * and moves it to the end of the list, while Draw paints the last ready buffer; each buffer is
 * guarded by its BufferLock. Each instance registers its list in a static list, so that cleaning
 * sees the bitmap ids used by all managers.
 */
using DraneRex.Shared.Config;
using DraneRex.Shared.GFXEngine;
using System.Collections.Generic;
using SkiaSharp;
using DraneRex.Shared.GFXGameEngine;
using System;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GameObjects;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    public class DrawManager
    {
        /// <summary>
        /// Buffer lists of all registered managers; the outer list is locked for access, and each
        /// inner list is locked on itself.
        /// </summary>
        static List<List<DrawBuffer>> drawBufferListAll = new List<List<DrawBuffer>>(2);
        /// <summary>
        /// Number of cleanings a medium-term bitmap survives while no buffer reports it as used.
        /// </summary>
        static int _allowedBitmapCachePasses = 2;
        /// <summary>
        /// Static, so calls from all instances count toward the same cleaning schedule.
        /// </summary>
        static int frameCounter = 0; //Counter to regularly clean Bitmap cache
        public bool DisableForDebug;

        public static int InitialCachePassedValue(bool isBitmapCachedMediumTerm)
        {
            // Short-term bitmaps start at 0, so the first cleaning that finds them unused disposes
            // them; medium-term ones start at 2 and go 2, 1, 0, then removed on the third such
            // cleaning.
            if(!isBitmapCachedMediumTerm)
            {
                return 0;
            }
            else
            {
                return _allowedBitmapCachePasses;
            }
        }

        /// <summary>
        /// This instance's buffers, ordered from least to most recently filled because each fill
        /// moves its buffer to the end.
        /// </summary>
        List<DrawBuffer> drawBufferList = new List<DrawBuffer>(3);
        List<DrawBuffer> bufferedAlreadyList = new List<DrawBuffer>(3); //Clear here because we don't call a routine which clears for us
        Dictionary<UID, bool> UsedBitmapsAll = new Dictionary<UID, bool>(20, new UIDEqualityComparer());
        static object cleanBitmapsLock = new object();

        /// <summary>
        /// Draw's own scratch list, kept apart from the bufferedAlreadyList used by
        /// BufferDrawCommands.
        /// </summary>
        List<DrawBuffer> drawingBufferedAlreadyList = new List<DrawBuffer>(2);

        public DrawManager(Size2D canvasSize)
        {
            // Each manager starts with three buffers, and BufferDrawCommands recycles a buffer
            // only while the list holds at least three.
            for (int i = 0; i < 3; i++)
            {
                drawBufferList.Add(new DrawBuffer());
            }

            lock (drawBufferListAll)
            {
                drawBufferListAll.Add(drawBufferList);
            }
        }

        public void BufferDrawCommands(ISprite stage)
        {
            if (!this.DisableForDebug)
            {
                bufferedAlreadyList.Clear();

                DrawBuffer buffer;
                lock (drawBufferList)
                {
                    for (int i = 0; i < drawBufferList.Count; i++)
                    {
                        if (drawBufferList[i].DrawStatus == BufferDrawStatus.BUFFERED || drawBufferList[i].DrawStatus == BufferDrawStatus.FREE)
                        {
                            bufferedAlreadyList.Add(drawBufferList[i]);
                        }
                    }

                    // Recycling needs two ready buffers: index 0 is the oldest, and another stays
                    // for Draw, which picks the newest; otherwise a fresh buffer is made and the
                    // list grows by one.
                    if (bufferedAlreadyList.Count > 1 && drawBufferList.Count >= 3)
                    {
                        buffer = bufferedAlreadyList[0];
                    }
                    else
                    {
                        buffer = new DrawBuffer();
                    }
                }

                lock (buffer.BufferLock)
                {
                    buffer.BufferDrawCommands(stage);
                }

                // The filled buffer is found by Id, removed and appended, so it becomes the newest
                // entry that Draw will pick.
                lock (drawBufferList)
                {
                    for (int i = 0; i < drawBufferList.Count; i++)
                    {
                        if (drawBufferList[i].Id == buffer.Id)
                        {
                            drawBufferList.RemoveAt(i);
                            break;
                        }
                    }

                    drawBufferList.Add(buffer);
                }

                frameCounter++;
                // Cleaning runs after more than 1000 calls, or after more than 300 once the cache
                // holds over 20 bitmaps; with 25 cached bitmaps it runs on the 301st call since
                // the last cleaning.
                if (frameCounter > 1000 || (DrawBuffer.CachedBitmaps.Count > 20 && frameCounter > 300))
                {
                    CleanBitmapCache();
                    frameCounter = 0;
                }
                else
                {
                    if (MainConfig.Debug.IsDebugStatsShown)
                    {
                        if (frameCounter == 200 || frameCounter == 600 || frameCounter == 800)
                        {
                            DebugText.LastMessage = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collects the ids flagged true in every buffer's UsedBitmaps, then handles each cache
        /// entry that is not among them. Such an entry is disposed when its pass count is 0 or
        /// below, or when overrideCachepasses is set; otherwise its count is lowered by one.
        /// </summary>
        void CleanBitmapCache(bool overrideCachepasses = false)
        {
            lock (cleanBitmapsLock) //Clean UsedBitmaps might not be as fast as possible
            {
                UsedBitmapsAll.Clear();

                lock (drawBufferListAll)
                {
                    for (int i = 0; i < drawBufferListAll.Count; i++)
                    {
                        var tmpFluidDrawBufferList = drawBufferListAll[i];
                        lock (tmpFluidDrawBufferList)
                        {
                            for (int j = 0; j < tmpFluidDrawBufferList.Count; j++)
                            {

                                var tmpDrawList = tmpFluidDrawBufferList[j];

                                //Very Important don't remove, or if sprite is used by 2 instance it's disposed .
                                //It seems like the Task with async cause it to try to remove it while another DrawBuffer is doing bitmap stuff.
                                lock (tmpDrawList.UsedBitmaps)
                                {
                                    foreach (var u in tmpDrawList.UsedBitmaps)
                                    {
                                        if (u.Value)
                                        {
                                            UsedBitmapsAll.TryAdd(u.Key, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                int disposed = 0;

                foreach (var c in DrawBuffer.CachedBitmaps)
                {
                    {
                        if (!UsedBitmapsAll.ContainsKey(c.Key))
                        {
                            if (DrawBuffer.CachedBitmaps.TryGetValue(c.Key, out var cachedStuff))
                            {
                                if (cachedStuff.cachePasses <= 0 || overrideCachepasses)
                                {
                                    if (DrawBuffer.CachedBitmaps.TryRemove(c.Key, out var removedCachedStuff))
                                    {
                                        removedCachedStuff.bitmap.Dispose();
                                        disposed++;
                                    }
                                }
                                else
                                {
                                    int newCachePasses = cachedStuff.cachePasses - 1;
                                    // The lowered count is written back with TryUpdate, with the
                                    // tuple just read passed as the comparison value.
                                    DrawBuffer.CachedBitmaps.TryUpdate(c.Key, (cachedStuff.bitmap, newCachePasses), cachedStuff);
                                }
                            }
                        }
                    }
                }

                UsedBitmapsAll.Clear();

                if (MainConfig.Debug.IsDebugStatsShown)
                {
                    DebugText.LastMessage = $"Disposed {disposed} Bmps, Total = {DrawBuffer.CachedBitmaps.Count}";
                }
            }
        }        

        /// <summary>
        /// Paints the most recently filled ready buffer; if no buffer is ready, nothing is drawn on
        /// this call.
        /// </summary>
        public void Draw(SKCanvas canvas)
        {
            if (!this.DisableForDebug)
            {
                drawingBufferedAlreadyList.Clear();

                lock (drawBufferList)
                {
                    for (int i = 0; i < drawBufferList.Count; i++)
                    {
                        if (drawBufferList[i].DrawStatus == BufferDrawStatus.BUFFERED || drawBufferList[i].DrawStatus == BufferDrawStatus.FREE)
                        {
                            drawingBufferedAlreadyList.Add(drawBufferList[i]);
                        }
                    }
                }

                if (drawingBufferedAlreadyList.Count > 0)
                {
                    DrawBuffer buffer = drawingBufferedAlreadyList[drawingBufferedAlreadyList.Count - 1];

                    lock (buffer.BufferLock)
                    {
                        buffer.Draw(canvas);
                    }
                }
            }
        }

        public void Destroy()
        {
            lock (drawBufferList)
            {
                // Each buffer is destroyed under its own BufferLock, so a fill or draw holding
                // that lock finishes first.
                for (int i = drawBufferList.Count - 1; i >= 0; i--)
                {
                    lock (drawBufferList[i].BufferLock)
                    {
                        drawBufferList[i].Destroy();

                    }
                }

                drawBufferList.Clear();
            }

            lock (drawBufferListAll)
            {
                // Unregistering before the forced cleaning means this manager's used ids no longer
                // keep any bitmap in the cache.
                drawBufferListAll.Remove(drawBufferList);
            }

            // Passing true disposes every cached bitmap that no remaining buffer uses, whatever
            // its pass count.
            CleanBitmapCache(true);
        }

        /// <summary>
        /// Empties the whole shared cache regardless of use or pass counts, disposing each removed
        /// bitmap and writing the count and total ByteCount to the console.
        /// </summary>
        public static void DestroyAllCachedBitmaps()
        {
            int disposed = 0;
            int disposedSize = 0;

            foreach (var c in DrawBuffer.CachedBitmaps)
            {
                if (DrawBuffer.CachedBitmaps.TryRemove(c.Key, out var removedCachedStuff))
                {
                    var bitmap = removedCachedStuff.bitmap;
                    disposedSize += bitmap.ByteCount;
                    bitmap.Dispose();
                    disposed++;
                }
            }

            Console.WriteLine("************************************** Disposed {0} bitmaps from cache, {1} bytes ", disposed, disposedSize);
        }
    }
}
