using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXSprites;
using SkiaSharp;

namespace DraneRex.Shared.GFXGameEngine
{
    /// <summary>
    /// Base of every drawable scene. It owns the stage (the root of the sprite tree), lays out the
    /// Canvas, Window and Content rectangles from a CanvasConfig, buffers the stage on every logic
    /// frame and draws the newest buffer, and passes touches to the touchable sprites.
    /// </summary>
    public class TouchableCanvasWindow
    {
        protected ISprite stage;

        private readonly DrawManager drawManager;

        /// <summary>
        /// While false, OnTouch ignores touches. Pause turns it off; subclasses turn it on again.
        /// </summary>
        public bool SceneIsTouchable { get; set; } = true;

        /// <summary>
        /// Window width over the standard width, so layout sizes given for the standard
        /// dimensions are multiplied by it.
        /// </summary>
        public float CanvasScale { get; }

        /// <summary>
        /// The whole canvas.
        /// </summary>
        public float CanvasLeft { get; }
        public float CanvasTop { get; }
        public float CanvasWidth { get; }
        public float CanvasHeight { get; }
        public float CanvasRight => CanvasLeft + CanvasWidth;
        public float CanvasBottom => CanvasTop + CanvasHeight;

        /// <summary>
        /// The canvas less its margins, narrowed or shortened (and centred) to keep its H/W within
        /// the allowed range.
        /// </summary>
        public float WindowLeft { get; }
        public float WindowTop { get; }
        public float WindowWidth { get; }
        public float WindowHeight { get; }
        public float WindowRight => WindowLeft + WindowWidth;
        public float WindowBottom => WindowTop + WindowHeight;

        /// <summary>
        /// The window less its padding.
        /// </summary>
        public float ContentLeft { get; }
        public float ContentTop { get; }
        public float ContentWidth { get; }
        public float ContentHeight { get; }
        public float ContentRight => ContentLeft + ContentWidth;
        public float ContentBottom => ContentTop + ContentHeight;
        public float ContentCenterX => ContentLeft + ContentWidth * 0.5f;
        public float ContentCenterY => ContentTop + ContentHeight * 0.5f;

        /// <summary>
        /// The allowed H/W range is constrainedAspectRatio times the H/W of standardDimensions.
        /// </summary>
        public TouchableCanvasWindow(CanvasConfig canvasConfig)
        {
            CanvasWidth = canvasConfig.CanvasSize.W;
            CanvasHeight = canvasConfig.CanvasSize.H;

            Margin2D margins = canvasConfig.CanvasMargins;
            float spaceWidth = CanvasWidth - margins.Left - margins.Right;
            float spaceHeight = CanvasHeight - margins.Top - margins.Bottom;
            float standardRatio = canvasConfig.StandardDimensions.H / canvasConfig.StandardDimensions.W;
            float maxRatio = canvasConfig.ConstrainedAspectRatio.Max * standardRatio;
            float minRatio = canvasConfig.ConstrainedAspectRatio.Min * standardRatio;

            WindowWidth = spaceWidth;
            WindowHeight = spaceHeight;
            if (spaceHeight > spaceWidth * maxRatio)
                WindowHeight = spaceWidth * maxRatio;
            else if (spaceHeight < spaceWidth * minRatio)
                WindowWidth = spaceHeight / minRatio;

            WindowLeft = CanvasLeft + margins.Left + (spaceWidth - WindowWidth) * 0.5f;
            WindowTop = CanvasTop + margins.Top + (spaceHeight - WindowHeight) * 0.5f;

            Margin2D padding = canvasConfig.Padding;
            ContentLeft = WindowLeft + padding.Left;
            ContentTop = WindowTop + padding.Top;
            ContentWidth = WindowWidth - padding.Left - padding.Right;
            ContentHeight = WindowHeight - padding.Top - padding.Bottom;

            CanvasScale = WindowWidth / canvasConfig.StandardDimensions.W;

            stage = new Stage();
            drawManager = new DrawManager(canvasConfig.CanvasSize);
            LogicFrameController.OnBufferFrame += _BufferFrame;
        }

        /// <summary>
        /// Tweens and timers run from their creation and the stage is buffered from construction,
        /// so there is nothing left to start here.
        /// </summary>
        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
            _PauseScene();
        }

        public virtual void Pause()
        {
            _PauseScene();
        }

        public virtual void Resume()
        {
            stage.OnResume();
        }

        public virtual void Destroy()
        {
            LogicFrameController.OnBufferFrame -= _BufferFrame;
            stage.Destroy();
            drawManager.Destroy();
        }

        /// <summary>
        /// Stops touches, tweens and timers before the view goes away.
        /// </summary>
        public virtual void PrepareToDestroy()
        {
            _PauseScene();
        }

        /// <summary>
        /// Draws the newest buffered frame.
        /// </summary>
        public virtual void UpdateVisualState(SKCanvas canvas)
        {
            drawManager.Draw(canvas);
        }

        /// <summary>
        /// Passes the touch to each visible, touchable sprite, top-most first, until a handler sets
        /// StopPropagation; the handlers do their own hit tests. A touch no handler stopped goes
        /// to OnBackgroundTouched. Returns whether a handler stopped it.
        /// </summary>
        public virtual bool OnTouch(object sender, SpriteTouchedEventArgs args)
        {
            if (!SceneIsTouchable)
                return false;

            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                _DispatchTouch(stage, args);

                if (!args.StopPropagation)
                    OnBackgroundTouched(args.EventType);
            }

            return args.StopPropagation;
        }

        /// <summary>
        /// Called for a touch that no sprite stopped.
        /// </summary>
        public virtual void OnBackgroundTouched(SpriteTouchedEventType touchType)
        {
        }

        /// <summary>
        /// Children are visited last-drawn first, each before its parent. The index is checked
        /// again on every step because handlers may remove or reorder sprites.
        /// </summary>
        private static void _DispatchTouch(ISprite sprite, SpriteTouchedEventArgs args)
        {
            if (sprite == null || !sprite.IsVisible)
                return;

            var children = sprite.Children;
            for (int i = children.Count - 1; i >= 0 && !args.StopPropagation; i--)
            {
                if (i < children.Count)
                    _DispatchTouch(children[i], args);
            }

            if (!args.StopPropagation && sprite.IsTouchable)
                sprite.CheckTouchedEvent(sprite, args);
        }

        private void _PauseScene()
        {
            SceneIsTouchable = false;
            stage.OnPause();
        }

        private void _BufferFrame()
        {
            drawManager.BufferDrawCommands(stage);
        }
    }
}
