/*
 * Loops a hand demonstration that links the words of a sentence, using one grammarData entry per
 * loop through a GroupWordLinkTutorial. MoveHand runs on the hand's sequence-complete event and
 * alternates its style between loops. When animationIndex is even, the hand drags across the words
 * with the finger down; when it is odd, the hand taps each word with an extra lift step. The group
 * follows the hand through SetFingerCoordinates, which is hooked to the hand tweens. Once every
 * word has been visited, the cards form the sentence and the group moves to the vertical centre
 * and fades. SequenceFinished then pools the group and moves on to the next sentence.
 */
using System.Collections.Generic;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;

namespace DraneRex.Shared.Animations
{
	public class TutSentenceLink : TutAbstract, IAnimationCanvas
    {
        /// <summary>
        /// Reset to 1 for each sentence. In tap loops, MoveHand steps it through
        /// MathHelper.LoopIterator bounded by 0 and 1 to switch between touching the sentence and
        /// lifting to the tap position.
        /// </summary>
        private int tapStageIndex = 1;
		private List<QuestionModelGrammar> grammarData;
		private GroupWordLinkTutorial wordGroup;
        private SprArgs wordGroupArgs;

        private int _wordIndex;
        private Tween tweenHandTween;
		/// <summary>
		/// Index into grammarData of the sentence shown; _CreateWordGroup and MoveHand both read
		/// the entry at this index.
		/// </summary>
		private int sentenceIndex;
		/// <summary>
		/// Incremented once per loop; its parity selects finger-down mode (even) or tap mode (odd).
		/// </summary>
		private int animationIndex;
        private List<GroupWordLinkTutorial> pooledWordGroups = new List<GroupWordLinkTutorial>();


        public TutSentenceLink(UnitData unitData, CanvasConfig canvasConfig, NativeViewsOnCanvasDimensions nativeElements, bool isOverlay = false) 
            : base(canvasConfig, nativeElements, isOverlay)
        {
            grammarData = GameplayTutorialDataGenerator.GetGrammarData(unitData);

            wordGroupArgs = new SprArgs
            {
                X = ContentLeft,
                Y = ContentTop,
                W = ContentWidth,
                H = ContentHeight
            };

            _wordIndex = 0;
            // sentenceIndex is still 0 here, so grow-in depends on ThisDevice.IsHighSpec alone.
            // Later groups use the default of true.
            wordGroup = _CreateWordGroup(sentenceIndex > 0 || ThisDevice.IsHighSpec);

            hand.ToFront();
        }

        protected override void ResetGameObjects()
        {
            _wordIndex = 0;
            // Moves to the next sentence through MathHelper.LoopIterator, bounded by the first and
            // last grammarData indexes.
            sentenceIndex = MathHelper.LoopIterator(sentenceIndex + 1, 0, (grammarData.Count - 1));
            animationIndex++;

            tapStageIndex = 1;
            wordGroup = _CreateWordGroup();
            hand.ToFront();
        }

        private GroupWordLinkTutorial _CreateWordGroup(bool IsGrowIn = true)
		{
            // A pooled group is recycled only when two or more are pooled; the oldest is taken and
            // reset with the current sentence.
            if (pooledWordGroups.Count > 1)
            {
                wordGroup = pooledWordGroups[0].Reset(CanvasProps, wordGroupArgs, grammarData[sentenceIndex]);
                pooledWordGroups.RemoveAt(0);
            }
            else
            {
                wordGroup = new GroupWordLinkTutorial(CanvasProps, wordGroupArgs, grammarData[sentenceIndex]);
            }
            
			gameLayer?.AddChild(wordGroup);

			wordGroup.ActivateGroup();
			wordGroup.MakeOptionCardsAppear(IsGrowIn);

            return wordGroup;
		}
        
