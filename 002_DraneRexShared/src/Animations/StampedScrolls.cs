/*
 * Shows a row of scroll bitmaps that appear one by one, each with a bouncing stamp, a stamp sound
 * and then an endless gentle throb. _DoStamp runs once directly and then on each firing of this
 * container's timer; each run stamps the next scroll and schedules the next firing. The firing
 * after the last scroll marks the item finished and raises ON_ANIMATION_COMPLETE. Each scroll's
 * own timer and tween completion drive its sound and the start of its throb.
 */
using System;
using System.Collections.Generic;
using DraneRex.Shared.Audio;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using static DraneRex.Shared.Interfaces.ThisDevice;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Shared.Animations
{
    internal class StampedScrolls : AnimationSequenceItem, ISprite, IAnimationSequenceItem
    {
        private enum TweenType
        {
            STAMP_AUDIO,
            THROB_START,
            STAMP,
        }

        public override event SpriteSequenceEventHandler ON_ANIMATION_COMPLETE;

        private bool _finished;

        private List<BitmapImage> scrolls;

        /// <summary>
        /// Index of the next scroll to stamp. It is not reset, so Resume continues with the next
        /// unstamped scroll.
        /// </summary>
        private int _stampIndex;
        private List<SoundClip> stampSounds = new List<SoundClip>()
        {
            SoundClip.STAMP_1,
            SoundClip.STAMP_2,
            SoundClip.STAMP_3
        };
        private int _numberStamped;
        private int jiggleStartIndex;
        private CanvasProperties canvasProps;

        public StampedScrolls(CanvasProperties canvasProps, SprArgs args, int numberOfScrolls) : base(canvasProps, args)
        {
            this.canvasProps = canvasProps;
            scrolls = new List<BitmapImage>(numberOfScrolls);

            float w;
            float h;
            ResourceHelper.GetBitmapDimensionsWithoutLoading (AwardImageFilenameEnum.award_scroll_red.ToString(), out w, out h);

            var heightRatio = h / w;

            // Scrolls fill the container height and keep the bitmap's aspect, shrinking to fit if
            // the row is too wide. Example: a 100x200 bitmap gives a ratio of 2, so with H 100
            // each scroll is 50 wide. Five scrolls need 250; if W is 200, each becomes 40 wide and
            // 80 high.
            var iconWidth = this.H / heightRatio;
            var iconHeight = this.H;

            if (numberOfScrolls * iconWidth > this.W)
            {
                iconWidth = this.W / numberOfScrolls;
                iconHeight = iconWidth * heightRatio;
            }

            for (int i = 0; i < numberOfScrolls; i++)
            {
                // Scrolls sit edge to edge. They start hidden at double scale and scale around
                // their centre, so the stamp tween shrinks them in place.
                var scrollArgs = new SprArgs ()
                {
                    Left = i * iconWidth,
                    Y = 0,
                    H = iconHeight,
                    Scale = 2,
                    AnchorY = 0,
                    ScaleAnchorX = 0.5f,
                    ScaleAnchorY = 0.5f,
                    IsVisible = false
                };
                var scroll = new BitmapImage (scrollArgs, AwardImageFilenameEnum.award_scroll_red.ToString());
                AddChild(scroll);
                scrolls.Add (scroll);
            }
        }

        private void PlayStampSound(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            if (e.ID == TweenType.STAMP_AUDIO.ToString ())
            {
                // The modulo cycles through the three stamp clips, so a fourth scroll reuses the
                // first clip.
                AudioSFXPlayer.PlayAudio(stampSounds[_numberStamped % stampSounds.Count]);
                _numberStamped++;
                // Removed after one play, so each scroll sounds only once.
                sender.TIMER_FIRED -= PlayStampSound;
            }
        }

        private void _DoStamp(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            if (_stampIndex < scrolls.Count)
            {
                var s = scrolls [_stampIndex];
                s.Scale = 2;
                s.IsVisible = true;
                float gap;
                s.CreateTween (new TweenArgs (){ 
                    Duration=Durations.TWEEN_TIME_STARS_STAMP_TIME,
                    TweenValues = new TweenValues()
                    {
                        Scale = 1
                    },
                    TweenProperties = new TweenProperties() {Ease = EaseType.OUT_BOUNCE},
                    ID = TweenType.STAMP.ToString ()
                });
                s.SPRITE_SEQUENCE_COMPLETE += _StartJiggleSequence;
                // The wait before the next stamp is short after the first scroll and the full gap
                // after later ones.
                gap = _stampIndex == 0 ? Durations.TIMER_STARS_TIME_GAP_SHORT : Durations.TIMER_STARS_TIME_GAP;
                s.CreateTimer(new FrameTimerArgs { Repeat = 1, Duration = 60, ID = TweenType.STAMP_AUDIO.ToString() });
                s.TIMER_FIRED += PlayStampSound;

                // This container timer fires _DoStamp again. After the last scroll, that firing
                // takes the else branch, so completion comes one gap after the final stamp starts.
                this.CreateTimer (new FrameTimerArgs() { Duration = gap });
                _stampIndex++;
            }
            else 
            {
                _finished = true;
                TIMER_FIRED -= _DoStamp;
                ON_ANIMATION_COMPLETE?.Invoke(this, e);
            }
        }
          
        private void _StartJiggleSequence(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            if (e.ID == TweenType.STAMP.ToString ())
            {
                sender.SPRITE_SEQUENCE_COMPLETE -= _StartJiggleSequence;
                // With n scrolls, gap is (n-1)/n: 2/3 for three scrolls and 0 for one. The delay
                // is (n-1) full gaps, plus (1+j) throbs times that fraction, minus j full gaps,
                // where j counts stamps already finished. For three scrolls, j=0 gives 2 gaps plus
                // 2/3 throb and j=1 gives 1 gap plus 4/3 throb. This offsets each later stamp's
                // start and staggers the throbs.
                float totalDuration = (scrolls.Count - 1);
                var gap = totalDuration / scrolls.Count;
                sender.CreateTween(new TweenArgs() { 
                    Duration = Durations.TWEEN_TIME_STAR_THROB,
                    TweenValues = new TweenValues() { Scale = 1.05f },
                    TweenProperties = new TweenProperties() { 
                        Delay = (scrolls.Count - 1) * Durations.TIMER_STARS_TIME_GAP + (1 + jiggleStartIndex) * Durations.TWEEN_TIME_STAR_THROB * gap - jiggleStartIndex * Durations.TIMER_STARS_TIME_GAP, 
                        Ease = EaseType.IN_OUT_SINE,
                        Reflect = true,
                        Repeat = -1
                    },
                    ID = TweenType.THROB_START.ToString ()
                });
                jiggleStartIndex++;
            }
        }

        public override void Destroy()
        {
            TIMER_FIRED -= _DoStamp;
            for (int i = scrolls.Count - 1; i >= 0; i--)
            {
                scrolls [i].TIMER_FIRED -= PlayStampSound;
                scrolls [i].SPRITE_SEQUENCE_COMPLETE -= _StartJiggleSequence;
            }
            base.Destroy();
        }

        private void _StartSequence(ISprite sender)
        {
            IsVisible = true;
            TIMER_FIRED += _DoStamp;
            _DoStamp(this, new SpriteSequenceEventEventArgs());
        }

        override public void Start()
        {
            _StartSequence(this);
        }

        override public void Stop()
        {
            TIMER_FIRED -= _DoStamp;
        }

        override public void Pause()
        {
            TIMER_FIRED -= _DoStamp;
        }

        override public void Resume()
        {
            if (!_finished)
            {
                _StartSequence(this);
            }
        }
    }
}
