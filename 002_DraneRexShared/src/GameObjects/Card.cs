/*
 * Base for game cards that are sprites holding one vocabulary entry and running feedback
 * animations such as throbs, fades, grow-ins and exits. Most animation methods first call
 * _RemoveTweenListeners, which drops the card's internal handlers and any outside subscribers.
 * They then set state and temporary colors, and some subscribe one-shot handlers to the inherited
 * SPRITE_SEQUENCE_COMPLETE event before returning the Tween or FrameTimer they create. When the
 * sequence completes, the handler unsubscribes itself and then darkens the card, restores its
 * colors, or raises the card's own SPRITE_THROBBED or SPRITE_READY_TO_BE_DESTROYED event. Because
 * of this, outside listeners to those two events must subscribe after the animation method is
 * called. The Reset overloads return a reused card to an idle, opaque and visible state.
 */
using System.Collections.Generic;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.ContentData;
using SkiaSharp;

namespace DraneRex.Shared.GameObjects
{
    /// <summary>
    /// Holds card state, text values and initial position. Drawing and text layout are left to
    /// subclasses such as CardWordAbstract.
    /// </summary>
    public abstract class Card : Sprite, ISprite
    {
        // data

        protected string _key;
        protected int _wordIndex;
        /// <summary>
        /// Local-unit values computed by SetVXLimitedFromNewGlobalPosition and
        /// SetVYLimitedFromNewGlobalPosition. Every Reset overload sets them back to zero.
        /// </summary>
        protected float _vX;
        protected float _vY;
        /// <summary>
        /// Position that ResetPosition returns to. SetInitialPosition sets it, and in
        /// CardWordAbstract _SetVisualState also sets it after layout.
        /// </summary>
        protected float _initialPositionX;
        protected float _initialPositionY;
        /// <summary>
        /// Filled only by SetVocabInfo, together with the key, the text values and the part of
        /// speech.
        /// </summary>
        protected QuestionModelVocabCard vocabInfo;
        protected PartOfSpeech partOfSpeech;
        protected string _textValue;
        /// <summary>
        /// Text exposed as WrittenTextValue. It starts as an empty string until SetVocabInfo or a
        /// subclass assigns it.
        /// </summary>
        protected string _displayTextValue = "";

        /// <summary>
        /// Exposed as SpokenTextValue and kept apart from the written text, so what is read aloud
        /// can differ from what is shown.
        /// </summary>
        protected string _spokenTextValue = "";

