/*
 * Renders text as a bitmap sprite that starts hidden at zero alpha and, on Start, becomes visible
 * and tweens its alpha to 1 over fadeInTime with an out-sine ease. The sprite's own
 * sequence-complete event sets _finished and is re-raised as ON_ANIMATION_COMPLETE, so a sequencer
 * can wait on the label like any IAnimationSequenceItem. Stop and Pause detach that completion
 * handler, and Resume replays the fade only if it has not yet finished.
 */
using System;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.Animations
{
    class FadeInLabel : TextRenderedAsBitmap, ISprite, IAnimationSequenceItem
    {
        public event SpriteSequenceEventHandler ON_ANIMATION_COMPLETE;
        public event SpriteSequenceEventHandler ON_ANIMATION_TRIGGER_POINT;

        /// <summary>
        /// Set once the fade completes; Resume reads it so a finished label is not animated again.
        /// </summary>
        private bool _finished = false;

        private float fadeInTime;

        public FadeInLabel(CanvasProperties canvasProps, SprArgs args, PaintAttributes paintAttributes, String text, float maxWidth, float fadeInTime) : base(args, paintAttributes, text, maxWidth, true)
        {
            // Hidden and fully transparent until Start, so the label stays out of view until its
            // turn in the sequence.
            IsVisible = false;
            Alpha = 0;
            this.fadeInTime = fadeInTime;
        }

        private void _AnimateLabel()
        {
            IsVisible = true;
            CreateTween(new TweenArgs()
            {
                Duration = fadeInTime,
                TweenValues = new TweenValues()
                {
                    Alpha = 1f,
                },
                TweenProperties = new TweenProperties()
                {
                    Ease = EaseType.OUT_SINE
                }
            });

            // _OnComplete detaches itself, so each call of _AnimateLabel adds exactly one handler
            // that fires once.
            SPRITE_SEQUENCE_COMPLETE += _OnComplete;

           
            CreateTimer(new FrameTimerArgs() { Repeat = 1, Duration = 248f });
            TIMER_FIRED += PlayAudioSound;
            
        }

        private void PlayAudioSound(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            // Detaches through the sender so this handler runs once per timer.
            sender.TIMER_FIRED -= PlayAudioSound;           
        }

        private void _OnComplete(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            _finished = true;
            ON_ANIMATION_COMPLETE?.Invoke(this, e);
            SPRITE_SEQUENCE_COMPLETE -= _OnComplete;
        }

        public override void Destroy()
        {
            // Detaching before base teardown stops a late sequence-complete event from raising
            // ON_ANIMATION_COMPLETE for a destroyed label.
            SPRITE_SEQUENCE_COMPLETE -= _OnComplete;
            base.Destroy();
        }

        public void Start()
        {
            _AnimateLabel();        
        }

        public void Stop()
        {
            SPRITE_SEQUENCE_COMPLETE -= _OnComplete;
        }

        public void Pause()
        {
            SPRITE_SEQUENCE_COMPLETE -= _OnComplete;
        }

        public void Resume()
        {
            if (!_finished)
            {
                // Creates a new alpha tween and re-attaches the completion handler.
                _AnimateLabel();
            }
        }
    }

}
