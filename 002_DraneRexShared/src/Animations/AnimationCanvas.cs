/*
 * Base canvas for diagram and level-complete animations. It exposes the region animations may use
 * through overridable bounds and relays the end of a sequence and mid-sequence trigger points as
 * events. It can also fade its stage to transparent before reporting completion. When debug stats
 * are enabled in config, a debug text sprite is put on the stage at construction, refreshed on
 * every visual update and raised to the front on Start.
 */
using Plugin.InAppBilling;
using SkiaSharp;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameLoops;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Config;
using System;

namespace DraneRex.Shared.Animations
{
    /// <summary>
    /// Used for animating drawings of diagrams. This does have a debug text setting.
    /// Extended to be used for Level Complete Animations.
    /// </summary>
    public class AnimationCanvas : ConfiguredCanvasWindow, IAnimationCanvas
    {
        /// <summary>
        /// Raised by OnSequenceFinished, either directly by a subclass or when FadeOut's tween
        /// completes; listeners get this canvas as sender and empty args.
        /// </summary>
        public event EventHandler ON_ANIMATION_COMPLETE;
        /// <summary>
        /// Raised by OnTriggerPoint so listeners can react part-way through an animation, not only
        /// at its end.
        /// </summary>
        public event EventHandler ON_ANIMATION_TRIGGER_POINT;

        /// <summary>
        /// Stays null unless debug stats are on and the stage existed at construction, so every use
        /// checks for null first.
        /// </summary>
        DebugText debugText;

        /// <summary>
        /// These bounds default to the whole window, 0 to WindowWidth by 0 to WindowHeight
        /// truncated to int; subclasses override them to reserve space, as the course-complete
        /// sequencer does for its top inset.
        /// </summary>
        public virtual int AnimationTopGlobal { get { return 0; } }
        public virtual int AnimationLeftGlobal { get { return 0; } }
        public virtual int AnimationRightGlobal { get { return (int)WindowWidth; } }
        public virtual int AnimationBottomGlobal { get { return (int)WindowHeight; } }
        public virtual int AnimationInsetWindowMarginTopGlobal { get { return 0; } }
        public virtual int AnimationInsetWindowMarginLeftGlobal { get { return 0; } }
        public virtual int AnimationInsetWindowMarginRightGlobal { get { return (int)WindowWidth; } }
        public virtual int AnimationInsetWindowMarginBottomGlobal { get { return (int)WindowHeight; } }


        public AnimationCanvas(CanvasConfig canvasConfig, NativeViewsOnCanvasDimensions nativeElements = null) :
            base(canvasConfig, nativeElements)
        {
            _AddDebugInfo();
        }

        /// <summary>
        /// Updates Debug info, then the base visual state.
        /// </summary>
        /// <param name="canvas"></param>
        public override void UpdateVisualState(SKCanvas canvas)
        {
            if (debugText != null)
                debugText.Update();
            base.UpdateVisualState(canvas);
        }

        /// <summary>
        /// Adds Debug Text for a number of properties.
        /// </summary>
        public void _AddDebugInfo()
        {
            if (MainConfig.Debug.IsDebugStatsShown && stage != null)
            {
                debugText = new DebugText(CanvasProps, new SprArgs
                {
                    X = ContentLeft + 10,
                    Y = ContentTop + 128
                });
                // Added now, the text can end up under sprites added later, which is why Start
                // brings it to the front again.
                stage.AddChild(debugText);
            }
        }

        public void OnSequenceFinished()
        {
            ON_ANIMATION_COMPLETE?.Invoke(this, new EventArgs());
        }

        public void OnTriggerPoint()
        {
            ON_ANIMATION_TRIGGER_POINT?.Invoke(this, new EventArgs());
        }

        public override void Start()
        {
            // Ensure Debug is top most
            if (debugText != null)
                debugText.ToFront();
            base.Start();
        }

        /// <summary>
        /// Empty override, so background touches do nothing on animation canvases.
        /// </summary>
        public override void OnBackgroundTouched(SpriteTouchedEventType touchType)
        {

        }

        public override void PrepareToDestroy()
        {
            // The stage is deactivated but kept as a child before the base teardown runs.
            stage.DeactivateButRemainChild();
            base.PrepareToDestroy();

        }

        public virtual void FadeOut()
        {

            // Cancelling first keeps any tween already running on the stage from competing with
            // the fade over its alpha.
            stage.CancelTweens();
            stage.CreateTween(new TweenArgs
            {
                TweenValues = new TweenValues
                {
                    Alpha = 0
                },
                Duration = Durations.TWEEN_TIME_FADE_OUT_MS,
                TweenProperties = new TweenProperties
                {
                    Ease = EaseType.OUT_SINE
                }
            });
            // The completion handler is attached after the tween is made; completion is signalled
            // when the fade ends.
            stage.SPRITE_SEQUENCE_COMPLETE += OnFadeOutComplete;

        }

        /// <summary>
        /// Bridges the stage's sprite-sequence event to ON_ANIMATION_COMPLETE.
        /// </summary>
        private void OnFadeOutComplete(GFXSprites.ISprite sender, SpriteSequenceEventEventArgs e)
        {
            OnSequenceFinished();
        }

    }
}
