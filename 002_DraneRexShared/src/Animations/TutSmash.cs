/*
 * Runs a looping smash tutorial. Each cycle a sentence line and a card holding the correct phrase
 * appear, a hand moves to the card, and then card and hand slide up under the line. After that the
 * line gets SetCorrect(0), fades out and is pooled, and the next sentence starts. MoveHand is a
 * three-step state machine on the hand's sequence-complete event; its last step hands off to
 * _BeginFade on the line, which chains to SequenceFinished once the line is ready to be destroyed.
 * The single option card is reset in place each cycle.
 */
using SkiaSharp;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using System.Collections.Generic;

namespace DraneRex.Shared.Animations
{
    public class TutSmash : TutAbstract, IAnimationCanvas
    {
        /// <summary>
        /// Holds one grammar question per cycle, indexed by sentenceIndex; the constructor reads
        /// index 0, so it needs at least one entry.
        /// </summary>
        private List<QuestionModelGrammar> grammarData;

        private PassageBoxSmash smashLine;
        private CardWordOption wordCard;

        private SprArgs smashLineArgs;
        private SprArgs wordArgs;

        /// <summary>
        /// Step counter for MoveHand, not a word position: 0 moves the hand to the card, 1 slides
        /// card and hand up, and higher values end the cycle.
        /// </summary>
        private int _wordIndex;
        private int sentenceIndex;

        /// <summary>
        /// Holds smash lines retired by DeactivateDisplayObjects, parked off-screen and deactivated
        /// until _CreateSmashLine resets one; PrepareToDestroy destroys them.
        /// </summary>
        private List<PassageBoxSmash> pooledWordGroups = new List<PassageBoxSmash>();

        /// <summary>
        /// Setup animation
        /// </summary>
        public TutSmash(UnitData unitData, CanvasConfig canvasConfig, GameConfig.NativeViewsOnCanvasDimensions nativeElements, bool isOverlay = false) : base(canvasConfig, nativeElements, isOverlay)
        {
            // Both layouts are fixed once here and reused by every Reset, so only the text changes
            // between cycles.
            grammarData = GameplayTutorialDataGenerator.GetGrammarData(unitData);

            smashLineArgs = new SprArgs
            {
                X = ContentLeft,
                Y = ContentTop,
                W = ContentWidth,
                H = CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN,
                ScaleAnchorX = 0.5f,
                ScaleAnchorY = 0.5f,
                Radius = CanvasProps.Dims.RADIUS_MAIN,
            };

            wordArgs = new SprArgs
            {
                X = ContentCenterX,
                Top = ContentBottom - ContentHeight * 0.3f,
                W = CanvasProps.Dims.CARD_WIDTH_SMASH_TUTORIAL,
                H = CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN,
                AnchorX = 0.5f,
                ScaleAnchorX = 0.5f,
                ScaleAnchorY = 0.5f,
                Radius = CanvasProps.Dims.RADIUS_MAIN,
            };

            _wordIndex = 0;

            // wordCard is still null here, so _CreateOptionCard builds a new card rather than
            // resetting one.
            smashLine = _CreateSmashLine();
            wordCard = _CreateOptionCard();

            // Raises the hand above the two objects just added so it is drawn over them.
            hand.ToFront();
        }

        protected override void ResetGameObjects()
        {
            _wordIndex = 0;
            // Passes sentenceIndex + 1 with bounds 0 and grammarData.Count - 1 to LoopIterator;
            // wordCard is kept, so _CreateOptionCard resets it.
            sentenceIndex = MathHelper.LoopIterator(sentenceIndex + 1, 0, grammarData.Count - 1);

            smashLine = _CreateSmashLine();
            wordCard = _CreateOptionCard();

            hand.ToFront();
        }

        private PassageBoxSmash _CreateSmashLine()
        {
            //try reusing pooled elements
            if (pooledWordGroups.Count > 1)
            {
                // Reuses the first pooled line with this cycle's sentence and removes it, so a
                // line is never both pooled and on screen.
                smashLine = pooledWordGroups[0].Reset(CanvasProps, smashLineArgs,
                                                        new CardConfiguration(CardColorMode.TUT_OBJECT),
                                                        grammarData[sentenceIndex], true, true);
                pooledWordGroups.RemoveAt(0);
            }
            else
            {
                smashLine = new PassageBoxSmash(CanvasProps, smashLineArgs,
                                                        new CardConfiguration(CardColorMode.TUT_OBJECT),
                                                        grammarData[sentenceIndex], true, true);
            }

            gameLayer?.AddChild(smashLine);
            smashLine.FadeIn();

            return smashLine;
        }

