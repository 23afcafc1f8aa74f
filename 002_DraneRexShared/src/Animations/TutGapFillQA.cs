/*
 * Plays a looping hand demonstration of a gap-fill exercise. A GroupGapFillQATutorial shows the
 * passage, and the hand drags an option card into each gap in turn until the passage is complete.
 * MoveHand is a three-step state machine keyed on sequenceIndex and driven by the hand's
 * sequence-complete event. When the passage is done, control passes to the group's own events,
 * which fade the group out and call SequenceFinished. SequenceFinished pools the finished group
 * and starts the next loop with a new or recycled group.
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
	public class TutGapFillQA : TutAbstract, IAnimationCanvas
	{
        protected QuestionModelGrammarBatch grammarData;
        protected GroupGapFillQATutorial wordGroup;
		protected SprArgs wordGroupArgs;
        protected int sequenceIndex;
        protected List<GroupGapFillQATutorial> pooledWordGroups = new List<GroupGapFillQATutorial>();

        /// <summary>
        /// Counts the groups built or recycled. Once it is non-zero, the final flag passed to the
        /// group is true even on devices that are not high spec.
        /// </summary>
        private int _totalCreated;

        public TutGapFillQA(UnitData unitData, CanvasConfig canvasConfig, NativeViewsOnCanvasDimensions nativeElements, bool isOverlay = false) 
            : base(canvasConfig, nativeElements, isOverlay)
        {
            grammarData = GameplayTutorialDataGenerator.GetGrammarGapFillData(unitData);

			wordGroupArgs = new SprArgs{
				X = ContentLeft,
				Y = ContentTop,
				W = ContentWidth,
				H = ContentHeight
			};

			sequenceIndex = 0;
			wordGroup = _CreateWordGroup();
            
			hand.ToFront();
		}

        protected override void ResetGameObjects()
        {
            sequenceIndex = 0;
            wordGroup = _CreateWordGroup();
            hand.ToFront();
        }

        protected virtual GroupGapFillQATutorial _CreateWordGroup()
		{
            // A pooled group is recycled only when two or more are pooled, and the oldest is taken
            // first. With zero or one pooled, a new group is built.
            if (pooledWordGroups.Count > 1)
            {
                wordGroup = pooledWordGroups[0].Reset(CanvasProps, wordGroupArgs, grammarData, sequenceIndex, _totalCreated > 0 || ThisDevice.IsHighSpec);
                pooledWordGroups.RemoveAt(0);
            }
            else
            {
                wordGroup = new GroupGapFillQATutorial(CanvasProps, wordGroupArgs, grammarData, sequenceIndex, _totalCreated > 0 || ThisDevice.IsHighSpec);
            }

            _totalCreated++;

			gameLayer?.AddChild(wordGroup);
			wordGroup.ActivateGroup();

			return wordGroup;
		}

		protected override void MoveHand(ISprite sender, SpriteSequenceEventEventArgs e)
		{
            // Step 0 sends the hand to the option card after a 500 ms delay.
            if (sequenceIndex == 0)
            {
                TweenValues tweenValues = new TweenValues { X = wordGroup.GetOptionX(), Y = wordGroup.GetOptionY() };
                TweenProperties properties = new TweenProperties { Delay = 500, Ease = EaseType.IN_OUT_SINE };

                hand.CreateTween(new TweenArgs { TweenValues = tweenValues, Duration = 300, TweenProperties = properties });
                sequenceIndex++;
            }
            else if (sequenceIndex == 1)
            {
                TweenValues tweenValues = new TweenValues { X = wordGroup.GetTargetX(), Y = wordGroup.GetTargetY() };
                TweenProperties properties = new TweenProperties { Delay = 500, Ease = EaseType.IN_BACK };

                hand.CreateTween(new TweenArgs { TweenValues = tweenValues, Duration = 300, TweenProperties = properties });

                // The card moves with the same 300 ms duration and 500 ms delay as the hand tween,
                // so it appears to be carried by the hand.
                wordGroup.MoveOptionCardToTargetCard(300, 500);
                hand.ToFront();
                sequenceIndex++;
            }
            else if (sequenceIndex == 2)
            {
                wordGroup.SetCorrect();

                // While gaps remain, the sequence restarts at step 0 and MoveHand is called at
                // once, so the hand heads to the next option without waiting for another event.
                if (!wordGroup.IsPassageComplete)
                {
                    sequenceIndex = 0;
                    MoveHand(hand, e);
                    return;
                }

				hand.SPRITE_SEQUENCE_COMPLETE -= MoveHand;
                
                wordGroup.SPRITE_SEQUENCE_COMPLETE += _BeginFade;
                // Index 3 matches no branch, so any further call does nothing until
                // ResetGameObjects sets it back to 0.
                sequenceIndex++;
            }
		}

        protected void _BeginFade(ISprite Sender, SpriteSequenceEventEventArgs e)
        {
            // Detaches itself so the fade starts only once per group.
            Sender.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;

            GroupGapFillQATutorial tile = (GroupGapFillQATutorial)Sender;
            tile.FadeOutAndDestroyWithDelay();
            tile.SPRITE_READY_TO_BE_DESTROYED += SequenceFinished;
        }

        protected override void SequenceFinished(ISprite Sender, SpriteSequenceEventEventArgs e)
        {
			// The finished group is pooled first, so the following _CreateWordGroup can consider
			// it for reuse.
			DeactivateDisplayObjects(Sender, e);

			ResetGameObjects();
            ResetHand();
		}

        protected override void DeactivateDisplayObjects(ISprite Sender, SpriteSequenceEventEventArgs e)
        {
            GroupGapFillQATutorial group = (GroupGapFillQATutorial)Sender;
            
            // Handlers are removed so a pooled group cannot call back into this tutorial while it
            // waits to be reused.
            group.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;
            group.SPRITE_READY_TO_BE_DESTROYED -= SequenceFinished;

            group.Deactivate();

            pooledWordGroups.Add(group);
        }

        public override void PrepareToDestroy()
		{
			wordGroup.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;
			wordGroup.SPRITE_READY_TO_BE_DESTROYED -= SequenceFinished;

            GameObjectHelper.DestroySpriteList(pooledWordGroups);

			base.PrepareToDestroy();
		}
	}
}
