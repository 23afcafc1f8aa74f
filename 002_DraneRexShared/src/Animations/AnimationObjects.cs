/*
 * Declares the contracts for animations. IAnimationCanvas is drawn each frame onto a Skia canvas
 * through UpdateVisualState, is driven by Start, Pause, Resume, Stop, FadeOut, PrepareToDestroy
 * and Destroy, reports completion and trigger points as events, and exposes global bounds, inset
 * margins and touch handlers. IAnimationSequenceItem is a sprite that raises the same two events,
 * typed with a sprite sender, and has its own start, stop, pause and resume.
 */
using System;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GameObjects;
using SkiaSharp;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.Audio;

using DraneRex.Shared.Helpers;


namespace DraneRex.Shared.Animations
{
    public delegate void AnimationExitEventHandler(object sender, EventArgs args);

    public interface IAnimationCanvas
    {
        event EventHandler ON_ANIMATION_COMPLETE;
        event EventHandler ON_ANIMATION_TRIGGER_POINT;
        void UpdateVisualState(SKCanvas canvas);
        void Stop();

        int AnimationTopGlobal { get; }
        int AnimationLeftGlobal { get; }
        int AnimationRightGlobal { get; }
        int AnimationBottomGlobal { get; }

        /// <summary>
        /// Keeps the outer edge of animation clear of system UI.
        /// </summary>
        int AnimationInsetWindowMarginTopGlobal { get; }
        int AnimationInsetWindowMarginLeftGlobal { get; }
        int AnimationInsetWindowMarginRightGlobal { get; }
        int AnimationInsetWindowMarginBottomGlobal { get; }

        void OnBackgroundTouched(SpriteTouchedEventType touchType);

        void Start();

        void Pause();

        void Resume();

        void Destroy();

        void FadeOut();

        void PrepareToDestroy();

        bool OnTouch(object sender, SpriteTouchedEventArgs args);
    }

    public interface IAnimationSequenceItem : ISprite
    {
        event SpriteSequenceEventHandler ON_ANIMATION_COMPLETE;
        event SpriteSequenceEventHandler ON_ANIMATION_TRIGGER_POINT;

        void Stop();

        void Start();

        void Pause();

        void Resume();
    }
}
