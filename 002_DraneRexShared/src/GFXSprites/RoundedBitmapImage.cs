/*
 * Defines a sprite that shows a bitmap clipped to a rounded rectangle. The bitmap comes either
 * from an embedded resource or directly from the caller. createImage scales the bitmap to the
 * sprite width and wraps it in a shader. It then installs that shader as the fill paint and builds
 * the round rect, which drawing fills with the image.
 */
using System;
using System.IO;
using System.Reflection;

using SkiaSharp;

using DraneRex.Shared.GFXCanvasDrawing;

namespace DraneRex.Shared.GFXSprites
{
    #nullable enable
    class RoundedBitmapImage : Sprite, ISprite {

        private SKBitmap? bitmap = null;
        private SKMatrix matrix;
        private SKRoundRect? roundRect = null;
        private SKShader? shaderImage = null;
        private float _bitmapScale = 1f;

        private SKRect destRect;

        // create a full bitmap image rectangle
        public RoundedBitmapImage(SprArgs args, String image) : base(args)
        {
            // The resource is looked up by name in the assembly of the runtime type, and the
            // stream is disposed as soon as decoding finishes.
            using (Stream resourceStream = GetType().GetTypeInfo().Assembly.GetManifestResourceStream(image))
            {
                this.bitmap = SKBitmap.Decode(resourceStream);
            }

            this.createImage(args);
        }

        public RoundedBitmapImage(SprArgs args, SKBitmap bitmap) : base(args)
        {
            this.bitmap = bitmap;
            this.createImage(args);
            
        }
        private void createImage(SprArgs args)
        {
            // Only the width sets the scale, and it is applied to both axes; for example, _w = 400
            // and a bitmap 200 wide give a scale of 2.
            _bitmapScale = _w / bitmap!.Width;
            matrix = SKMatrix.CreateIdentity();
            matrix.ScaleX = _bitmapScale;
            matrix.ScaleY = _bitmapScale;

            // Clamp tiling repeats the edge pixels wherever the rect extends past the scaled
            // bitmap.
            shaderImage = SKShader.CreateBitmap(bitmap, SKShaderTileMode.Clamp, SKShaderTileMode.Clamp, matrix);
            
            // Replacing the fill paint with the shader makes any fill of the round rect show the
            // image.
            PaintProperties.Fill = new SKPaint()
            {
                Shader = shaderImage,
                IsAntialias = true
            };

            this.destRect = new SKRect(0, 0, _w, _h);
            this.roundRect = new SKRoundRect(destRect, _radius, _radius);

        }

        // paint method for bitmap drawing
        protected override void DrawSelf(SKCanvas canvas)
        {
            // Without a bitmap nothing is painted.
            if (this.bitmap != null)
            {
                canvas.DrawRoundRect(roundRect, PaintProperties.Fill);
            }
        }

        public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            if ((this.bitmap != null) && (this.roundRect != null) && IsVisible)
            {
                return DrawBuffer.CreateDrawCommandRoundRect(drawBuffer, this, this.roundRect, this.PaintProperties);
            }
            return DrawBuffer.CreateDrawCommandNode(drawBuffer, this);
        }

    }
}
