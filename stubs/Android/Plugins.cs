// Stand-in for Android.Gms.Ads (an ad view that loads nothing), SkiaSharp.Views.Android (the GL
// texture view: while attached it renders continuously, as GLTextureView does, raising PaintSurface
// on a raster surface every frame it is on screen) and Plugin.StoreReview (a review request leaves
// the app: it is printed as one line).
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using SkiaSharp;

namespace Android.Gms.Ads
{
    public class AdRequest : Java.Lang.Object
    {
        AdRequest() { }

        public class Builder : Java.Lang.Object
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdView : View
    {
        public AdView(Context context) : base(context) { }

        public string AdUnitId { get; set; }

        /// <summary>No ad network is reached: nothing loads.</summary>
        public void LoadAd(AdRequest request) { }

        public void Resume() { }

        public void Pause() { }

        public void Destroy() { }
    }
}

namespace SkiaSharp.Views.Android
{
    public static class AndroidExtensions
    {
        public static SKColor ToSKColor(this global::Android.Graphics.Color color) => new SKColor((uint)color.ToArgb());
    }

    public class SKPaintGLSurfaceEventArgs : EventArgs
    {
        public SKPaintGLSurfaceEventArgs(SKSurface surface, GRBackendRenderTarget renderTarget)
        {
            Surface = surface;
            BackendRenderTarget = renderTarget;
        }

        public SKSurface Surface { get; }

        /// <summary>Only its Width and Height describe anything: no GL is behind it.</summary>
        public GRBackendRenderTarget BackendRenderTarget { get; }
    }

    public class SKGLTextureView : TextureView
    {
        /// <summary>Milliseconds between frames: 60 a second.</summary>
        internal const int FrameMillis = 16;

        SKSurface surface;
        SKSizeI surfaceSize;
        int renderLoop;

        public SKGLTextureView(Context context) : base(context) { }
        public SKGLTextureView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<SKPaintGLSurfaceEventArgs> PaintSurface;

        /// <summary>Raises PaintSurface on a surface of the view's size, kept from frame to frame as a
        /// GL surface is; null while the view has no surface.</summary>
        internal SKSurface DrawFrame()
        {
            if (!IsAvailable)
            {
                return null;
            }
            if (surface == null || surfaceSize != new SKSizeI(Width, Height))
            {
                surface?.Dispose();
                surface = SKSurface.Create(new SKImageInfo(Width, Height));
                surfaceSize = new SKSizeI(Width, Height);
            }
            using (var target = new GRBackendRenderTarget(Width, Height, 0, 8, new GRGlFramebufferInfo(0, 0x8058)))
            using (new SKAutoCanvasRestore(surface.Canvas, true))
            {
                PaintSurface?.Invoke(this, new SKPaintGLSurfaceEventArgs(surface, target));
            }
            surface.Canvas.Flush();
            return surface;
        }

        internal override void DispatchAttachedToWindow()
        {
            base.DispatchAttachedToWindow();
            int loop = ++renderLoop;
            AndroidHost.Post(() => Render(loop), FrameMillis);
        }

        internal override void DispatchDetachedFromWindow()
        {
            renderLoop++;
            base.DispatchDetachedFromWindow();
        }

        void Render(int loop)
        {
            if (loop == renderLoop)
            {
                if (IsShown)
                {
                    DrawFrame();
                }
                AndroidHost.Post(() => Render(loop), FrameMillis);
            }
        }
    }
}

namespace Plugin.StoreReview
{
    public interface IStoreReview
    {
        Task RequestReview(bool testMode);
    }

    public static class CrossStoreReview
    {
        public static IStoreReview Current { get; } = new StoreReviewImplementation();

        class StoreReviewImplementation : IStoreReview
        {
            public Task RequestReview(bool testMode)
            {
                Console.WriteLine($"review: the store's review prompt is requested (test mode {testMode})");
                return Task.CompletedTask;
            }
        }
    }
}
