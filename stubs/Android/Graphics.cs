// Stand-in for Android.Graphics and Android.Graphics.Drawables, drawn with SkiaSharp: Color, Paint,
// Canvas, Bitmap and BitmapFactory (real decoding of the app's images), Rect, RectF, colour filters.
using System;
using System.IO;
using Android.Content.Res;
using Android.Runtime;
using SkiaSharp;

namespace Android.Graphics
{
    /// <summary>A struct, so that Color? works; it converts to the int that Android's APIs take.</summary>
    public struct Color
    {
        readonly int argb;

        public Color(int argb) { this.argb = argb; }

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));
        public static Color Black => new Color(unchecked((int)0xFF000000));

        public int ToArgb() => argb;

        public static implicit operator int(Color color) => color.argb;
    }

    public enum TypefaceStyle
    {
        Bold = 1, Italic = 2,
    }

    public class Rect : Java.Lang.Object
    {
        public Rect() { }

        public Rect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Right { get; set; }
        public int Bottom { get; set; }

        public int Width() => Right - Left;

        public int Height() => Bottom - Top;

        internal SKRect ToSK() => new SKRect(Left, Top, Right, Bottom);
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
    }

    public class ColorFilter : Java.Lang.Object
    {
        internal SKColorFilter SK { get; set; }
    }

    public class PorterDuffColorFilter : ColorFilter
    {
        public PorterDuffColorFilter(Color color, PorterDuff.Mode mode)
        {
            SK = SKColorFilter.CreateBlendMode(new SKColor((uint)color.ToArgb()), mode.SK);
        }
    }

    public class LightingColorFilter : ColorFilter
    {
        public LightingColorFilter(int mul, int add)
        {
            SK = SKColorFilter.CreateLighting(new SKColor((uint)mul), new SKColor((uint)add));
        }
    }

    public class PorterDuff : Java.Lang.Object
    {
        public sealed class Mode : Java.Lang.Object
        {
            Mode(SKBlendMode sk) { SK = sk; }

            internal SKBlendMode SK { get; }

            public static Mode SrcAtop { get; } = new Mode(SKBlendMode.SrcATop);
        }
    }

    public class Paint : Java.Lang.Object
    {
        /// <summary>
        /// Anti-aliasing is on from the start in this stub, while a new Android Paint leaves it off
        /// until the anti-alias flag is set.
        /// </summary>
        internal readonly SKPaint SK = new SKPaint { IsAntialias = true };

        public Color Color
        {
            get => new Color((int)(uint)SK.Color);
            set => SK.Color = new SKColor((uint)value.ToArgb());
        }

        public float TextSize
        {
            get => SK.TextSize;
            set => SK.TextSize = value;
        }

        public float MeasureText(string text) => SK.MeasureText(text);

        public float MeasureText(char[] text, int index, int count) => SK.MeasureText(new string(text, index, count));

        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            var r = new SKRect();
            SK.MeasureText(text.Substring(start, end - start), ref r);
            bounds.Left = (int)Math.Floor(r.Left);
            bounds.Top = (int)Math.Floor(r.Top);
            bounds.Right = (int)Math.Ceiling(r.Right);
            bounds.Bottom = (int)Math.Ceiling(r.Bottom);
        }

        public void GetTextBounds(Java.Lang.ICharSequence text, int start, int end, Rect bounds) => GetTextBounds(text.ToString(), start, end, bounds);

        public ColorFilter SetColorFilter(ColorFilter filter)
        {
            SK.ColorFilter = filter?.SK;
            return filter;
        }

        protected override void Dispose(bool disposing)
        {
            SK.Dispose();
            base.Dispose(disposing);
        }

        public class FontMetricsInt : Java.Lang.Object
        {
        }
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        internal Bitmap(SKBitmap sk) { SK = sk; }

        internal SKBitmap SK { get; }

        public int Width => SK.Width;
        public int Height => SK.Height;

        /// <summary>
        /// The config argument is ignored and the bitmap takes SkiaSharp's default colour type;
        /// Argb8888 is the only config that can be named here anyway.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(new SKBitmap(width, height));

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            return SK.Encode(stream, format.SK, quality);
        }

        protected override void Dispose(bool disposing)
        {
            SK.Dispose();
            base.Dispose(disposing);
        }

        public sealed class Config : Java.Lang.Object
        {
            Config() { }

            public static Config Argb8888 { get; } = new Config();
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            CompressFormat(SKEncodedImageFormat sk) { SK = sk; }

            internal SKEncodedImageFormat SK { get; }

            public static CompressFormat Png { get; } = new CompressFormat(SKEncodedImageFormat.Png);
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeStream(Stream stream)
        {
            var sk = SKBitmap.Decode(stream);
            return sk == null ? null : new Bitmap(sk);
        }

        /// <summary>Scaled, as Android does, from the density of drawable/ (mdpi) to the screen's;
        /// with InJustDecodeBounds only the sizes are given.</summary>
        public static Bitmap DecodeResource(Resources res, int id, Options opts)
        {
            string path = res.Table.FileOf(id);
            float scale = AndroidHost.Density;

            using (var codec = SKCodec.Create(path))
            {
                if (codec == null)
                {
                    return null;
                }
                int width = (int)(codec.Info.Width * scale + 0.5f), height = (int)(codec.Info.Height * scale + 0.5f);
                if (opts != null)
                {
                    opts.OutWidth = width;
                    opts.OutHeight = height;
                    if (opts.InJustDecodeBounds)
                    {
                        return null;
                    }
                }
                using (var decoded = SKBitmap.Decode(codec))
                {
                    return new Bitmap(decoded.Resize(new SKImageInfo(width, height), SKFilterQuality.Medium));
                }
            }
        }

        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int OutWidth { get; internal set; }
            public int OutHeight { get; internal set; }
        }
    }

    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas sk;

        public Canvas(Bitmap bitmap) { sk = new SKCanvas(bitmap.SK); }

        public void DrawText(string text, float x, float y, Paint paint) => sk.DrawText(text, x, y, paint.SK);

        public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint)
        {
            if (src == null)
            {
                sk.DrawBitmap(bitmap.SK, dst.ToSK(), paint?.SK);
            }
            else
            {
                sk.DrawBitmap(bitmap.SK, src.ToSK(), dst.ToSK(), paint?.SK);
            }
        }

        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) => sk.DrawRoundRect(new SKRect(rect.Left, rect.Top, rect.Right, rect.Bottom), rx, ry, paint.SK);

        public int Save() => sk.Save();

        public void Restore() => sk.Restore();

        public void Translate(float dx, float dy) => sk.Translate(dx, dy);

        public void Scale(float sx, float sy) => sk.Scale(sx, sy);

        protected override void Dispose(bool disposing)
        {
            sk.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable resource; only its colour filter is kept, since nothing is rendered.</summary>
    public class Drawable : Java.Lang.Object
    {
        internal Drawable(int resourceId) { ResourceId = resourceId; }

        internal int ResourceId { get; }

        public ICallback Callback { get; set; }

        public ColorFilter ColorFilter { get; private set; }

        public void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;

        public void ClearColorFilter() => ColorFilter = null;

        /// <summary>Each drawable here is already its own copy.</summary>
        public Drawable Mutate() => this;

        public interface ICallback
        {
        }
    }
}
