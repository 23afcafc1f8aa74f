/*
 * Wraps an image file as a sprite. Each constructor sizes the sprite from the file and the
 * requested width and height, then keeps bitmap metrics and a BitmapMaskPaint. Brightness, dimming
 * and alpha changes go to that paint first and then to the base sprite. Drawing is a bitmap draw
 * command that carries both the metrics and the paint.
 */
using SkiaSharp;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXCanvasDrawing;

namespace DraneRex.Shared.GFXSprites
{
    /// <summary>
    /// Draws Bitmap as Sprite on a Canvas
    /// </summary>
    public class BitmapImage : Sprite, ISprite
    {
        private BitmapMetrics bitmapMetrics;

        public string ImageFileName;
        private BitmapMaskPaint bitmapMaskPaint = new BitmapMaskPaint();

        public BitmapImage(SprArgs args, string imageFileName):base(args)
        {
            ImageFileName = imageFileName;
            float scaleRatio;

            // SpriteHelper fills _w, _h and the scale ratio from the file. The metrics below still
            // receive the requested args.W and args.H, cut to whole numbers.
            SpriteHelper.SetImageDimensionsFromRequestedDimension(imageFileName, args.W, args.H, out _w, out _h, out scaleRatio);
            bitmapMetrics = new BitmapMetrics(ImageFileName, (int)args.W, (int)args.H, scaleRatio, false);
        }

        public BitmapImage(SprArgs args, string imageFileName, BitmapMaskPaint colorMask) : base(args)
        {
            ImageFileName = imageFileName;
            // The paint is kept by reference. If several images share one instance, a brightness,
            // dim or alpha change on any of them shows on all.
            bitmapMaskPaint = colorMask;                       //in case a default Mask for a batch of Image is already created

            float scaleRatio;

            SpriteHelper.SetImageDimensionsFromRequestedDimension(imageFileName, args.W, args.H, out _w, out _h, out scaleRatio);
            bitmapMetrics = new BitmapMetrics(ImageFileName, (int)args.W, (int)args.H, scaleRatio, false);
        }

        public override void SetDimSwitchOn(bool on, float brightness)
        {
            bitmapMaskPaint.SetDimSwitchOn(on, brightness);
            base.SetDimSwitchOn(on, brightness);
        }

        public override void SetBrightness(float brightness)
        {
            bitmapMaskPaint.Brightness = brightness;
            base.SetBrightness(brightness);
        }

        public override void SetAlpha(float alphaValue)
        {
            bitmapMaskPaint.Alpha = alphaValue;
            base.SetAlpha(alphaValue);
        }

        public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            return DrawBuffer.CreateDrawCommandBitmap(drawBuffer, this, bitmapMetrics, bitmapMaskPaint);
        }
    }
}
