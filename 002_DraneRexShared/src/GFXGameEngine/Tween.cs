/*
 * Animates a sprite's values on the logic frames. A TweenArgs gives the target, the end values,
 * the length of one leg and the TweenProperties for easing, delay, repeats and reflection. After
 * Start subscribes the tween to LogicFrameController.OnLogicFrame, each frame past the delay
 * becomes a leg index and a progress, which is eased and used to interpolate from the start values
 * read off the target to the end values. The result is raised through TweenChanged for
 * ApplyChanges to copy onto the sprite, since the tween itself only reads the target. After the
 * last frame it unsubscribes and raises TweenComplete.
 */
using System;
using DraneRex.Shared.GFXSprites;
using SkiaSharp;

namespace DraneRex.Shared.GFXGameEngine
{
    public class TweenArgs
    {
        /// <summary>
        /// The sprite whose values the tween starts from and changes; Sprite.CreateTween fills in
        /// itself when this is null.
        /// </summary>
        public ISprite Target { get; set; }
        public TweenValues TweenValues { get; set; }
        /// <summary>
        /// Length of one leg in ms.
        /// </summary>
        public float Duration { get; set; }
        public TweenProperties TweenProperties { get; set; }
        public string ID { get; set; }
    }

    public class TweenProperties
    {
        public EaseType Ease { get; set; }
        /// <summary>
        /// Wait in ms before the first leg.
        /// </summary>
        public float Delay { get; set; }
        /// <summary>
        /// Number of legs: 0 and 1 run once, -1 runs until cancelled.
        /// </summary>
        public int Repeat { get; set; }
        /// <summary>
        /// Every second leg runs backwards, so Repeat = 2 goes there and back.
        /// </summary>
        public bool Reflect { get; set; }
    }

    /// <summary>
    /// End values of a tween; only the values that are set are tweened.
    /// </summary>
    public class TweenValues
    {
        public float? X;
        public float? Y;
        public float? Left;
        public float? Top;
        public float? Bottom;
        public float? CenterX;
        public float? Alpha;
        public float? Scale;
        public float? Rotation;
        public SKColor? FillColor;

        /// <summary>
        /// Copies only the non-null values, in field order; a target without PaintProperties skips
        /// FillColor silently because of the null-conditional call.
        /// </summary>
        public void ApplyChanges(ISprite target)
        {
            if (X != null)
                target.X = (float)X;

            if (Y != null)
                target.Y = (float)Y;

            if (Left != null)
                target.Left = (float)Left;

            if (Top != null)
                target.Top = (float)Top;

            if (Bottom != null)
                target.Bottom = (float)Bottom;

            if (CenterX != null)
                target.CenterX = (float)CenterX;

            if (Alpha != null)
                target.Alpha = (float)Alpha;

            if (Scale != null)
                target.Scale = (float)Scale;

            if (Rotation != null)
                target.Rotation = (float)Rotation;

            if (FillColor != null)
                target.PaintProperties?.SetFillColor((SKColor)FillColor);
        }
    }

    public class TweenEventArgs : EventArgs
    {
        public string ID { get; set; }
        /// <summary>
        /// The values the target should have now.
        /// </summary>
        public TweenValues tweenValues { get; set; }
    }

    /// <summary>
    /// Moves the set TweenValues of its target from where they are when the delay ends to their end
    /// values, on the logic frames. Each frame raises TweenChanged with the current values, which
    /// the owning sprite applies to the target; the last frame is followed by TweenComplete.
    /// </summary>
    public class Tween
    {
        public delegate void TweenEventHandler(TweenEventArgs args);

        public event TweenEventHandler TweenComplete;
        public event TweenEventHandler TweenChanged;

        /// <summary>
        /// Overshoot constants of the BACK curves: 1.70158 makes OUT_BACK peak about 10% past the
        /// end near t = 0.58, and 3 makes OUT_BACK_BIG peak 25% past it at t = 0.5.
        /// </summary>
        private const float BACK_OVERSHOOT = 1.70158f;
        private const float BACK_OVERSHOOT_BIG = 3f;

        private readonly TweenArgs _args;
        private readonly TweenValues _endValues;
        private readonly TweenProperties _properties;
        private readonly TweenValues _startValues = new TweenValues();
        /// <summary>
        /// One instance, whose tweenValues is overwritten every frame, so a handler that keeps the
        /// values must copy them.
        /// </summary>
        private readonly TweenEventArgs _eventArgs;
        private float _elapsed;
        private bool _hasStartValues;
        private bool _isRunning;
        private bool _isPaused;

        public ISprite Target => _args.Target;

