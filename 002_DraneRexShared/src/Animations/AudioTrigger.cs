using DraneRex.Shared.Audio;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.Animations
{
    /// <summary>
    /// Used for triggering sounds in an animation sequence. Only to be used once at a time in an animation sequence.
    /// </summary>
    class AudioTrigger : AnimationSequenceItem, IAnimationSequenceItem
    {
        Sprite sprite;
        TweenArgs tweenArgs;
        bool _finished;
        bool _delayAffectsNextInSequence;
        bool _soundPending;
        SoundClip sound;
        /// <summary>
        /// Delay in ms before the sound plays. Zero plays it at once, without a tween.
        /// </summary>
        int delayTime;

        public override event SpriteSequenceEventHandler ON_ANIMATION_COMPLETE;

        /// <summary>
        /// Constructor. Used for just playing a sound without delay.
        /// </summary>
        /// <param name="canvasProps">Canvas Properties</param>
        /// <param name="sound">Sound to play</param>
        /// <param name="delayTime">Delay time before firing.</param>
        public AudioTrigger(CanvasProperties canvasProps, SoundClip sound, int delayTime = 0) : base(canvasProps, new SprArgs())
        {
            sprite = new Sprite();
            this.sound = sound;
            this.delayTime = delayTime;
            tweenArgs = new TweenArgs
            {
                Duration = delayTime,
                TweenValues = new TweenValues(),
                TweenProperties = new TweenProperties()
            };
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="canvasProps">Canvas Properties</param>
        /// <param name="sound">Sound to play</param>
        /// <param name="delayAffectsNextInSequence">If true, the next item in the sequence waits until the sound has been played.</param>
        /// <param name="delayTime">Delay time before firing.</param>
        public AudioTrigger(CanvasProperties canvasProps, SoundClip sound, bool delayAffectsNextInSequence = false, int delayTime = 0) : base(canvasProps, new SprArgs())
        {
            sprite = new Sprite();
            this.sound = sound;
            this.delayTime = delayTime;
            _delayAffectsNextInSequence = delayAffectsNextInSequence;
            tweenArgs = new TweenArgs
            {
                Duration = delayTime,
                TweenValues = new TweenValues(),
                TweenProperties = new TweenProperties()
            };
        }

        /// <summary>
        /// Completion is raised at once when the next step should not wait. Otherwise it is raised
        /// only after the sound has been started, either here or in OnComplete.
        /// </summary>
        private void _Animate(GFXSprites.ISprite sender, SpriteSequenceEventEventArgs e)
        {
            // Set as soon as the step runs, so Resume does not run it again even if the delayed
            // sound has not played yet.
            _finished = true;
            if (delayTime == 0)
            {
                AudioSFXPlayer.PlayAudio(sound);
                if (_delayAffectsNextInSequence)
                {
                    ON_ANIMATION_COMPLETE?.Invoke(this, e);
                }
            }
            else
            {
                _soundPending = true;
                sprite.SPRITE_SEQUENCE_COMPLETE += OnComplete;
                sprite.CreateTween(tweenArgs);
            }

            if (!_delayAffectsNextInSequence)
            {
                ON_ANIMATION_COMPLETE?.Invoke(this, e);
            }
        }

        private void OnComplete(GFXSprites.ISprite sender, SpriteSequenceEventEventArgs e)
        {
            _soundPending = false;
            AudioSFXPlayer.PlayAudio(sound);
            sprite.SPRITE_SEQUENCE_COMPLETE -= OnComplete;
            if (_delayAffectsNextInSequence)
            {
                ON_ANIMATION_COMPLETE?.Invoke(this, e);
            }
        }

        public override void Destroy()
        {
            sprite.SPRITE_SEQUENCE_COMPLETE -= OnComplete;
            sprite.Destroy();
            base.Destroy();
        }

        public override void Start()
        {
            _finished = false;
            _Animate(sprite, new SpriteSequenceEventEventArgs());
        }

        public override void Stop()
        {
            _soundPending = false;
            sprite.SPRITE_SEQUENCE_COMPLETE -= OnComplete;
        }

        /// <summary>
        /// Pausing only detaches the handler; Resume reattaches it and starts the delay again
        /// while a delayed sound is still pending.
        /// </summary>
        public override void Pause()
        {
            sprite.SPRITE_SEQUENCE_COMPLETE -= OnComplete;
        }

        public override void Resume()
        {
            if (!_finished)
            {
                _Animate(sprite, new SpriteSequenceEventEventArgs());
            }
            else if (_soundPending)
            {
                sprite.SPRITE_SEQUENCE_COMPLETE -= OnComplete;
                sprite.SPRITE_SEQUENCE_COMPLETE += OnComplete;
                sprite.CreateTween(tweenArgs);
            }
        }
    }
}
