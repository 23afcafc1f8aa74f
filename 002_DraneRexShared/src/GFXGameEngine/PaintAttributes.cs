using System;
using SkiaSharp;

namespace DraneRex.Shared.GFXGameEngine
{
    /// <summary>
    /// The fill and stroke paints a sprite draws with; either may be null. Colours are kept as set,
    /// and the paints get them with the sprite's alpha and brightness applied. The colours a paint
    /// is given first, or at SetCurrentColorsAsDefault, are what SetAsDefaultValues returns to, with
    /// the fill's first text size.
    /// </summary>
    public class PaintAttributes
    {
        /// <summary>
        /// Lightness multipliers of SetDarkened and SetHighlighted; ColorConfig sets them.
        /// </summary>
        public static float DARKEN_MULTIPLIER = 0.6f;
        public static float HIGHLIGHT_MULTIPLIER = 1.4f;

        private SKPaint _fill;
        private SKPaint _stroke;
        private SKColor _fillColor;
        private SKColor _strokeColor;
        private SKColor _defaultFillColor;
        private SKColor _defaultStrokeColor;
        private float _defaultTextSize;
        private float _alpha = 1f;
        private float _brightness = 1f;
        private float _prevBrightness = 1f;

        public SKPaint Fill
        {
            get => _fill;
            set
            {
                _fill = value;
                if (value != null)
                {
                    _fillColor = value.Color;
                    _defaultFillColor = value.Color;
                    _defaultTextSize = value.TextSize;
                    _ApplyColors();
                }
            }
        }

        public SKPaint Stroke
        {
            get => _stroke;
            set
            {
                _stroke = value;
                if (value != null)
                {
                    _strokeColor = value.Color;
                    _defaultStrokeColor = value.Color;
                    _ApplyColors();
                }
            }
        }

        /// <summary>
        /// Multiplies the alpha of the colours; clamped to 0..1 when applied.
        /// </summary>
        public float Alpha
        {
            get => _alpha;
            set
            {
                _alpha = value;
                _ApplyColors();
            }
        }

        /// <summary>
        /// Multiplies the red, green and blue of the colours.
        /// </summary>
        public float Brightness
        {
            get => _brightness;
            set
            {
                _brightness = value;
                _ApplyColors();
            }
        }

        /// <summary>
        /// The fill colour without alpha and brightness, which fill colour tweens start from.
        /// </summary>
        internal SKColor FillColor => _fillColor;

        /// <summary>
        /// As BitmapMaskPaint: the brightness is saved when dimming turns on and restored when it
        /// turns off.
        /// </summary>
        public void SetDimSwitchOn(bool on, float brightness)
        {
            if (on)
                _prevBrightness = _brightness;

            Brightness = on ? brightness * _prevBrightness : _prevBrightness;
        }

        public void SetFillColor(SKColor color)
        {
            _fillColor = color;
            _ApplyColors();
        }

        public void SetStrokeColor(SKColor color)
        {
            _strokeColor = color;
            _ApplyColors();
        }

        public void SetCurrentColorsAsDefault()
        {
            _defaultFillColor = _fillColor;
            _defaultStrokeColor = _strokeColor;
        }

        /// <summary>
        /// Back to the default colours and text size; alpha and brightness stay as the sprite set
        /// them.
        /// </summary>
        public PaintAttributes SetAsDefaultValues()
        {
            if (_fill != null)
                _fill.TextSize = _defaultTextSize;
            _fillColor = _defaultFillColor;
            _strokeColor = _defaultStrokeColor;
            _ApplyColors();
            return this;
        }

        public void SetHighlighted()
        {
            _ScaleLightness(HIGHLIGHT_MULTIPLIER);
        }

        public void SetDarkened()
        {
            _ScaleLightness(DARKEN_MULTIPLIER);
        }

        /// <summary>
        /// Scales the HSL lightness of the current colours, as ColorConfig.GetColorHighlighted does.
        /// </summary>
        private void _ScaleLightness(float multiplier)
        {
            _fillColor = _WithLightness(_fillColor, multiplier);
            _strokeColor = _WithLightness(_strokeColor, multiplier);
            _ApplyColors();
        }

        private static SKColor _WithLightness(SKColor color, float multiplier)
        {
            color.ToHsl(out float hue, out float saturation, out float lightness);
            return SKColor.FromHsl(hue, saturation, Math.Min(100f, lightness * multiplier), color.Alpha);
        }

        private void _ApplyColors()
        {
            if (_fill != null)
                _fill.Color = _Shade(_fillColor);

            if (_stroke != null)
                _stroke.Color = _Shade(_strokeColor);
        }

        private SKColor _Shade(SKColor color)
        {
            return new SKColor(_Channel(color.Red * _brightness), _Channel(color.Green * _brightness),
                _Channel(color.Blue * _brightness), _Channel(color.Alpha * _alpha));
        }

        private static byte _Channel(float value)
        {
            return (byte)Math.Clamp(value, 0f, 255f);
        }
    }
}