        protected override void MoveHand(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            bool isFingerDown = animationIndex % 2 == 0;

            if (animationIndex % 2 != 0)
            {
                tapStageIndex = MathHelper.LoopIterator(tapStageIndex + 1, 0, 1);
            }
            else
            {
                tapStageIndex = 0;
            }

            // Finger-down loops set both flags on every call. Tap loops set handOnSentence at
            // stage 0 and handMovingUp at stage 1.
            bool handOnSentence = ((isFingerDown) || (tapStageIndex == 0));
            bool handMovingUp = ((isFingerDown) || (tapStageIndex == 1));

            // Marks the word reached by the previous move once the hand is back on the sentence.
            if (_wordIndex > 0 && handOnSentence)
            {
                wordGroup.HandMovedTo(_wordIndex - 1);
            }

            wordGroup.FingerUp();

            if (_wordIndex < grammarData[sentenceIndex].CountCorrectPhrases)
            {
                TweenValues tweenValues = new TweenValues
                {
                    X = wordGroup.GetWordTouchPositionX(_wordIndex),
                    Y = handOnSentence ? wordGroup.GetWordTouchPositionY(_wordIndex) : wordGroup.GetWordTapPositionY(_wordIndex)
                };

                TweenProperties properties = new TweenProperties 
                { 
                    Delay = 500, 
                    Ease = (_wordIndex == 0 && handOnSentence) ? EaseType.IN_OUT_SINE : EaseType.IN_OUT_SINE 
                };

                // Moves that lift to the tap position, and all finger-down moves, take 200 ms.
                // Tap-mode moves back onto the sentence take 300 ms.
                float duration = handMovingUp ? 200 : 300;
                Tween tween = hand.CreateTween(new TweenArgs { TweenValues = tweenValues, Duration = duration, TweenProperties = properties });

                // In finger-down mode, the group tracks the hand on every tween update, and each
                // call advances one word.
                if (isFingerDown)
                {
                    tween.TweenChanged += SetFingerCoordinates;
                    _wordIndex++;
                    wordGroup.IsFingerDown = true;
                }
                else if (handMovingUp)
                {
                    tween.TweenComplete += SetFingerCoordinates;
                    _wordIndex++;
                    wordGroup.IsFingerDown = true;
                }
                else 
                {
                    // Touching back down on the sentence leaves _wordIndex unchanged and clears
                    // IsFingerDown, so SetFingerCoordinates ignores the hand.
                    tween.TweenComplete -= SetFingerCoordinates;
                    wordGroup.IsFingerDown = false;
                }

                hand.ToFront();
            }
            else
            {
                // In tap mode, one extra call plays an empty 200 ms tween as a pause after the
                // last word. It then pushes _wordIndex past the count so the next call finishes.
                // Finger-down mode goes straight to the finishing branch.
                if (_wordIndex == grammarData[sentenceIndex].CountCorrectPhrases && isFingerDown == false)
                {
                    TweenArgs tweenArgs = new TweenArgs {
                        TweenValues = new TweenValues { },
                        Duration = 200,
                        TweenProperties = new TweenProperties { 
                            Delay = 500, 
                            Ease = (_wordIndex == 0 && handOnSentence) ? EaseType.IN_OUT_SINE : EaseType.IN_OUT_SINE 
                        }
                    };

                    hand.CreateTween(tweenArgs);
                    _wordIndex++;
                }
                else
                {
                    // Releases tweenHandTween if one is held, detaching both handlers before
                    // destroying it.
                    if (tweenHandTween != null)
                    {
                        tweenHandTween.TweenChanged -= SetFingerCoordinates;
                        tweenHandTween.TweenComplete -= SetFingerCoordinates;
                        tweenHandTween.Destroy();
                        tweenHandTween = null;
                    }

                    wordGroup.MoveCardsToFormGroup();

                    // Computes the top that centres the sentence vertically. For example,
                    // ContentCenterY 500 and height 120 give 440; with the group at Y 300, it
                    // moves by 140.
                    float newCenter = ContentCenterY - (0.5f * wordGroup.CorrectSentenceHeight());
                    wordGroup.MoveGroupToCenterNoThrob(newCenter - wordGroup.Y);
                    wordGroup.SPRITE_SEQUENCE_COMPLETE += _BeginFade;
                    hand.IsVisible = false;

                    // Ends the hand loop; from here the group's sequence-complete event starts the
                    // fade.
                    hand.SPRITE_SEQUENCE_COMPLETE -= MoveHand;
                }
            }
        }

		protected void _BeginFade(ISprite Sender, SpriteSequenceEventEventArgs e)
		{
            Sender.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;
            GroupWordLinkTutorial tile = (GroupWordLinkTutorial)Sender;
            tile.FadeOutAndDestroyWithDelay();
            tile.SPRITE_READY_TO_BE_DESTROYED += SequenceFinished;
        }

		protected override void SequenceFinished(ISprite Sender, SpriteSequenceEventEventArgs e)
		{
			// The group is pooled before the reset so the next _CreateWordGroup can recycle it.
			DeactivateDisplayObjects(Sender, e);
			ResetGameObjects();
			ResetHand();
		}

        private void SetFingerCoordinates(object sender)
        {
            // Forwards coordinates only while the hand is shown and the group expects the finger
            // down, so a hidden or lifted hand does not move cards.
            if (hand != null && hand.IsVisible && wordGroup != null && wordGroup.IsFingerDown)
            {
                wordGroup.SetFingerCoordinates(hand.CenterX, hand.Top);
            }
        }

		protected override void DeactivateDisplayObjects(ISprite Sender, SpriteSequenceEventEventArgs e)
		{
			GroupWordLinkTutorial tile = (GroupWordLinkTutorial)Sender;

			tile.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;
			tile.SPRITE_READY_TO_BE_DESTROYED -= SequenceFinished;
			tile.Deactivate();
            
			pooledWordGroups.Add(tile);
		}

        public override void PrepareToDestroy()
        {
            // Detaches both handlers from a held hand tween before destroying it, so it cannot
            // call SetFingerCoordinates afterwards.
            if (tweenHandTween != null)
            {
                tweenHandTween.TweenChanged -= SetFingerCoordinates;
                tweenHandTween.TweenComplete -= SetFingerCoordinates;

                tweenHandTween.Destroy();
                tweenHandTween = null;
            }

            wordGroup.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;
			wordGroup.SPRITE_READY_TO_BE_DESTROYED -= SequenceFinished;

            GameObjectHelper.DestroySpriteList(pooledWordGroups);

			base.PrepareToDestroy();
		}
    }
}
