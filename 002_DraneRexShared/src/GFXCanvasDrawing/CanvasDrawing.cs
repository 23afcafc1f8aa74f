/*
 * Keeps one frame of drawing per buffer: each DrawBuffer turns a sprite tree into a tree of draw
 * commands, replays that tree onto a Skia canvas, and notes which cached bitmaps the frame used. A
 * buffer is meant to be buffered and then drawn, and DrawStatus follows it through FREE,
 * BUFFERING, BUFFERED, DRAWING and back to FREE. Command objects are recycled through static
 * per-type pools that all buffers share, so the old tree of a buffer goes back to the pools before
 * the next tree is built. The bitmap cache is also static and shared by all buffers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using SkiaSharp;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXEngine;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    public class BitmapMetrics
    {
        /// <summary>
        /// Key built from the pixel size and the image name with no color, so two metrics with the
        /// same name and size match the same cache entry under UIDEqualityComparer.
        /// </summary>
        public UID CacheId;

        public string ImageName;
        public float BitmapScale;
        public bool IsCachedMediumTerm;

        public BitmapMetrics(string imageName, int W, int H, float bitmapScale, bool isCachedMediumTerm = false)
        {
            CacheId = new UID(W, H, imageName);
            ImageName = imageName;
            BitmapScale = bitmapScale;
            IsCachedMediumTerm = isCachedMediumTerm;
        }
    }

    public partial class DrawBuffer
    {
        /// <summary>
        /// Tracks where this buffer is in its buffer-then-draw cycle; set only by
        /// BufferDrawCommands and Draw.
        /// </summary>
        public BufferDrawStatus DrawStatus = BufferDrawStatus.FREE;
        public object BufferLock = new object();
        /// <summary>
        /// Set of bitmap keys drawn in the current frame. It uses value comparison, so separate UID
        /// objects with equal fields count as one entry.
        /// </summary>
        public Dictionary<UID, bool> UsedBitmaps = new Dictionary<UID, bool>(32, new UIDEqualityComparer());
        /// <summary>
        /// Taken from the static counter at construction, so buffers are numbered 0, 1, 2 in the
        /// order they are created.
        /// </summary>
        public int Id;
        static int _bufferCounter = 0;

        /// <summary>
        /// Top of the command tree built by the last BufferDrawCommands call; null until the first
        /// call and after Destroy.
        /// </summary>
        IDrawCommand rootDrawCommand;
        /// <summary>
        /// One pool per command type, shared by every buffer; ConcurrentBag lets buffering and
        /// drawing on different threads take and return commands.
        /// </summary>
        static ConcurrentBag<DrawCommandNode> pooledDrawCommandNode = new ConcurrentBag<DrawCommandNode>();
        static ConcurrentBag<DrawCommandRoundRect> pooledDrawCommandRoundRect = new ConcurrentBag<DrawCommandRoundRect>();
        static ConcurrentBag<DrawCommandRect> pooledDrawCommandRect = new ConcurrentBag<DrawCommandRect>();
        static ConcurrentBag<DrawCommandText> pooledDrawCommandText = new ConcurrentBag<DrawCommandText>();
        static ConcurrentBag<DrawCommandBitmap> pooledDrawCommandBitmap = new ConcurrentBag<DrawCommandBitmap>();
        static ConcurrentBag<DrawCommandRenderedText> pooledDrawCommandRenderedText = new ConcurrentBag<DrawCommandRenderedText>();
        static ConcurrentBag<DrawCommandSpriteFont> pooledDrawCommandSpriteFont = new ConcurrentBag<DrawCommandSpriteFont>();
        static ConcurrentBag<DrawCommandClip> pooledDrawCommandClip = new ConcurrentBag<DrawCommandClip>();
        static ConcurrentBag<DrawCommandPath> pooledDrawCommandPath = new ConcurrentBag<DrawCommandPath>();
        static ConcurrentBag<DrawCommandLine> pooledDrawCommandLine = new ConcurrentBag<DrawCommandLine>();
        /// <summary>
        /// A single shared instance stands in for every invisible sprite, so invisible sprites
        /// allocate nothing.
        /// </summary>
        static DrawCommandInvisible drawCommandInvisible = new DrawCommandInvisible();

        /// <summary>
        /// Shared bitmap cache for all buffers, keyed by value through UIDEqualityComparer.
        /// </summary>
        public static System.Collections.Concurrent.ConcurrentDictionary<UID, (SKBitmap bitmap, int cachePasses)> CachedBitmaps = new System.Collections.Concurrent.ConcurrentDictionary<UID, (SKBitmap bitmap, int cachePasses)>(2, 32, new UIDEqualityComparer());
        public DrawBuffer()
        {
            Id = _bufferCounter;
            _bufferCounter++;
        }

        /// <summary>
        /// Replaces this buffer's command tree with a fresh one built from the stage sprite.
        /// </summary>
        public void BufferDrawCommands(ISprite stage)
        {
            DrawStatus = BufferDrawStatus.BUFFERING;

            // Takes the same lock as LogBitmapAsUsed, because the new tree logs bitmaps into this
            // set while it is being built.
            lock (UsedBitmaps)
            {
                UsedBitmaps.Clear();
            }

            // The old tree has to go back to the pools before the reference is overwritten;
            // otherwise its commands would be lost to reuse.
            if (rootDrawCommand != null)
            {
                PoolDrawCommand(rootDrawCommand);
            }

            rootDrawCommand = stage.GetDrawCommand(this);

            DrawStatus = BufferDrawStatus.BUFFERED;
        }

        /// <summary>
        /// Replays the buffered tree. A null canvas draws nothing, but the status still returns to
        /// FREE so the buffer can be used again.
        /// </summary>
        public void Draw(SKCanvas canvas)
        {
            DrawStatus = BufferDrawStatus.DRAWING;

            if (canvas != null)
            {
                rootDrawCommand?.Draw(canvas, this);
            }

            DrawStatus = BufferDrawStatus.FREE;
        }

        public void LogBitmapAsUsed(UID imageID)
        {
            lock (UsedBitmaps)
            {
                // TryAdd ignores a key that is already present, so logging the same bitmap twice
                // in a frame is harmless.
                UsedBitmaps.TryAdd(imageID, true);
            }
        }

        /// <summary>
        /// Tears the tree down through each command's Destroy rather than returning it to the
        /// pools.
        /// </summary>
        public void Destroy()
        {
            rootDrawCommand?.Destroy();
            rootDrawCommand = null;
            UsedBitmaps.Clear();
        }

        /// <summary>
        /// Returns a whole tree to the pools, depth first. Children are pooled from last to first
        /// and detached, so a reused command starts with an empty child list. A DrawType with no
        /// case below is marked pooled but is not stored in any pool.
        /// </summary>
        public static void PoolDrawCommand(IDrawCommand drawCommand)
        {
            for (int i = drawCommand.Children.Count - 1; i >= 0; i--)
            {
                PoolDrawCommand(drawCommand.Children[i]);
                drawCommand.Children.RemoveAt(i);
            }
            drawCommand.SetAsPooled();

            switch (drawCommand.DrawType)
            {
                case DrawCommandType.BITMAP: _AddObjectToPool(pooledDrawCommandBitmap, (DrawCommandBitmap)drawCommand); break;
                case DrawCommandType.RENDERED_TEXT: _AddObjectToPool(pooledDrawCommandRenderedText, (DrawCommandRenderedText)drawCommand); break;
                case DrawCommandType.SPRITE_FONT: _AddObjectToPool(pooledDrawCommandSpriteFont, (DrawCommandSpriteFont)drawCommand); break;
                case DrawCommandType.NODE: _AddObjectToPool(pooledDrawCommandNode, (DrawCommandNode)drawCommand); break;
                case DrawCommandType.LINE: _AddObjectToPool(pooledDrawCommandLine, (DrawCommandLine)drawCommand); break;
                case DrawCommandType.PATH: _AddObjectToPool(pooledDrawCommandPath, (DrawCommandPath)drawCommand); break;
                case DrawCommandType.CLIP: _AddObjectToPool(pooledDrawCommandClip, (DrawCommandClip)drawCommand); break;
                case DrawCommandType.RECT: _AddObjectToPool(pooledDrawCommandRect, (DrawCommandRect)drawCommand); break;
                case DrawCommandType.ROUND_RECT: _AddObjectToPool(pooledDrawCommandRoundRect, (DrawCommandRoundRect)drawCommand); break;
                case DrawCommandType.TEXT: _AddObjectToPool(pooledDrawCommandText, (DrawCommandText)drawCommand); break;
            }
        }

        static void _AddObjectToPool<T>(List<T> p, T o) where T : class
        {
            lock (p)
            {
                p.Add(o);
            }
        }
        /// <summary>
        /// Pops the most recent item, or returns null when the list is empty.
        /// </summary>
        static T _GetPooledObject<T>(List<T> p) where T : class
        {
            lock (p)
            {
                if (p.Count > 0)
                {
                    var drawCommand = p[p.Count - 1];
                    p.RemoveAt(p.Count - 1);
                    return drawCommand;
                }
                else
                {
                    return null;
                }
            }
        }

        //for ConcurrentBag
        static void _AddObjectToPool<T>(ConcurrentBag<T> p, T o) where T : class
        {
            p.Add(o);
        }
        /// <summary>
        /// Returns null on an empty bag, and the CreateDrawCommand methods then build a new command
        /// instead.
        /// </summary>
        static T _GetPooledObject<T>(ConcurrentBag<T> p) where T : class
        {
            T result;

            //ConcurrentBag is thread-safe (drawing could be on a different thread to update methods)
            //if we get nothing, then create a new object as normal
            if (p.TryTake(out result))
            {
                return result;
            }
            else
            {
                return null;
            }
        }
    }
}
