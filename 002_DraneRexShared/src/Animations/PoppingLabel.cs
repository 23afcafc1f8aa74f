/*
 * Shows a text bitmap label that pops from scale 0 to 1 with an OUT_BACK_BIG ease when started,
 * then raises ON_ANIMATION_COMPLETE.
 */
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.Animations {
    class PoppingLabel : TextRenderedAsBitmap, ISprite,IAnimationSequenceItem {
        public event SpriteSequenceEventHandler ON_ANIMATION_COMPLETE;
        public event SpriteSequenceEventHandler ON_ANIMATION_TRIGGER_POINT;
        /// <summary>
        /// Set when the pop tween completes; Resume restarts the pop only while this is false.
        /// </summary>
        private bool _finished;

        public PoppingLabel(CanvasProperties canvasProps, SprArgs args, PaintAttributes paintAttributes, string text, float maxWidth) : base(args, paintAttributes, text, maxWidth, true) {
            // Hidden at scale 0 until Start, so adding the label to the stage early shows nothing.
            IsVisible = false;
            Scale = 0;
        }

        private void _AnimateLabel() {
            IsVisible = true;
            CreateTween(new TweenArgs() {
                Duration = Durations.TWEEN_TIME_POPPING_LABEL,
                TweenValues = new TweenValues() { Scale = 1 },
                TweenProperties = new TweenProperties() { Ease = EaseType.OUT_BACK_BIG }
            });
            // Pause removes this subscription, so the call from Resume adds back a single handler.
            SPRITE_SEQUENCE_COMPLETE += _OnComplete;
        }

        private void _OnComplete(ISprite sender, SpriteSequenceEventEventArgs e) {
            _finished = true;
            ON_ANIMATION_COMPLETE?.Invoke(this, e);
            SPRITE_SEQUENCE_COMPLETE -= _OnComplete;
        }

        public override void Destroy() {
            SPRITE_SEQUENCE_COMPLETE -= _OnComplete;
            base.Destroy();
        }

        public void Start() {
            _AnimateLabel();
        }

        public void Stop() {
            SPRITE_SEQUENCE_COMPLETE -= _OnComplete;
        }

        public void Pause() {
            SPRITE_SEQUENCE_COMPLETE -= _OnComplete;
        }

        public void Resume() {
            if (!_finished) {
                _AnimateLabel();
            }
        }
    }
}