        protected SKColor defaultFillColor;
        public CanvasProperties CanvasProps;

        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
            }
        }

        public int WordIndex
        {
            get
            {
                return _wordIndex;
            }
            set
            {
                _wordIndex = value;
            }
        }

        public float VX
        {
            get
            {
                return _vX;
            }
            set
            {
                _vX = value;
            }
        }

        public float VY
        {
            get
            {
                return _vY;
            }
            set
            {
                _vY = value;
            }


        }

        public virtual string SpokenTextValue
        {
            get
            {
                return _spokenTextValue;
            }
            set
            {
                _spokenTextValue = value;
            }
        }
        public virtual string WrittenTextValue
        {
            get
            {
                return _displayTextValue;
            }
            set
            {
                _displayTextValue = value;
            }
        }

        /// <summary>
        /// Starts as IDLE. SetCorrect, SetCorrectAndHide, SetIncorrect and SetIncorrectColor move
        /// it to CORRECT or INCORRECT, and ResetState or any Reset overload moves it back to IDLE.
        /// </summary>
        public CardState State = CardState.IDLE;
        /// <summary>
        /// Records whether the highlight paint is applied, so SetHighlighted changes the paint only
        /// on a real transition.
        /// </summary>
        private bool isHighlighted;

        /// <summary>
        /// The base sprite is built first, then CardProps is stored. Subclasses such as
        /// CardWordAbstract read CanvasProps.Dims inside their own constructors, so it must be set
        /// by then.
        /// </summary>
        public Card(CanvasProperties canvasProps, SprArgs args, PaintAttributes p) : base(args, p)
        {

            CanvasProps = canvasProps;
        }

        public Card( CanvasProperties canvasProps, SprArgs args) : base(args)
        {
            CanvasProps = canvasProps;
        }

        /// <summary>
        /// The three overloads differ only in which base Reset they call. Each then restores IDLE
        /// state, full opacity, visibility and zero VX and VY, so a reused card carries none of
        /// these over from its last use. isHighlighted is not cleared here.
        /// </summary>
        public void Reset(CanvasProperties canvasProps)
        {
            base.Reset();
            CanvasProps = canvasProps;
            State = CardState.IDLE;
            Alpha = 1.0f;
            IsVisible = true;
            _vX = 0;
            _vY = 0;
        }
        public void Reset(CanvasProperties canvasProps, SprArgs args, PaintAttributes p)
        {
            base.Reset(args, p);
            CanvasProps = canvasProps;
            State = CardState.IDLE;
            Alpha = 1.0f;
            IsVisible = true;
            _vX = 0;
            _vY = 0;
        }

        public void Reset(CanvasProperties canvasProps, SprArgs args)
        {
            base.Reset(args);
            CanvasProps = canvasProps;
            State = CardState.IDLE;
            Alpha = 1.0f;
            IsVisible = true;
            _vX = 0;
            _vY = 0;
        }

        /// <summary>
        /// Copies the key, text and part of speech from the entry; voc must not be null. Both
        /// backing text fields receive DisplayText, while the spoken text comes separately from
        /// SpokenText.
        /// </summary>
        protected void SetVocabInfo(QuestionModelVocabCard voc, CardColorMode colorMode)
        {
            vocabInfo = voc;
            Key = voc.Key;
            _textValue = voc.DisplayText;
            _displayTextValue = voc.DisplayText;
            _spokenTextValue = voc.SpokenText;
            partOfSpeech = voc.PartOfSpeech;
        }

        /// <summary>
        /// Moves the card back to the stored initial position. If no initial position was ever
        /// recorded, the fields still hold their defaults and the card goes to (0, 0).
        /// </summary>
        public void ResetPosition()
        {
            SetPosition(_initialPositionX, _initialPositionY);
        }

        /// <summary>
        /// Acts only on a change, so highlighting twice or clearing an unhighlighted card does
        /// nothing. With no PaintProperties, a highlight request leaves the flag false, while a
        /// clear request still sets it false.
        /// </summary>
        public virtual void SetHighlighted(bool toHighlight)
        {
            if (toHighlight == true && !isHighlighted)
            {
                if (PaintProperties != null)
                {
                    PaintProperties.SetHighlighted();
                    isHighlighted = true;
                }
            }
            else if (toHighlight == false && isHighlighted)
            {
                if (PaintProperties != null)
                {
                    PaintProperties.SetAsDefaultValues();
                }
                isHighlighted = false;
            }
        }

        /// <summary>
        /// Reached at the end of SetCorrectAndDarken through ReadyToDarkenCard. Does nothing when
        /// PaintProperties is null.
        /// </summary>
        public void SetDarkened()
        {
            if (PaintProperties != null)
            {
                PaintProperties.SetDarkened();
            }
        }

        /// <summary>
        /// On the "correct" and "incorrect" states, the cards change their color for a while
        /// And after they finish , they should return to a normal state
        /// This method serves to reset the color
        /// </summary>
        public void ResetState()
        {
            if (PaintProperties != null)
            {
                PaintProperties.SetAsDefaultValues();
            }
            State = CardState.IDLE;
            // Opacity is restored as well, so a card that was dimmed partway through a fade
            // becomes fully opaque again.
            Alpha = 1.0f;
        }

        public void SetInitialPosition(float x, float y)
        {

            _initialPositionX = x;
            _initialPositionY = y;


        }

        /// <summary>
        /// Converts a global-coordinate target into the card's local units. The global distance
        /// from the anchor point is scaled by local width over global width, then clamped. Example:
        /// anchor at global 200, target 300, W 100 and GlobalBounds.W 200 give (100 × 100) / 200 =
        /// 50, which is then clamped into [minLocalVX, maxLocalVX].
        /// </summary>
        public void SetVXLimitedFromNewGlobalPosition(float toGlobalX, float minLocalVX, float maxLocalVX)
        {
            VX = MathHelper.Clamp(((toGlobalX - GlobalBounds.GetX(AnchorX)) * W)/ GlobalBounds.W,minLocalVX,maxLocalVX) ;
            
        }
        /// <summary>
        /// Same conversion on the vertical axis, scaled by H over GlobalBounds.H and clamped into
        /// [minLocalVY, maxLocalVY].
        /// </summary>
        public void SetVYLimitedFromNewGlobalPosition(float toGlobalY, float minLocalVY , float maxLocalVY)
        {
            VY = MathHelper.Clamp(((toGlobalY - GlobalBounds.GetY(AnchorY)) * H) / GlobalBounds.H,minLocalVY ,maxLocalVY);
        }


        /// <summary>
        /// Raised by the card itself, with the card as sender, when a destroy or throb sequence
        /// finishes. _RemoveTweenListeners clears their subscribers, so callers subscribe only
        /// after starting the animation.
        /// </summary>
        public virtual event SpriteSequenceEventHandler SPRITE_READY_TO_BE_DESTROYED;
        public virtual event SpriteSequenceEventHandler SPRITE_THROBBED;

        /// <summary>
        /// Each handler below removes itself from SPRITE_SEQUENCE_COMPLETE before acting. This
        /// makes it one-shot, so a later sequence completion does not repeat the step.
        /// </summary>
        public void ReadyToDarkenCard(ISprite sender,   SpriteSequenceEventEventArgs e)
        {
            SPRITE_SEQUENCE_COMPLETE -= ReadyToDarkenCard;

            SetDarkened();
        }
        public void ReadyToResetColors(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            SPRITE_SEQUENCE_COMPLETE -= ReadyToResetColors;

            ResetState();

        }

        public void ReadyToBeDestroyed(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            SPRITE_SEQUENCE_COMPLETE -= ReadyToBeDestroyed;
            SPRITE_READY_TO_BE_DESTROYED?.Invoke(this, e);
        }

        /// <summary>
        /// Relays the completion as SPRITE_THROBBED, with this card as sender in place of the
        /// original sender.
        /// </summary>
        public void SpriteThrobbed(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            SPRITE_SEQUENCE_COMPLETE -= SpriteThrobbed;
            SPRITE_THROBBED?.Invoke(this, e);
        }

        /// <summary>
        /// Runs after SetCorrect's tween, which moved the fill toward the highlighted correct
        /// color. It re-applies the CORRECT temporary colors before relaying SPRITE_THROBBED, so
        /// PaintProperties must be set.
        /// </summary>
        public void SpriteThrobbedCorrect(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            PaintProperties.SetTempCardPaintAttributes(CardColorMode.CORRECT);
            SPRITE_SEQUENCE_COMPLETE -= SpriteThrobbedCorrect;
            SPRITE_THROBBED?.Invoke(this, e);
        }

      

        public virtual Tween SetCorrectAndDarken(int batchIndex = 0)
        {
            // Clears any handler left by an earlier animation so only darkening follows;
            // SetCorrect clears listeners again, so ReadyToDarkenCard is added after it.
            this._RemoveTweenListeners();
            var tween = this.SetCorrect(batchIndex);
            SPRITE_SEQUENCE_COMPLETE += ReadyToDarkenCard;
            return tween;
        }

        /// <summary>
        /// Unlike most animation methods, this does not clear listeners first, so earlier
        /// SPRITE_THROBBED subscribers stay attached. Scale is set to 1 first so the throb starts
        /// from unit size whatever the current scale.
        /// </summary>
        public virtual Tween SetThrobTween(float scale, float duration)
        {
            SPRITE_SEQUENCE_COMPLETE += SpriteThrobbed;
            Scale = 1.0f;
            return this.CreateTween(
                   new TweenArgs()
                   {
                       TweenValues = new TweenValues()
                       {
                           Scale = scale,


                       },
                       Duration = duration,
                       TweenProperties = new TweenProperties()
                       {
                           Reflect = true,
                           Repeat = 2,
                           Ease = EaseType.IN_OUT_SINE

                       }
                   }
               );
        }

        /// <summary>
        /// Expects PaintProperties to be set. Clears old listeners, brings the card in front of its
        /// siblings, and switches it to CORRECT colors and state. The scale anchor is centered so
        /// the throb scales about the card's middle, and the scale is set to 1 so every throb
        /// starts from unit size.
        /// </summary>
        public virtual Tween SetCorrect(int batchIndex = 0)
        {
            this._RemoveTweenListeners();

            this.ToFront();

            PaintProperties.SetTempCardPaintAttributes(CardColorMode.CORRECT);
            State = CardState.CORRECT;
            ScaleAnchorX = 0.5f;
            ScaleAnchorY = 0.5f;

            SPRITE_SEQUENCE_COMPLETE += SpriteThrobbedCorrect;
            Scale = 1.0f;
            return this.CreateTween(
                   new TweenArgs()
                   {
                       TweenValues = new TweenValues()
                       {
                           Scale = GameDims.SCALE_CORRECT_THROB,
                           FillColor = ColorConfig.GetCardFillColor(CardColorMode.CORRECT_HIGHLIGHTED)

                       },
                       Duration = Durations.TWEEN_TIME_CORRECT_THROB,
                       TweenProperties = new TweenProperties()
                       {
                           Reflect = true,
                           Repeat = 2,
                           Ease = EaseType.IN_OUT_SINE

                       }
                   }
               );
        }

        /// <summary>
        /// Marks the card correct and hides it, with no tween and no color change.
        /// </summary>
        public void SetCorrectAndHide()
        {
            State = CardState.CORRECT;
            IsVisible = false;
        }


        /// <summary>
        /// Expects PaintProperties to be set. Subscribes two one-shot handlers, and a multicast
        /// delegate runs them in subscription order. So the colors are reset and State returns to
        /// IDLE before SPRITE_THROBBED reaches outside listeners.
        /// </summary>
        public virtual Tween SetIncorrect()
        {
            this._RemoveTweenListeners();
            State = CardState.INCORRECT;
            PaintProperties.SetTempCardPaintAttributes(CardColorMode.INCORRECT);
            ScaleAnchorX = 0.5f;
            ScaleAnchorY = 0.5f;
            SPRITE_SEQUENCE_COMPLETE += ReadyToResetColors;
            SPRITE_SEQUENCE_COMPLETE += SpriteThrobbed;
            Scale = 1.0f;
            return this.CreateTween(
                   new TweenArgs()
                   {
                       TweenValues = new TweenValues()
                       {
                           Scale = GameDims.SCALE_INCORRECT_THROB,

                       },
                       Duration = Durations.TWEEN_TIME_INCORRECT_THROB,
                       TweenProperties = new TweenProperties()
                       {
                           Reflect = true,
                           Repeat = 2,
                           Ease = EaseType.IN_OUT_SINE

                       }
                   }
               );

        }

        /// <summary>
        /// Fades the card to transparent. On completion it raises SPRITE_READY_TO_BE_DESTROYED so
        /// the owner can remove the card; this method does not remove it.
        /// </summary>
        public virtual Tween FadeOutAndDestroy()
        {
            this._RemoveTweenListeners();
            SPRITE_SEQUENCE_COMPLETE += ReadyToBeDestroyed;
            return this.CreateTween
                (
                    new TweenArgs()
                    {
                        Target = this,
                        TweenValues = new TweenValues()
                        {
                            Alpha = 0f
                        },
                        Duration = Durations.TWEEN_TIME_FADE_OUT_MS,
                        TweenProperties = new TweenProperties()
                        {
                            Ease = EaseType.OUT_SINE
                        }
                    }
                );
        }

        /// <summary>
        /// A null delay uses TIMER_HOLD_CORRECT_CARD_BEFORE_FADE_OUT, while any given value,
        /// including 0, is used as it is.
        /// </summary>
        public Tween FadeOutAndDestroyWithDelay (float ? delayTime = null )
        {
            this._RemoveTweenListeners();
            SPRITE_SEQUENCE_COMPLETE += ReadyToBeDestroyed;
            return this.CreateTween
                (
                    new TweenArgs()
                    {
                        Target = this,
                        TweenValues = new TweenValues()
                        {
                            Alpha = 0f
                        },
                        Duration = Durations.TWEEN_TIME_FADE_OUT_MS,
                        TweenProperties = new TweenProperties()
                        {
                            Ease = EaseType.OUT_SINE,
                            Delay = delayTime == null ? Durations.TIMER_HOLD_CORRECT_CARD_BEFORE_FADE_OUT : delayTime.GetValueOrDefault()
                        }
                    }
                );
        }

        /// <summary>
        /// Grows the card to four times its size while fading it out and tweening its fill to the
        /// level-exit color, with a duration of 200. It then requests destruction. A null delay
        /// falls back to the same default as FadeOutAndDestroyWithDelay.
        /// </summary>
        public virtual Tween MakeExitOnFinishedCorrectAndDestroyWithDelay (float? delayTime = null)
        {

            this._RemoveTweenListeners();
            SPRITE_SEQUENCE_COMPLETE += ReadyToBeDestroyed;
            var SCALE = 4f;


            return    this.CreateTween
            (
                                new TweenArgs()
                                {
                                    Target = this,
                                    TweenValues = new TweenValues()
                                    {
                                        Scale = SCALE,
                                        Alpha = 0f,
                                        FillColor = ColorConfig.LevelExitTweenTo

                                    },
                                    Duration = 200,
                                    TweenProperties = new TweenProperties()
                                    {
                                        Ease = EaseType.OUT_SINE,
                                        Delay = delayTime == null ? Durations.TIMER_HOLD_CORRECT_CARD_BEFORE_FADE_OUT : delayTime.GetValueOrDefault()
                                    }
                                }
            );
        }


        /// <summary>
        /// Same exit animation as above but with no delay. The created tween is not returned, so
        /// callers cannot chain on it.
        /// </summary>
        public virtual void MakeExitOnFinishedCorrectAndDestroy()
        {
            
         
            
            this._RemoveTweenListeners();
            SPRITE_SEQUENCE_COMPLETE += ReadyToBeDestroyed;

           

            var SCALE = 4f;

                this.CreateTween(
               new TweenArgs()
               {
                   Target = this,
                   TweenValues = new TweenValues()
                   {
                       Scale = SCALE,
                       Alpha = 0f,
                       FillColor = ColorConfig.LevelExitTweenTo

                   },
                   Duration = 200,
                   TweenProperties = new TweenProperties()
                   {
                       Ease = EaseType.OUT_SINE

                   }
               }
           );
        }

        /// <summary>
        /// Opacity is forced to 0 first, so the fade always starts from fully transparent.
        /// </summary>
        public Tween FadeIn()
        {
            this._RemoveTweenListeners();
            this.Alpha = 0;
            return this.CreateTween
                (
                    new TweenArgs()
                    {
                        Target = this,
                        TweenValues = new TweenValues()
                        {
                            Alpha = 1
                        },
                        Duration = Durations.TWEEN_TIME_FADE_IN_MS,
                        TweenProperties = new TweenProperties()
                        {
                            Ease = EaseType.OUT_SINE
                        }
                    }
                );
        }

        /// <summary>
        /// Captures the current scale as the target, so a card at scale 0.8 grows from 0 to 0.8
        /// after DELAY_TIME_GROW_IN. GrowIn instead always grows to 1, with no delay.
        /// </summary>
        public virtual Tween MakeAppear()
        {
            this._RemoveTweenListeners();
            var orig = this.Scale;
            Scale = 0f;
            return this.CreateTween
                (
                    new TweenArgs()
                    {
                        Target = this,
                        TweenValues = new TweenValues()
                        {
                            Scale = orig
                        },
                        Duration = Durations.TWEEN_TIME_GROW_IN,
                        TweenProperties = new TweenProperties()
                        {
                            Ease = EaseType.OUT_BACK,
                            Delay = Durations.DELAY_TIME_GROW_IN

                        }
                    }
                );
        }

        public Tween GrowIn()
        {
            this._RemoveTweenListeners();
            this.Scale = 0f;
            return this.CreateTween
                (
                    new TweenArgs()
                    {
                        Target = this,
                        TweenValues = new TweenValues()
                        {
                            Scale = 1f
                        },
                        Duration = Durations.TWEEN_TIME_GROW_IN,
                        TweenProperties = new TweenProperties()
                        {
                            Ease = EaseType.OUT_BACK
                        }
                    }
                );
        }

        /// <summary>
        /// Fades out like FadeOutAndDestroy but subscribes nothing, so no destroy event follows.
        /// </summary>
        public Tween FadeOut()
        {
            this._RemoveTweenListeners();
            return this.CreateTween
                (
                    new TweenArgs()
                    {
                        Target = this,
                        TweenValues = new TweenValues()
                        {
                            Alpha = 0f
                        },
                        Duration = Durations.TWEEN_TIME_FADE_OUT_MS,
                        TweenProperties = new TweenProperties()
                        {
                            Ease = EaseType.OUT_SINE
                        }
                    }
                );
        }

        /// <summary>
        /// Smaller exit than the destroy variants, growing to scale 2 with no color change. It
        /// requests no destruction.
        /// </summary>
        public virtual Tween MakeExitOnFinishedCorrect()
        {
            this._RemoveTweenListeners();
            var SCALE = 2f;
            return this.CreateTween
            (
                new TweenArgs()
                {
                    Target = this,
                    TweenValues = new TweenValues()
                    {
                        Scale = SCALE,
                        Alpha = 0f
                    },
                    Duration = 200,
                    TweenProperties = new TweenProperties()
                    {
                        Ease = EaseType.OUT_SINE

                    }
                }
            );
        }

        /// <summary>
        /// Color-only variant of SetIncorrect, with no throb and a FrameTimer of
        /// TIMER_TIME_INCORRECT in place of a tween. ReadyToResetColors is subscribed so the next
        /// sequence completion returns the colors and state to IDLE.
        /// </summary>
        public FrameTimer SetIncorrectColor()
        {
            this._RemoveTweenListeners();
            State = CardState.INCORRECT;
            PaintProperties.SetTempCardPaintAttributes(CardColorMode.INCORRECT);
            SPRITE_SEQUENCE_COMPLETE += ReadyToResetColors;
            return CreateTimer(new FrameTimerArgs()
            {
                Duration = Durations.TIMER_TIME_INCORRECT
            });
        }

        /// <summary>
        /// Drops the internal handlers and the subscribers of both card events, then lets the base
        /// class clear its own subscribers.
        /// </summary>
        protected override void _ClearSubscriberList()
        {
            _RemoveTweenListeners();
            this._ClearSubscribers(SPRITE_READY_TO_BE_DESTROYED);
            this._ClearSubscribers(SPRITE_THROBBED);
            base._ClearSubscriberList();
        }

        /// <summary>
        /// Removing a delegate that was never added has no effect, so this can be called whatever
        /// is currently subscribed. It also clears outside subscribers of both card events, not
        /// only the card's own handlers.
        /// </summary>
        protected void _RemoveTweenListeners()
        {
            SPRITE_SEQUENCE_COMPLETE -= this.ReadyToBeDestroyed;
            SPRITE_SEQUENCE_COMPLETE -= ReadyToResetColors;
            SPRITE_SEQUENCE_COMPLETE -= SpriteThrobbed;
            SPRITE_SEQUENCE_COMPLETE -= SpriteThrobbedCorrect;
            SPRITE_SEQUENCE_COMPLETE -= ReadyToDarkenCard;

            this._ClearSubscribers(SPRITE_READY_TO_BE_DESTROYED);
            this._ClearSubscribers(SPRITE_THROBBED);
        }


    }



}