        public Tween(TweenArgs args)
        {
            _args = args;
            _endValues = args.TweenValues ?? new TweenValues();
            _properties = args.TweenProperties ?? new TweenProperties();
            _eventArgs = new TweenEventArgs { ID = args.ID, tweenValues = new TweenValues() };
        }

        public void Start()
        {
            _elapsed = 0;
            _hasStartValues = false;
            _isRunning = true;
            LogicFrameController.OnLogicFrame += _OnLogicFrame;
        }

        /// <summary>
        /// While paused, _OnLogicFrame returns before adding the frame time, so paused time counts
        /// toward neither the delay nor the legs.
        /// </summary>
        public void Pause()
        {
            _isPaused = true;
        }

        public void Resume()
        {
            _isPaused = false;
        }

        public void Destroy()
        {
            _Stop();
            TweenComplete = null;
            TweenChanged = null;
        }

        /// <summary>
        /// Raises TweenChanged with the values the tween would end on.
        /// </summary>
        public void ToFinalPosition()
        {
            // With Reflect and an even positive Repeat the last leg runs backwards and ends at the
            // start values, so progress 0; otherwise 1. The tween keeps running afterwards.
            _SetCurrentValues(_properties.Reflect && _properties.Repeat > 0 && _properties.Repeat % 2 == 0 ? 0f : 1f);
            TweenChanged?.Invoke(_eventArgs);
        }

        private void _OnLogicFrame(float frameTime)
        {
            if (!_isRunning || _isPaused)
                return;

            _elapsed += frameTime;
            float time = _elapsed - _properties.Delay;

            if (time < 0)
                return;

            // Repeat 0 and 1 both give one leg; -1 also gives one leg but never finishes while the
            // duration is positive.
            bool isForever = _properties.Repeat < 0;
            int legs = Math.Max(1, _properties.Repeat);
            float duration = _args.Duration;
            // A duration of 0 or less finishes on the first frame after the delay, so the division
            // below never runs with it.
            bool isFinished = duration <= 0 || (!isForever && time >= duration * legs);

            // Example: Duration 200, Repeat 2, Reflect; time 300 gives leg 1 and legProgress 0.5,
            // and time 450 is past 400, so it finishes at leg 1 with progress 1.
            int leg = isFinished ? legs - 1 : (int)(time / duration);
            float legProgress = isFinished ? 1f : (time - leg * duration) / duration;

            // Odd legs are mirrored before easing, so in the example above the finished frame
            // eases progress 0 and lands on the start values.
            _SetCurrentValues(_Ease(_properties.Ease, _properties.Reflect && leg % 2 == 1 ? 1f - legProgress : legProgress));
            TweenChanged?.Invoke(_eventArgs);

            // A TweenChanged handler may already have stopped or destroyed the tween; the check
            // keeps TweenComplete from being raised for it.
            if (isFinished && _isRunning)
            {
                _Stop();
                TweenComplete?.Invoke(_eventArgs);
            }
        }

        private void _Stop()
        {
            _isRunning = false;
            LogicFrameController.OnLogicFrame -= _OnLogicFrame;
        }

        /// <summary>
        /// Start values are read from the target once, when the delay is over (or at
        /// ToFinalPosition).
        /// </summary>
        private void _SetCurrentValues(float progress)
        {
            ISprite target = _args.Target;
            TweenValues start = _startValues;
            TweenValues end = _endValues;

            if (!_hasStartValues)
            {
                _hasStartValues = true;
                start.X = target.X;
                start.Y = target.Y;
                start.Left = target.Left;
                start.Top = target.Top;
                start.Bottom = target.Bottom;
                start.CenterX = target.CenterX;
                start.Alpha = target.Alpha;
                start.Scale = target.Scale;
                start.Rotation = target.Rotation;
                // Without PaintProperties the colour starts at its end value, so the cast in the
                // FillColor step never meets a null start when an end colour is set.
                start.FillColor = target.PaintProperties?.FillColor ?? end.FillColor;
            }

            TweenValues current = _eventArgs.tweenValues;
            current.X = _Lerp(start.X, end.X, progress);
            current.Y = _Lerp(start.Y, end.Y, progress);
            current.Left = _Lerp(start.Left, end.Left, progress);
            current.Top = _Lerp(start.Top, end.Top, progress);
            current.Bottom = _Lerp(start.Bottom, end.Bottom, progress);
            current.CenterX = _Lerp(start.CenterX, end.CenterX, progress);
            current.Alpha = _Lerp(start.Alpha, end.Alpha, progress);
            current.Scale = _Lerp(start.Scale, end.Scale, progress);
            current.Rotation = _Lerp(start.Rotation, end.Rotation, progress);
            // An unset end colour stays null, so ApplyChanges leaves the sprite's colour alone.
            current.FillColor = end.FillColor == null ? null : _LerpColor((SKColor)start.FillColor, (SKColor)end.FillColor, progress);
        }

