/*
 * Turns sprites into draw commands and defines the shared base that every command uses to position
 * and draw itself. Each factory returns the shared invisible command for a hidden sprite.
 * Otherwise it takes a pooled command of its type and resets it from the sprite, and builds a new
 * one only when the pool is empty. The base class copies the sprite's transform when it is created
 * or reset. When drawing, it applies the transform inside a canvas Save/Restore pair, draws its
 * own content and then its children, so each child inherits the parent's transform and no sibling
 * does.
 */
using SkiaSharp;
using System.Collections.Generic;
using DraneRex.Shared.GFXEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.GFXCanvasDrawing
{
    public partial class DrawBuffer
    {
        public static IDrawCommand CreateDrawCommandNode(DrawBuffer buffer, ISprite sprite)
        {
            // A hidden sprite gets the shared invisible command, so nothing from the pools is used
            // for it.
            if (!sprite.IsVisible) return CreateDrawCommandInvisible();
            // If the pool is empty, _GetPooledObject returns null, the ?. skips Reset, and ??
            // falls through to the constructor. The same pattern is used by every factory below.
            IDrawCommand node = _GetPooledObject(pooledDrawCommandNode)?.Reset(sprite, buffer) ??
                new DrawCommandNode(sprite, buffer);

            return node;
        }
        public static IDrawCommand CreateDrawCommandRoundRect(DrawBuffer buffer, ISprite sprite, SKRoundRect rect, PaintAttributes paintAttributes)
        {
            if (!sprite.IsVisible) return CreateDrawCommandInvisible();
            IDrawCommand drawCommand =
                _GetPooledObject(pooledDrawCommandRoundRect)?.Reset(sprite, buffer, rect, paintAttributes)
                ?? new DrawCommandRoundRect(sprite, buffer, rect, paintAttributes);

            return drawCommand;
        }
        public static IDrawCommand CreateDrawCommandClip(DrawBuffer buffer, ISprite sprite, SKPath rect)
        {
            if (!sprite.IsVisible) return CreateDrawCommandInvisible();
            // Unlike the other factories, this one pulls from the clip pool and passes the path
            // straight through.
            IDrawCommand clip = _GetPooledObject(pooledDrawCommandClip)?.Reset(sprite, buffer, rect) ?? new DrawCommandClip(sprite, buffer, rect);
            return clip;
        }
        public static IDrawCommand CreateDrawCommandRect(DrawBuffer buffer, ISprite sprite, Size2D rect, PaintAttributes paintAttributes)
        {
            if (!sprite.IsVisible) return CreateDrawCommandInvisible();
            IDrawCommand drawCommand =
                _GetPooledObject(pooledDrawCommandRect)?.Reset(sprite, buffer, rect, paintAttributes)
                 ?? new DrawCommandRect(sprite, buffer, rect, paintAttributes);

            return drawCommand;
        }
        public static IDrawCommand CreateDrawCommandText(DrawBuffer buffer, ISprite sprite, string text, PaintAttributes paintAttributes)
        {
            if (!sprite.IsVisible) return CreateDrawCommandInvisible();
            IDrawCommand drawCommand =
                _GetPooledObject(pooledDrawCommandText)?.Reset(sprite, buffer, text, paintAttributes)
                 ?? new DrawCommandText(sprite, buffer, text, paintAttributes);

            return drawCommand;
        }
        /// <summary>
        /// The alpha paint is optional, so a bitmap can be drawn with no mask paint.
        /// </summary>
        public static IDrawCommand CreateDrawCommandBitmap(DrawBuffer buffer, ISprite sprite, BitmapMetrics bitmapMetrics, BitmapMaskPaint alphaPaint = null)
        {
            if (!sprite.IsVisible) return CreateDrawCommandInvisible();
            IDrawCommand drawCommand =
                _GetPooledObject(pooledDrawCommandBitmap)?.Reset(sprite, buffer, bitmapMetrics, alphaPaint) ??
                new DrawCommandBitmap(sprite, buffer, bitmapMetrics, alphaPaint);

            return drawCommand;
        }
        public static IDrawCommand CreateDrawCommandRenderedText(DrawBuffer buffer, ISprite sprite, RenderedTextMetrics renderedTextMetrics, BitmapMaskPaint alphaPaint = null)
        {
            if (!sprite.IsVisible) return CreateDrawCommandInvisible();
            IDrawCommand drawCommand =
                _GetPooledObject(pooledDrawCommandRenderedText)?.Reset(sprite, buffer, renderedTextMetrics, alphaPaint) ??
                new DrawCommandRenderedText(sprite, buffer, renderedTextMetrics, alphaPaint);

            return drawCommand;
        }

        public static IDrawCommand CreateDrawCommandSpriteFont(DrawBuffer buffer, ISprite sprite, SpriteFontTextMetrics spriteFontTextMetrics, BitmapMaskPaint alphaPaint = null)
        {
            if (!sprite.IsVisible) return CreateDrawCommandInvisible();
            IDrawCommand drawCommand =
                _GetPooledObject(pooledDrawCommandSpriteFont)?.Reset(sprite, buffer, spriteFontTextMetrics, alphaPaint) ??
                new DrawCommandSpriteFont(sprite, buffer, spriteFontTextMetrics, alphaPaint);

            return drawCommand;
        }

        public static IDrawCommand CreateDrawCommandPath(DrawBuffer buffer, ISprite sprite, SKPath path, SKPaint paint)
        {
            if (!sprite.IsVisible) return CreateDrawCommandInvisible();
            IDrawCommand drawCommand =
                _GetPooledObject(pooledDrawCommandPath)?.Reset(sprite, buffer, path, paint) ??
                new DrawCommandPath(sprite, buffer, path, paint);

            return drawCommand;
        }

        public static IDrawCommand CreateDrawCommandLine(DrawBuffer buffer, ISprite sprite, float x0, float y0, float x1, float y1, SKPaint paint)
        {
            if (!sprite.IsVisible) return CreateDrawCommandInvisible();
            IDrawCommand drawCommand =
                _GetPooledObject(pooledDrawCommandLine)?.Reset(sprite, buffer, x0, y0, x1, y1, paint) ??
                new DrawCommandLine(sprite, buffer, x0, y0, x1, y1, paint);

            return drawCommand;
        }

        /// <summary>
        /// Always the same static instance, so callers must not change it or add children to it.
        /// </summary>
        public static IDrawCommand CreateDrawCommandInvisible()
        {
            return drawCommandInvisible;
        }
    }

    /// <summary>
    /// Holds the transform copied from a sprite at buffering time, so drawing reads these copies
    /// and does not read the sprite.
    /// </summary>
    public abstract class DrawCommandAbstract : IDrawCommand
    {
        public abstract DrawCommandType DrawType { get; }
        protected abstract void DrawSelf(SKCanvas canvas, DrawBuffer drawBuffer);

        public float X
        {
            get;
            set;
        }
        public float Y
        {
            get;
            set;
        }
        public float W
        {
            get;
            set;
        }
        public float H
        {
            get;
            set;
        }
        public float Rotation
        {
            get;
            set;
        }
        public float ScaleX
        {
            get;
            set;
        }
        public float ScaleY
        {
            get;
            set;
        }
        public float AnchorX
        {
            get;
            set;
        }
        public float AnchorY
        {
            get;
            set;
        }
        public float ScaleAnchorX
        {
            get;
            set;
        }
        public float ScaleAnchorY
        {
            get;
            set;
        }
        public bool IsVisible
        {
            get;
            set;
        }

        /// <summary>
        /// Commands nested under this one, drawn after this command's own content and inside its
        /// transform.
        /// </summary>
        public List<IDrawCommand> Children { get; set; } = new List<IDrawCommand>();

        /// <summary>
        /// Copies the draw position (XDraw and YDraw, not X and Y), the size, rotation, scale, the
        /// two anchor pairs and visibility. The buffer argument is not used here.
        /// </summary>
        public DrawCommandAbstract(ISprite s, DrawBuffer buffer)
        {
            X = s.XDraw;
            Y = s.YDraw;
            W = s.W;
            H = s.H;
            Rotation = s.Rotation;
            ScaleX = s.ScaleX;
            ScaleY = s.ScaleY;
            AnchorX = s.AnchorX;
            AnchorY = s.AnchorY;
            ScaleAnchorX = s.ScaleAnchorX;
            ScaleAnchorY = s.ScaleAnchorY;
            IsVisible = s.IsVisible;
        }

        /// <summary>
        /// Refreshes the same twelve values as the constructor, so a pooled command carries nothing
        /// over from its last sprite.
        /// </summary>
        public void Reset(ISprite s, DrawBuffer buffer)
        {
            if (X != s.XDraw) X = s.XDraw;
            if (Y != s.YDraw) Y = s.YDraw;
            if (W != s.W) W = s.W;
            if (H != s.H) H = s.H;
            if (Rotation != s.Rotation) Rotation = s.Rotation;
            if (ScaleX != s.ScaleX) ScaleX = s.ScaleX;
            if (ScaleY != s.ScaleY) ScaleY = s.ScaleY;
            if (AnchorX != s.AnchorX) AnchorX = s.AnchorX;
            if (AnchorY != s.AnchorY) AnchorY = s.AnchorY;
            if (ScaleAnchorX != s.ScaleAnchorX) ScaleAnchorX = s.ScaleAnchorX;
            if (ScaleAnchorY != s.ScaleAnchorY) ScaleAnchorY = s.ScaleAnchorY;
            if (IsVisible != s.IsVisible) IsVisible = s.IsVisible;
        }

        /// <summary>
        /// Moves the origin to the top-left of the sprite, then rotates about the scale anchor.
        /// Example: X=100, AnchorX=0.5, W=40 translates by 80. For scaling, ScaleX=2 with
        /// ScaleAnchorX=0.5 first shifts by 40*-0.5*(2-1)=-20, and after the scale the local point
        /// 20 lands at -20+40=20, so the anchor point stays fixed.
        /// </summary>
        protected void ManipulateCanvas(SKCanvas canvas)
        {
            canvas.Translate(X - AnchorX * W, Y - AnchorY * H);
            if (Rotation != 0) canvas.RotateDegrees(Rotation, ScaleAnchorX * W, ScaleAnchorY * H);
            if (ScaleX != 1 || ScaleY != 1)
            {
                canvas.Translate(W * -ScaleAnchorX * (ScaleX - 1), H * -ScaleAnchorY * (ScaleY - 1));
                canvas.Scale(ScaleX, ScaleY);
            }
        }

        /// <summary>
        /// A hidden command skips its children too.
        /// </summary>
        public void Draw(SKCanvas canvas, DrawBuffer drawBuffer)
        {
            if (!IsVisible) return;
            // Save/Restore keep this command's transform off the commands drawn after it.
            canvas.Save();
            ManipulateCanvas(canvas);
            DrawSelf(canvas, drawBuffer);
            DrawChildren(canvas, drawBuffer);
            canvas.Restore();
        }

        /// <summary>
        /// Empty by default; PoolDrawCommand and Destroy call it so subclasses can drop per-use
        /// state.
        /// </summary>
        public virtual void SetAsPooled()
        {
        }

        protected void DrawChildren(SKCanvas canvas, DrawBuffer drawBuffer)
        {
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].Draw(canvas, drawBuffer);
            }
        }

        public void AddChildDrawCommand(IDrawCommand drawCommand)
        {
            Children.Add(drawCommand);
        }

        /// <summary>
        /// Destroys children from last to first and removes each one, leaving this command with no
        /// children.
        /// </summary>
        public virtual void Destroy()
        {
            SetAsPooled();
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                Children[i].Destroy();
                Children.RemoveAt(i);
            }
            Children.Clear();
        }
    }
}
