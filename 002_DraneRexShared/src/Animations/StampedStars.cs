/*
 * Shows three blank star outlines and stamps one to three whole or half stars over them according
 * to the score. Each star gets a bouncing scale-in, a sound after a delay and then a looping
 * throb. The constructor picks the star images, lays out the three slots and sizes the container.
 * _StartSequence fades in the outlines and calls _StampStar once, and each firing of the container
 * timer then stamps the next star. The firing after the last star raises ON_ANIMATION_COMPLETE.
 * _stampIndex is kept across Pause and Resume, so stamping resumes at the next unstamped star.
 */
using System;
using System.Collections.Generic;
using DraneRex.Shared.Audio;
using DraneRex.Shared.Config;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Interfaces;
using static DraneRex.Shared.Interfaces.ThisDevice;

namespace DraneRex.Shared.Animations
{
    internal class StampedStars : AnimationSequenceItem, ISprite, IAnimationSequenceItem
    {
        private enum TweenType
        {
            STAMP_AUDIO,
            THROB_START,
            STAMP,
        }
        public override event SpriteSequenceEventHandler ON_ANIMATION_COMPLETE;

        private bool _finished;

        private List<BitmapImage> stampingStars;
        private List<BitmapImage> backgroundStars;

        private int _stampIndex;
        private int _numberOfStarsStamped;
        private List<SoundClip> stampSounds = new List<SoundClip>()
        {
            SoundClip.STAMP_1,
            SoundClip.STAMP_2,
            SoundClip.STAMP_3
        };
        private int jiggleStartIndex;

        public StampedStars(CanvasProperties canvasProps, SprArgs args, float areaWidth, int gameScorePercent) : base(canvasProps, args)
        {

            // Index 6 gives three whole stars, 5 gives two whole and a half, 4 gives two whole,
            // and 3 gives one whole and a half. Any other value gives one half star.
            var starIndex = ValueCalculations.GetStarIndexForScore (gameScorePercent);
            List<string> starNames;
            if (starIndex == 6)
                starNames = new List<string> () { StarsNameEnum.star_whole.ToString(), StarsNameEnum.star_whole.ToString(), StarsNameEnum.star_whole.ToString() };
            else if (starIndex == 5)
                starNames = new List<string> () { StarsNameEnum.star_whole.ToString(), StarsNameEnum.star_whole.ToString(), StarsNameEnum.star_half.ToString() };
            else if (starIndex == 4)
                starNames = new List<string> () { StarsNameEnum.star_whole.ToString(), StarsNameEnum.star_whole.ToString() };
            else if (starIndex == 3)
                starNames = new List<string>(23) { StarsNameEnum.star_whole.ToString(), StarsNameEnum.star_half.ToString() };
            else if (starIndex == 2)
                starNames = new List<string>(1) { StarsNameEnum.star_half.ToString() };
            else
                starNames = new List<string>(1) { StarsNameEnum.star_half.ToString() };

            float w;
            float h;
            ResourceHelper.GetBitmapDimensionsWithoutLoading (StarsNameEnum.star_whole.ToString(), out w, out h);

            var heightRatio = h / w;
            // Holds the star width times the bitmap's h/w, which is the height a star takes at
            // that width. It is used only for the container height.
            var starWidth = areaWidth * this.CanvasProps.Dims.STAMPED_STAR_FRACTION_WIDTH * heightRatio;

            this.stampingStars = new List<BitmapImage> (starNames.Count);
            this.backgroundStars = new List<BitmapImage> (3);
            // All three outline slots are always built. A stamping star is added only for the
            // first starNames.Count slots, and it shares that slot's args so it lands exactly on
            // the outline.
            for (int i = 0; i < 3; i++)
            {
                float looseSpacing = 0;
                // Only the middle slot gets a Y offset, equal to the vertical spacing fraction of
                // areaWidth.
                if (i == 1)
                    looseSpacing += areaWidth * this.CanvasProps.Dims.STAMPED_STAR_SPACING_FRACTION_VERTICAL;

                var starArgs = new SprArgs ()
                { 
                    Left = i * areaWidth * this.CanvasProps.Dims.STAMPED_STAR_SPACING_FRACTION_HORIZONTAL,
                    Y = looseSpacing,
                    W = areaWidth * this.CanvasProps.Dims.STAMPED_STAR_FRACTION_WIDTH,
                    ScaleAnchorX = 0.5f,
                    ScaleAnchorY = 0.5f,
                    Brightness = 1
                };

                var emptyStar = new BitmapImage (starArgs, StarsNameEnum.star_blank.ToString ());
                AddChild(emptyStar);
                backgroundStars.Add(emptyStar);
                emptyStar.IsVisible = false;

                if (i < starNames.Count)
                {
                    var stampingStar = new BitmapImage(starArgs, starNames[i]);
                    stampingStar.IsVisible = false;
                    AddChild(stampingStar);
                    stampingStars.Add(stampingStar);
                }
            }

            // Height covers one star plus the middle slot's offset. Width runs from the first
            // slot's left edge to the third slot's right edge, which is one star plus two
            // spacings. Example: areaWidth 300, width fraction 0.2 and spacing 0.3 give W = 60 +
            // 180 = 240.
            H = starWidth + areaWidth * this.CanvasProps.Dims.STAMPED_STAR_SPACING_FRACTION_VERTICAL;
            W = areaWidth * this.CanvasProps.Dims.STAMPED_STAR_FRACTION_WIDTH + 2 * areaWidth * this.CanvasProps.Dims.STAMPED_STAR_SPACING_FRACTION_HORIZONTAL;
        }

