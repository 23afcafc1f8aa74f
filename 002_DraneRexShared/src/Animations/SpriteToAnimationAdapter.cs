/*
 * Lets a standalone sprite and one tween act as an item in an animation sequence. Start makes the
 * sprite visible and runs the tween. The sprite's sequence-complete event becomes this item's
 * ON_ANIMATION_COMPLETE, and then the handler detaches itself. Pause and Stop only detach the
 * handler, and Resume reruns the whole tween unless completion has already happened.
 */
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Shared.Animations
{
    internal class SpriteToAnimationAdapter : AnimationSequenceItem, IAnimationSequenceItem, ISprite
    {
        public override event SpriteSequenceEventHandler ON_ANIMATION_COMPLETE;

        private bool _finished;

        private ISprite sprite;

        private TweenArgs tween;

        public SpriteToAnimationAdapter(CanvasProperties canvasProps, ISprite sprite, TweenArgs tween) : base(canvasProps)
        {
            this.sprite = sprite;
            this.tween = tween;
        }

        private void _Animate()
        {
            sprite.IsVisible = true;
            sprite.CreateTween(tween);
            sprite.SPRITE_SEQUENCE_COMPLETE += _OnComplete;
        }

        private void _OnComplete(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            // Set before the event is raised, so a handler that calls Resume sees the item as done
            // and does not replay the tween.
            _finished = true;
            ON_ANIMATION_COMPLETE?.Invoke(this, e);
            sprite.SPRITE_SEQUENCE_COMPLETE -= _OnComplete;
        }

        public override void Destroy()
        {
            sprite.SPRITE_SEQUENCE_COMPLETE -= _OnComplete;
            base.Destroy();
        }

        public override void Start()
        {
            _finished = false;
            _Animate();
        }

        public override void Stop()
        {
            sprite.SPRITE_SEQUENCE_COMPLETE -= _OnComplete;
        }

        public override void Pause()
        {
            sprite.SPRITE_SEQUENCE_COMPLETE -= _OnComplete;
        }

        public override void Resume()
        {
            if (!_finished)
            {
                _Animate ();
            }
        }
    }
}