        private CardWordOption _CreateOptionCard()
        {
            int optionIndex = grammarData[sentenceIndex].CorrectOptionIndex;

            // After the first cycle the card is reset, not rebuilt; the last cycle hid and
            // deactivated it, so here it is brought to front, made visible and attached again.
            if (wordCard != null)
            {
                wordCard.Reset(CanvasProps, wordArgs,
                    grammarData[sentenceIndex].CorrectPhraseAsWrittenAt(optionIndex),
                    grammarData[sentenceIndex].CorrectPhraseAsPronouncedAt(optionIndex),
                    new CardConfiguration(CardColorMode.TUT_CHOICE),
                    GrammarWordBoxType.FIXED_WIDTH, true);

                wordCard.ToFront();
                wordCard.IsVisible = true;

                gameLayer?.AddChild(wordCard);
                wordCard.MakeAppear();
            }
            else
            {
                wordCard = new CardWordOption(CanvasProps,
                    wordArgs,
                    grammarData[sentenceIndex].CorrectPhraseAsWrittenAt(optionIndex),
                    grammarData[sentenceIndex].CorrectPhraseAsPronouncedAt(optionIndex),
                    new CardConfiguration(CardColorMode.TUT_CHOICE),
                    GrammarWordBoxType.FIXED_WIDTH, true);

                gameLayer?.AddChild(wordCard);

                // Show after one card N/A, high spec only
                if (sentenceIndex > 0 || ThisDevice.IsHighSpec)
                {
                    // In the constructor sentenceIndex is 0, so on a device that is not high-spec
                    // the first card is added without MakeAppear.
                    wordCard.MakeAppear();
                }
            }

            return wordCard;
        }

        /// <summary>
        /// Handler of hand animation
        /// </summary>
        protected override void MoveHand(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            if (_wordIndex == 0)
            {
                TweenValues twVals = new TweenValues
                {
                    X = wordCard.X,
                    Y = wordCard.Bottom,
                };

                TweenProperties twProps = new TweenProperties
                {
                    Delay = 500f,
                    Ease = EaseType.IN_OUT_SINE
                };

                hand.CreateTween(new TweenArgs
                {
                    TweenValues = twVals,
                    Duration = 300f,
                    TweenProperties = twProps
                });

                _wordIndex++;
            }
            else if (_wordIndex == 1)
            {
                TweenValues twVals = new TweenValues
                {
                    Top = smashLine.Bottom,
                };

                TweenProperties twProps = new TweenProperties
                {
                    Delay = 500f,
                    Ease = EaseType.IN_BACK
                };

                wordCard.CreateTween(new TweenArgs
                {
                    TweenValues = twVals,
                    Duration = 300f,
                    TweenProperties = twProps
                });

                // The hand uses the card's delay, duration and ease and ends one card height
                // lower, so it stays at the card's bottom; for example, line Bottom 200 and card H
                // 80 move the card's Top to 200 and the hand's Top to 280.
                var twVals1 = new TweenValues
                {
                    Top = smashLine.Bottom + wordCard.H,
                };

                var twProps1 = new TweenProperties
                {
                    Delay = 500f,
                    Ease = EaseType.IN_BACK
                };

                hand.CreateTween(new TweenArgs
                {
                    TweenValues = twVals1,
                    Duration = 300f,
                    TweenProperties = twProps1
                });

                hand.ToFront();
                _wordIndex++;

            }
            else
            {
                // Detaching here stops further hand steps; otherwise the hand's next sequence
                // event would run this branch again.
                hand.SPRITE_SEQUENCE_COMPLETE -= MoveHand;

                smashLine.SetCorrect(0);

                wordCard.IsVisible = false;
                hand.IsVisible = false;

                // Fading waits for the line's own sequence to finish; _BeginFade and
                // DeactivateDisplayObjects remove this handler so a pooled line does not carry it
                // into the next cycle.
                smashLine.SPRITE_SEQUENCE_COMPLETE += _BeginFade;
            }
        }

        /// <summary>
        /// FADE ANIMATION SEQUENCE
        /// </summary>
        protected void _BeginFade(ISprite Sender, SpriteSequenceEventEventArgs e)
        {
            Sender.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;

            // The cast needs the sender to be a Card; DeactivateDisplayObjects later casts it to
            // PassageBoxSmash for pooling.
            Card card = (Card)Sender;
            card.FadeOutAndDestroyWithDelay();
            card.SPRITE_READY_TO_BE_DESTROYED += SequenceFinished;
        }

        /// <summary>
        /// Handler that is fired once the animation object has been destroyed
        /// </summary>
        protected override void SequenceFinished(ISprite Sender, SpriteSequenceEventEventArgs e)
        {
            // Order matters: the line is pooled before ResetGameObjects calls _CreateSmashLine,
            // which may take it back out.
            DeactivateDisplayObjects(Sender, e);
            ResetGameObjects();
            ResetHand();
        }

        /// <summary>
        /// Final stage of animation cycle, reset game objects and restart.
        /// </summary>
        protected override void DeactivateDisplayObjects(ISprite Sender, SpriteSequenceEventEventArgs e)
        {
            // Deactivate
            Card card = (Card)Sender;
            // Clearing both handlers keeps a reused line from firing this cycle's handlers a
            // second time.
            card.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;
            card.SPRITE_READY_TO_BE_DESTROYED -= SequenceFinished;
            card.SetPosition(WindowRight + 500f, WindowBottom + 500f);
            card.Deactivate();

            //add to pool
            pooledWordGroups.Add((PassageBoxSmash)card);

            //destroy separately as not child of card
            wordCard.Deactivate();
        }

        public override void PrepareToDestroy()
        {
            // The live line is not in the pool, so its handlers are detached here before the
            // pooled lines and the base are torn down.
            smashLine.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;
            smashLine.SPRITE_READY_TO_BE_DESTROYED -= SequenceFinished;
            GameObjectHelper.DestroySpriteList(pooledWordGroups);
            base.PrepareToDestroy();
        }
    }
}
