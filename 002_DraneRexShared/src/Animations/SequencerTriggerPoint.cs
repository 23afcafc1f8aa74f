/*
 * Acts as a timed pause inside an animation sequence. Start raises ON_ANIMATION_TRIGGER_POINT at
 * once, then runs a tween on the wrapped sprite that lasts postDelayTimeMs and sets no values.
 * When that sprite reports its sequence complete, the item raises ON_ANIMATION_COMPLETE. The
 * _finished flag lets Resume restart the wait only while completion has not yet been raised.
 */
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.Animations
{
    internal class SequencerTriggerPoint : AnimationSequenceItem, IAnimationSequenceItem, ISprite
    {
        public override event SpriteSequenceEventHandler ON_ANIMATION_TRIGGER_POINT;

        public override event SpriteSequenceEventHandler ON_ANIMATION_COMPLETE;

        private bool _finished;

        private ISprite sprite;

        private TweenArgs tweenArgs;

        public SequencerTriggerPoint(CanvasProperties canvasProps, ISprite sprite, int postDelayTimeMs) : base(canvasProps, new SprArgs())
        {
            this.sprite = sprite;

            // Empty values and properties make this tween a plain delay of Duration length on the
            // wrapped sprite.
            tweenArgs = new TweenArgs {
                Duration = postDelayTimeMs,
                TweenValues = new TweenValues (),
                TweenProperties = new TweenProperties() 
            };
        }

        private void _Animate(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            sprite.CreateTween(tweenArgs);
            // The handler is attached after the tween starts and does not check the event ID, so
            // any completed sequence on this sprite ends the wait.
            sprite.SPRITE_SEQUENCE_COMPLETE += _WaitComplete;
         }

        private void _WaitComplete(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            sprite.CreateTween(tweenArgs);

            sprite.SPRITE_SEQUENCE_COMPLETE -= _WaitComplete;

            if (ON_ANIMATION_COMPLETE != null)
                ON_ANIMATION_COMPLETE(this, e);

            _finished = true;
        }

        public override void Destroy()
        {
            sprite.SPRITE_SEQUENCE_COMPLETE -= _WaitComplete;
            base.Destroy();
        }

        override public void Start()
        {
            _finished = false;
            if (ON_ANIMATION_TRIGGER_POINT != null)
                ON_ANIMATION_TRIGGER_POINT (this, new SpriteSequenceEventEventArgs ());
            _Animate(sprite, new SpriteSequenceEventEventArgs());
        }

        override public void Stop()
        {
            sprite.SPRITE_SEQUENCE_COMPLETE -= _WaitComplete;
        }

        override public void Pause()
        {
            sprite.SPRITE_SEQUENCE_COMPLETE -= _WaitComplete;
        }

        override public void Resume()
        {
            // Pause only detached the handler, so Resume starts a new wait of the full duration
            // rather than the time left.
            if (!_finished)
            {
                _Animate(sprite, new SpriteSequenceEventEventArgs ());
            }
        }
    }
}