        /// <summary>
        /// Returns the container height per unit of areaWidth, which equals the constructor's H
        /// divided by areaWidth when the Dims values match. It therefore includes the vertical
        /// spacing, not just the bitmap's h/w.
        /// </summary>
        public static float HeightRatio(CanvasProperties canvasProps)
        {
            float w;
            float h;
            ResourceHelper.GetBitmapDimensionsWithoutLoading (StarsNameEnum.star_whole.ToString(), out w, out h);

            var heightRatio = h / w;
            var starH = canvasProps.Dims.STAMPED_STAR_SPACING_FRACTION_VERTICAL +  canvasProps.Dims.STAMPED_STAR_FRACTION_WIDTH * heightRatio;
            return starH;
        }

        private void MakeBackgroundStarsVisible()
        {
            for (int i = 0; i < backgroundStars.Count; i++)
            {
                backgroundStars[i].IsVisible = true;
                // Runs on every Start and Resume, so the outlines fade in again each time.
                backgroundStars[i].FadeIn();
            }
        }

        private void PlayStampSound(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            if (e.ID == TweenType.STAMP_AUDIO.ToString ())
            {
                // No modulo is needed here: at most three stars are stamped, one per clip.
                AudioSFXPlayer.PlayAudio(stampSounds[_numberOfStarsStamped]);
                _numberOfStarsStamped++;
                sender.TIMER_FIRED -= PlayStampSound;
            }
        }

        private void _StampStar(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            if (_stampIndex < stampingStars.Count)
            {
                var s = stampingStars [_stampIndex];
                s.Scale = 2;
                s.IsVisible = true;
                float gap;
                s.CreateTween (new TweenArgs (){ 
                    Duration=Durations.TWEEN_TIME_STARS_STAMP_TIME,
                    TweenValues = new TweenValues()
                    {
                        Scale = 1f
                    },
                    TweenProperties = new TweenProperties() {Ease = EaseType.OUT_BOUNCE},
                    ID = TweenType.STAMP.ToString ()
                });
                s.SPRITE_SEQUENCE_COMPLETE += _StartJiggleSequence;
                // The gap before the next stamp is short after the first star and full after later
                // ones.
                gap = _stampIndex == 0 ? Durations.TIMER_STARS_TIME_GAP_SHORT : Durations.TIMER_STARS_TIME_GAP;
                // The audio timer runs on the star itself, so the sound plays a set delay into its
                // stamp. PlayStampSound reacts only to this ID.
                s.CreateTimer(new FrameTimerArgs { Repeat = 1, Duration = Durations.TIMER_STARS_STAMP_AUDIO_DELAY, ID = TweenType.STAMP_AUDIO.ToString() });
                s.TIMER_FIRED += PlayStampSound;

                // Each firing of this container timer re-enters _StampStar. The firing after the
                // last star reaches the else branch and ends the item.
                this.CreateTimer (new FrameTimerArgs() { Duration = gap });
                _stampIndex++;
            }
            else 
            {
                _finished = true;
                TIMER_FIRED -= _StampStar;
                ON_ANIMATION_COMPLETE?.Invoke(this, e);
            }
        }
            
        private void _StartJiggleSequence(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            if (e.ID == TweenType.STAMP.ToString ())
            {
                sender.SPRITE_SEQUENCE_COMPLETE -= _StartJiggleSequence;
                // The delay assumes a three-star layout whatever the stamped count: 2 gaps, plus
                // (1+j) times two thirds of a throb, minus j gaps, where j counts stars already
                // stamped. Traced: j=0 gives 2 gaps plus 2/3 throb, j=1 gives 1 gap plus 4/3
                // throb, and j=2 gives 2 throbs.
                sender.CreateTween(new TweenArgs() { 
                    Duration = Durations.TWEEN_TIME_STAR_THROB,
                    TweenValues = new TweenValues() { Scale = 1.05f },
                    TweenProperties = new TweenProperties() { 
						Delay = 2 * Durations.TIMER_STARS_TIME_GAP + (1 + jiggleStartIndex) * Durations.TWEEN_TIME_STAR_THROB * 2f / 3f - jiggleStartIndex * Durations.TIMER_STARS_TIME_GAP, 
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
            TIMER_FIRED -= _StampStar;
            for (int i = stampingStars.Count - 1; i >= 0; i--)
            {
                stampingStars [i].TIMER_FIRED -= PlayStampSound;
                stampingStars [i].SPRITE_SEQUENCE_COMPLETE -= _StartJiggleSequence;
            }
            base.Destroy();
        }

        private void _StartSequence(ISprite sender)
        {
            IsVisible = true;
            MakeBackgroundStarsVisible();
            // Stamps the first star immediately. The handler is attached afterwards, ready for the
            // container timer that this call created.
            _StampStar(this, new SpriteSequenceEventEventArgs());
            TIMER_FIRED += _StampStar;
        }

        override public void Start()
        {
            _StartSequence(this);
        }

        override public void Stop()
        {
            TIMER_FIRED -= _StampStar;
        }

        override public void Pause()
        {
            TIMER_FIRED -= _StampStar;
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