        private static float? _Lerp(float? start, float? end, float progress)
        {
            // Returns null for an unset end value so that field is not applied. Example: start 10,
            // end 50, progress 0.25 gives 20; eased progress above 1 goes past 50.
            return end == null ? null : start + (end - start) * progress;
        }

        private static SKColor _LerpColor(SKColor start, SKColor end, float progress)
        {
            return new SKColor(_LerpByte(start.Red, end.Red, progress), _LerpByte(start.Green, end.Green, progress),
                _LerpByte(start.Blue, end.Blue, progress), _LerpByte(start.Alpha, end.Alpha, progress));
        }

        private static byte _LerpByte(byte start, byte end, float progress)
        {
            // The clamp matters because BACK and ELASTIC curves leave 0..1; start 200, end 255,
            // progress 1.1 gives 260.5, which is clamped to 255, and the cast drops fractions.
            return (byte)Math.Clamp(start + (end - start) * progress, 0f, 255f);
        }

        /// <summary>
        /// The eased progress for a linear progress t of 0..1; every curve gives 0 at 0 and 1 at 1.
        /// The BACK curves overshoot, OUT_BACK_BIG further than OUT_BACK.
        /// </summary>
        private static float _Ease(EaseType ease, float t)
        {
            switch (ease)
            {
                case EaseType.IN_SINE:
                    return 1f - MathF.Cos(t * MathF.PI * 0.5f);
                case EaseType.OUT_SINE:
                    return MathF.Sin(t * MathF.PI * 0.5f);
                case EaseType.IN_OUT_SINE:
                    return -(MathF.Cos(MathF.PI * t) - 1f) * 0.5f;
                case EaseType.IN_BACK:
                    return (BACK_OVERSHOOT + 1f) * t * t * t - BACK_OVERSHOOT * t * t;
                case EaseType.OUT_BACK:
                    return _OutBack(t, BACK_OVERSHOOT);
                case EaseType.OUT_BACK_BIG:
                    return _OutBack(t, BACK_OVERSHOOT_BIG);
                case EaseType.IN_OUT_BACK:
                    // The overshoot is scaled by 1.525 (about 2.59) because each half of the curve
                    // covers only half the time.
                    float s = BACK_OVERSHOOT * 1.525f;
                    return t < 0.5f
                        ? (2f * t) * (2f * t) * ((s + 1f) * 2f * t - s) * 0.5f
                        : ((2f * t - 2f) * (2f * t - 2f) * ((s + 1f) * (2f * t - 2f) + s) + 2f) * 0.5f;
                case EaseType.OUT_ELASTIC:
                    // The ends are returned exactly, because the formula at t = 1 is only close to
                    // 1, and t outside 0..1 is held at the nearest end.
                    if (t <= 0f || t >= 1f)
                        return t <= 0f ? 0f : 1f;
                    return MathF.Pow(2f, -10f * t) * MathF.Sin((10f * t - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
                case EaseType.OUT_BOUNCE:
                    return _OutBounce(t);
                default:
                    return t;
            }
        }

        /// <summary>
        /// With u = t - 1 the curve gives 0 at t = 0, since 1 - (overshoot + 1) + overshoot is 0,
        /// and exactly 1 at t = 1.
        /// </summary>
        private static float _OutBack(float t, float overshoot)
        {
            float u = t - 1f;
            return 1f + (overshoot + 1f) * u * u * u + overshoot * u * u;
        }

        /// <summary>
        /// Four parabolic arcs with curvature n: the first rises from 0 to 1 at t = 1/d, and each
        /// later one dips to 0.75, 0.9375 and 0.984375 and returns to 1 at its end.
        /// </summary>
        private static float _OutBounce(float t)
        {
            const float n = 7.5625f;
            const float d = 2.75f;

            if (t < 1f / d)
                return n * t * t;

            if (t < 2f / d)
            {
                t -= 1.5f / d;
                return n * t * t + 0.75f;
            }

            if (t < 2.5f / d)
            {
                t -= 2.25f / d;
                return n * t * t + 0.9375f;
            }

            // The last arc spans 2.5/d to 1; at t = 1 the shifted t is 0.125/d, whose square times
            // n is 0.015625, giving exactly 1.
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
