/*
 * Plays the mortar image flying onto the content area, bouncing, then leaving, while a scroll
 * image stamps down from triple size and is left throbbing. _StartSequence is driven by a phase
 * counter: each call runs the step for the current phase and then advances it, and the mortar's
 * SPRITE_SEQUENCE_COMPLETE calls it again for phases 1 to 3. From phase 3 on, completion comes
 * from the scroll's own tween through OnSequenceComplete, which sets _finished so that Resume does
 * not restart anything. Pause, Stop and Destroy detach handlers, and Resume re-enters
 * _StartSequence at the stored phase.
 */
using DraneRex.Shared.Audio;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.Animations {
    class MortarAndScroll : AnimationSequenceItem, ISprite, IAnimationSequenceItem {
        public override event SpriteSequenceEventHandler ON_ANIMATION_COMPLETE;

        private BitmapImage mortar;
        private BitmapImage scroll;
        private CanvasProperties canvasProps;
        private bool _finished;
        /// <summary>
        /// Holds which step _StartSequence runs next; each step increments it, so every call starts
        /// the following stage.
        /// </summary>
        private int phase;

        public MortarAndScroll(CanvasProperties canvasProps, SprArgs args, string scrollImageName) : base(canvasProps, args) {
            this.canvasProps = canvasProps;
            mortar = new BitmapImage(new SprArgs() { X = W * 0.5f, Y = 0, H = H, Scale = 1, AnchorX = 0.5f, AnchorY = 0f, ScaleAnchorX = 0.5f, ScaleAnchorY = 0.5f }, "graduation_mortar");
            AddChild(mortar);
            // The canvas edges, converted into this sprite's local coordinates, put the mortar's
            // right edge at the canvas left and its top at the canvas top, so it starts outside
            // the view.
            mortar.Right = canvasProps.Window.CanvasLeft - Left;
            mortar.Top = canvasProps.Window.CanvasTop - Top;

            // The scroll starts at Scale 3 and hidden; phase 3 shows it and tweens its Scale down
            // to 1 for the stamp.
            scroll = new BitmapImage(new SprArgs() { X = W * 0.5f, Y = 0, H = H, Scale = 3, AnchorX = 0.5f, AnchorY = 0f, ScaleAnchorX = 0.5f, ScaleAnchorY = 0.5f, IsVisible = false }, scrollImageName);
            AddChild(scroll);
        }

        private void _StartSequence(ISprite sender, SpriteSequenceEventEventArgs e) {
            IsVisible = true;
            if (phase == 0) {
                mortar.Rotation = 0;

                mortar.CreateTween(new TweenArgs() {
                    Duration = Durations.TWEEN_TIME_MORTAR,
                    TweenValues = new TweenValues() { CenterX = W * 0.5f, Top = 0, Rotation = 360 },
                    TweenProperties = new TweenProperties() { Ease = EaseType.IN_SINE }
                });

                // Subscribed once here, so each later completion of a mortar tween or timer
                // re-enters this method for the next phase.
                mortar.SPRITE_SEQUENCE_COMPLETE += _StartSequence;
                phase++;
                return;
            }
            if (phase == 1) {
                // Snaps the mortar to the end of its flight in case the tween was cut short, as
                // happens when Resume runs this step early.
                mortar.CenterX = W * 0.5f;
                mortar.Top = 0;
                mortar.Rotation = 0;
                mortar.ScaleAnchorX = 0.8f;
                mortar.ScaleAnchorY = 0.8f;

                mortar.CreateTween(new TweenArgs() {
                    Duration = Durations.TWEEN_TIME_MORTAR_REBOUND,
                    TweenValues = new TweenValues() { Rotation = 25 },
                    TweenProperties = new TweenProperties() { Ease = EaseType.OUT_SINE, Reflect = true, Repeat = 2 }
                });

                phase++;
                return;
            }
            if (phase == 2) {
                // The gap is shortened by the audio delay because phase 3 waits
                // TIMER_SCROLL_STAMP_AUDIO_DELAY before the sound: with a 600 ms gap and a 200 ms
                // delay this waits 400 ms, so the sound lands 600 ms after the rebound.
                mortar.CreateTimer(new FrameTimerArgs() { Duration = Durations.TIMER_MORTAR_EXIT_TIME_GAP - Durations.TIMER_SCROLL_STAMP_AUDIO_DELAY });
                phase++;
                return;
            }
            if (phase == 3) {
                // Detached first so that completion of the exit tween does not re-enter this
                // method.
                mortar.SPRITE_SEQUENCE_COMPLETE -= _StartSequence;
                mortar.Rotation = 0;
                mortar.ScaleAnchorX = 0.5f;
                mortar.ScaleAnchorY = 0.5f;

                // Left = CanvasRight - X and Y = -mortar.H send the mortar past the canvas's right
                // edge and above it while it spins once more.
                mortar.CreateTween(new TweenArgs() {
                    Duration = Durations.TWEEN_TIME_MORTAR_EXIT,
                    TweenValues = new TweenValues() { Left = canvasProps.Window.CanvasRight - X, Y= -mortar.H, Rotation = 360 },
                    TweenProperties = new TweenProperties() { Ease = EaseType.OUT_SINE }
                });

                scroll.IsVisible = true;

                scroll.CreateTween(new TweenArgs() {
                    Duration = Durations.TWEEN_TIME_SCROLL_STAMP_TIME,
                    TweenValues = new TweenValues() { Scale = 1 },
                    TweenProperties = new TweenProperties() { Ease = EaseType.IN_SINE }
                });

                scroll.SPRITE_SEQUENCE_COMPLETE += OnSequenceComplete;

                // A one-shot timer on this sprite; PlayAudioSound removes itself from the sender
                // once the stamp sound plays.
                CreateTimer(new FrameTimerArgs() { Repeat = 1, Duration = Durations.TIMER_SCROLL_STAMP_AUDIO_DELAY });
                TIMER_FIRED += PlayAudioSound;

                phase++;
                return;
            }
            // Reached only through Resume after the stamp has started; it snaps the scroll to its
            // final scale and finishes at once.
            if (phase == 4) {
                scroll.Scale = 1;
                mortar.IsVisible = false;
                OnSequenceComplete(this, new SpriteSequenceEventEventArgs());
            }
        }

        private void PlayAudioSound(ISprite sender, SpriteSequenceEventEventArgs e) {
            AudioSFXPlayer.PlayAudio(SoundClip.STAMP_1);
            sender.TIMER_FIRED -= PlayAudioSound;
        }

        private void OnSequenceComplete(ISprite sender, SpriteSequenceEventEventArgs e) {
            _finished = true;
            TIMER_FIRED -= PlayAudioSound;
            scroll.SPRITE_SEQUENCE_COMPLETE -= OnSequenceComplete;
            // The mortar is hidden only once its exit has started, that is from phase 3 on.
            if (phase >= 3) {
                mortar.IsVisible = false;
            }
            _StartJiggleSequence();
            ON_ANIMATION_COMPLETE?.Invoke(this, e);
        }

        private void _StartJiggleSequence() {
            // A reflecting throb to scale 1.05 with Repeat -1, which starts before
            // ON_ANIMATION_COMPLETE is raised.
            scroll.CreateTween(new TweenArgs() {
                Duration = Durations.TWEEN_TIME_ACHIEVEMENT_THROB,
                TweenValues = new TweenValues() { Scale = 1.05f },
                TweenProperties = new TweenProperties() { Ease = EaseType.IN_OUT_SINE, Reflect = true, Repeat = -1 }
            });
        }

        public override void Destroy() {
            TIMER_FIRED -= PlayAudioSound;
            mortar.SPRITE_SEQUENCE_COMPLETE -= _StartSequence;
            scroll.SPRITE_SEQUENCE_COMPLETE -= OnSequenceComplete;
            base.Destroy();
        }

        public override void Start() {
            _StartSequence(this, new SpriteSequenceEventEventArgs());
        }

        /// <summary>
        /// Detaches the handlers without resetting the phase or any tweens already running.
        /// </summary>
        public override void Stop( ) {
            TIMER_FIRED -= PlayAudioSound;
            mortar.SPRITE_SEQUENCE_COMPLETE -= _StartSequence;
            scroll.SPRITE_SEQUENCE_COMPLETE -= OnSequenceComplete;
        }

        public override void Pause() {
            TIMER_FIRED -= PlayAudioSound;
            scroll.SPRITE_SEQUENCE_COMPLETE -= OnSequenceComplete;
        }

        public override void Resume() {
            if (!_finished) {
                _StartSequence(this, new SpriteSequenceEventEventArgs());
            }
        }
    }
}
