using SkiaSharp;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXCanvasDrawing;

namespace DraneRex.Shared.GFXSprites
{
    /// <summary>
    /// Fill paint whose colour filter carries brightness and whose Color carries alpha for drawn
    /// bitmaps.
    /// </summary>
    public class BitmapMaskPaint : SKPaint
    {
        private SKColor? FilterColor;

        public float Brightness
        {
            get => _brightness;
            set => SetBrightness(value);
        }
        private float _brightness = 1f;

        public float Alpha
        {
            get => _alpha;
            set => SetAlpha(value);
        }
        private float _alpha = 1f;

        private float _prevBrightness = 1f;

        public BitmapMaskPaint()
        {
            base.Style = SKPaintStyle.Fill;
            // White and black are chosen so that a lighting filter alone decides the resulting
            // colour.
            base.Color = SKColors.White;          //SKColors mix with ColorFilters --> results in wrong Colors for Colorfilter
            base.IsAntialias = true;
            base.FilterQuality = SKFilterQuality.High;
        }

        public BitmapMaskPaint(SKColor filterColor)
        {
            base.Style = SKPaintStyle.Fill;
            base.Color = SKColors.Black;          //SKColors mix with ColorFilters --> results in wrong Colors for Colorfilter
            base.IsAntialias = true;
            base.FilterQuality = SKFilterQuality.High;          

            FilterColor = filterColor;
            // The lighting filter multiplies by black and adds the filter colour, which draws the
            // bitmap in that one colour.
            base.ColorFilter = FilterColor.HasValue ? SKColorFilter.CreateLighting(base.Color, FilterColor.Value) : null;
        }

        public void Reset()
        {
            base.Reset();

            _prevBrightness = 1f;
            _brightness = 1f;
            _alpha = 1f;

            base.Style = SKPaintStyle.Fill;
            // Restores the base colour that matches the constructor that was used; with a filter
            // colour it is black.
            base.Color = FilterColor.HasValue ? SKColors.Black : SKColors.White; //SKColors mix with ColorFilters --> results in wrong Colors for Colorfilter
            base.IsAntialias = true;
            base.FilterQuality = SKFilterQuality.High;
        }

        public void SetDimSwitchOn(bool on, float brightness)
        {
            // The brightness is saved only when dimming turns on, so turning it off restores the
            // value from before the dim. Dimming twice in a row compounds, because the second call
            // saves the already dimmed value.
            if (on)
                _prevBrightness = Brightness;

            SetBrightness(on ? brightness * _prevBrightness : _prevBrightness);
        }

        private void SetBrightness(float brightness)
        {
            _brightness = brightness;

            // Values above 1 overflow the byte cast; for example 0.5 gives 127.
            byte bri = (byte)(255f * brightness);

            if (brightness != 1f)
            {
                // multiply the src color with a new color; a single-colour paint dims its filter
                // colour instead
                base.ColorFilter = FilterColor.HasValue
                    ? SKColorFilter.CreateLighting(SKColors.Black, new SKColor((byte)(FilterColor.Value.Red * brightness), (byte)(FilterColor.Value.Green * brightness), (byte)(FilterColor.Value.Blue * brightness)))
                    : SKColorFilter.CreateLighting(new SKColor(bri, bri, bri), SKColors.Black);
            }
            else if(Alpha == 1f)
            {
                //RESET ALPHA to 255 or reset ColorFilter
                if (FilterColor.HasValue)
                {
                    base.Color = SKColors.Black; //SKColors mix with ColorFilters --> results in wrong Colors for Colorfilter

                    base.ColorFilter = SKColorFilter.CreateLighting(base.Color, FilterColor.Value);
                }
                else
                    Reset();
            }                
            else
            {
                base.ColorFilter = FilterColor.HasValue ? SKColorFilter.CreateLighting(SKColors.Black, FilterColor.Value) : null;
            }
        }

        private void SetAlpha(float alphaValue)
        {
            _alpha = alphaValue;
            // For example 0.5 gives 127; only the alpha of Color changes, and the colour filter
            // stays.
            byte alpha = (byte)(255f * alphaValue);

            if (alphaValue != 1f || Brightness != 1f)
            {
                base.Color = base.Color.WithAlpha(alpha);
            }
            else if(Brightness == 1f)
            {
                //RESET BRIGHTNESS to 1f or reset ColorFilter
                if (FilterColor.HasValue)
                {
                    base.Color = SKColors.Black; //SKColors mix with ColorFilters --> results in wrong Colors for Colorfilter

                    base.ColorFilter = SKColorFilter.CreateLighting(base.Color, FilterColor.Value);
                }                    
                else
                    Reset();
            }
        }
    }
}
