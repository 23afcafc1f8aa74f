using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
// ============================ GFX engine ============================
namespace DraneRex.Shared.GFXGameEngine
{
    using DraneRex.Shared.GFXSprites;

    public class SpriteSequenceEventEventArgs : EventArgs
    {
        public string ID { get; set; }
    }

    public class SpriteTouchedEventArgs : EventArgs
    {
        public float X { get; set; }
        public float Y { get; set; }
        public SpriteTouchedEventType EventType { get; set; }
        public bool StopPropagation { get; set; }
        public static int LongPressTimeout;          // Droid only (ValuesSetup.cs:153)
    }

    public class PaintAttributes
    {
        public static float DARKEN_MULTIPLIER = 0.8f;
        public static float HIGHLIGHT_MULTIPLIER = 1.2f;
        public SKPaint Fill { get; set; }
        public SKPaint Stroke { get; set; }
        public float Alpha { get; set; }
        public float Brightness { get; set; }
        public void SetDimSwitchOn(bool on, float brightness) { }
        public void SetFillColor(SKColor c) { }
        public void SetStrokeColor(SKColor c) { }
        public void SetCurrentColorsAsDefault() { }
        public PaintAttributes SetAsDefaultValues() { return this; }
        public void SetHighlighted() { }
        public void SetDarkened() { }
    }

    public class Size2D
    {
        public float W;
        public float H;
        public Size2D(float w, float h) { W = w; H = h; }
    }
    public struct Point2D
    {
        public float X;
        public float Y;
        public Point2D(float x, float y) { X = x; Y = y; }
    }
    public struct Vertex
    {
        public float X;
        public float Y;
        public Vertex(float x, float y) { X = x; Y = y; }
    }
    public struct Margin2D
    {
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;
        public Margin2D(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }
    public struct MinMax
    {
        public float Min;
        public float Max;
        public MinMax(float min, float max) { Min = min; Max = max; }
    }

    public class CanvasConfig
    {
        public CanvasConfig(Size2D aCanvasSize, Size2D standardDimensions, MinMax constrainedAspectRatio, Margin2D canvasMargins, Margin2D aPadding) { }
    }

    public class TouchableCanvasWindow
    {
        protected ISprite stage;
        public bool SceneIsTouchable { get; set; }
        public float CanvasScale { get; }
        public float CanvasLeft { get; }
        public float CanvasTop { get; }
        public float CanvasRight { get; }
        public float CanvasBottom { get; }
        public float CanvasWidth { get; }
        public float CanvasHeight { get; }
        public float WindowLeft { get; }
        public float WindowTop { get; }
        public float WindowRight { get; }
        public float WindowBottom { get; }
        public float WindowWidth { get; }
        public float WindowHeight { get; }
        public float ContentLeft { get; }
        public float ContentTop { get; }
        public float ContentRight { get; }
        public float ContentBottom { get; }
        public float ContentWidth { get; }
        public float ContentHeight { get; }
        public float ContentCenterX { get; }
        public float ContentCenterY { get; }
        public TouchableCanvasWindow(CanvasConfig canvasConfig) { }
        public virtual void Start() { }
        public virtual void Stop() { }
        public virtual void Pause() { }
        public virtual void Resume() { }
        public virtual void Destroy() { }
        public virtual void PrepareToDestroy() { }
        public virtual void UpdateVisualState(SKCanvas canvas) { }
        public virtual bool OnTouch(object sender, SpriteTouchedEventArgs args) { return false; }
    }

    public class Tween
    {
        public delegate void TweenEventHandler(TweenEventArgs args);
        public event TweenEventHandler TweenComplete;
        public event TweenEventHandler TweenChanged;
        public Tween(TweenArgs args) { }
        public void Start() { }
        public void Pause() { }
        public void Resume() { }
        public void Destroy() { }
        public void ToFinalPosition() { }
    }
    public class TweenArgs
    {
        public ISprite Target { get; set; }
        public TweenValues TweenValues { get; set; }
        public float Duration { get; set; }
        public TweenProperties TweenProperties { get; set; }
        public string ID { get; set; }
    }
    public class TweenEventArgs : EventArgs
    {
        public string ID { get; set; }
        public TweenValues tweenValues { get; set; }
    }
    public class TweenProperties
    {
        public EaseType Ease { get; set; }
        public float Delay { get; set; }
        public int Repeat { get; set; }
        public bool Reflect { get; set; }
    }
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
        public void ApplyChanges(ISprite target) { }
    }

    public class FrameTimer
    {
        public delegate void FrameTimerEventHandler(FrameTimerEventArgs args);
        public event FrameTimerEventHandler TimerComplete;
        public event FrameTimerEventHandler TimerFired;
        public event FrameTimerEventHandler TimerStarted;
        public FrameTimer(FrameTimerArgs args) { }
        public void Start() { }
        public void Pause() { }
        public void Resume() { }
        public void Destroy() { }
        public void ToFinalPosition() { }
    }
    public class FrameTimerArgs
    {
        public float Duration { get; set; }
        public int Repeat { get; set; } = 1;
        public string ID { get; set; }
    }
    public class FrameTimerEventArgs : EventArgs
    {
        public string ID { get; set; }
    }

    public static class LogicFrameController
    {
        public static event LogicFrameEventHandler OnLogicFrame;
        public static float TargetFrameTime = 1000f / 60f;
        public static readonly object lockLogicForMultiThreads = new object();
        public static bool IsRunning { get; private set; }
        public static int LogicFrameCount { get; private set; }
        public static double LastLogicFrameDuration;
        public static double LastCalcFrameDuration;
        public static double LastBufferFrameDuration;
        public static void Start() { }
        public static void Stop() { }
        public static void OnApplicationResumed() { }
    }
}

namespace DraneRex.Shared.GFXSprites
{
    public class SprArgs
    {
        public float X;
        public float Y;
        public float W;
        public float H;
        public float AnchorX;
        public float AnchorY;
        public float ScaleAnchorX = 0.5f;
        public float ScaleAnchorY = 0.5f;
        public float Radius;
        public float Rotation;
        public float Alpha = 1f;
        public float Brightness = 1f;
        public float Scale = 1f;
        private float? _sx, _sy;
        public float ScaleX { get => _sx ?? Scale; set => _sx = value; }
        public float ScaleY { get => _sy ?? Scale; set => _sy = value; }
        public bool IsVisible = true;
        public float? Left;
        public float? Right;
        public float? Top;
        public float? Bottom;
        public float? CenterX;
        public float? CenterY;
    }
}

namespace DraneRex.Shared.GFXCanvasDrawing
{
    using DraneRex.Shared.GFXSprites;
    public class SpriteFontTextMetrics
    {
        public SpriteFontTextMetrics(string textValue, float offsetY, SKPaint textPaint) { }
    }
    public static class SpriteFont
    {
        public static void DrawText(SKCanvas canvas, SpriteFontTextMetrics metrics, BitmapMaskPaint alphaPaint) { }
    }
}

