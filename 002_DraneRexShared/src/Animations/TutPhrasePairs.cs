/*
 * Loops a hand demonstration of matching phrase pairs, showing a window of two items of
 * allContentData at a time through a GroupPhrasePairsTutorial. MoveHand runs on the hand's
 * sequence-complete event and takes two calls per pair: one to reach the option card and one to
 * drag it onto its target. Each pair is marked correct on the call that follows its drag. After
 * the last pair, MoveHand detaches from the hand and leaves the group's own event to start the
 * fade. SequenceFinished then pools the group under its window start, advances the window, and
 * builds or recycles the next group.
 */
using System;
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
	public class TutPhrasePairs : TutAbstract, IAnimationCanvas
	{
		private GroupPhrasePairsTutorial wordGroup;
        private List<QuestionModelPhrasePair> allContentData;
        private List<QuestionModelPhrasePair> contentData;
        private UnitData unitData;

		private int _wordIndex;
		private int _pairIndex;
        private float _pad;
        private int _rangeIndex;
        private List<GroupPhrasePairsTutorial> pooledWordGroups = new List<GroupPhrasePairsTutorial>();
        /// <summary>
        /// Maps each pooled group to the _rangeIndex of the window it was built for, so reuse can
        /// match a group's cards to the current content.
        /// </summary>
        private Dictionary<GroupPhrasePairsTutorial, int> pooledRangeIndexes = new Dictionary<GroupPhrasePairsTutorial, int>();

        public TutPhrasePairs(UnitData unitData, CanvasConfig canvasConfig, NativeViewsOnCanvasDimensions nativeElements, bool isOverlay = false) 
            : base(canvasConfig, nativeElements, isOverlay)
        {
            _pad = CanvasProps.Dims.PADDING_MAIN;

            this.unitData = unitData;
            allContentData = GameplayTutorialDataGenerator.GetPhrasePairData(unitData);
            // _rangeIndex is still 0 here, so the first window is items 0 and 1. GetRange throws
            // if fewer than two items exist.
            contentData = allContentData.GetRange(_rangeIndex, 2);
            _wordIndex = 0;
            _pairIndex = 0;
            wordGroup = _CreateWordGroup(ThisDevice.IsHighSpec);
            
            hand.ToFront();
		}

        protected override void ResetGameObjects()
        {
            // The window advances by two only if the next full window fits. With 6 items it goes 0
            // to 2 (4 <= 6), 2 to 4 (6 <= 6), then 4 back to 0 (8 > 6). With 5 items it goes 0, 2,
            // 0, so item 4 is not shown.
            if (_rangeIndex + 4 <= allContentData.Count)
            {
                _rangeIndex += 2;
            }
            else
            {
                _rangeIndex = 0;
            }

            contentData = allContentData.GetRange(_rangeIndex, 2);
            _wordIndex = 0;
            _pairIndex = 0;
            wordGroup = _CreateWordGroup(true);
            hand.ToFront();
        }

        private GroupPhrasePairsTutorial _CreateWordGroup(bool isGrowIn)
		{
            // A match is searched for only when two or more groups are pooled, and the search
            // covers every pooled group except the last one.
            int reuseIndex = pooledWordGroups.Count > 1
                ? pooledWordGroups.FindIndex(0, pooledWordGroups.Count - 1, g => pooledRangeIndexes[g] == _rangeIndex)
                : -1;
            if (reuseIndex >= 0)
            {
                // A reused group keeps the cards it was built with, so only a group built for the
                // current contentData window is reused.
                wordGroup = pooledWordGroups[reuseIndex].ResetCards();
				// The dictionary entry is left in place and is overwritten when this group is
				// pooled again.
				pooledWordGroups.RemoveAt(reuseIndex);

				gameLayer?.AddChild(wordGroup);
				// Recycled groups always appear with grow-in, whatever isGrowIn says.
				wordGroup.MakeOptionCardsAppear(true);
            }
			else
			{
                wordGroup = new GroupPhrasePairsTutorial(CanvasProps, 
                                                         new SprArgs{X = ContentLeft, Y = ContentTop, W = ContentWidth, H = ContentHeight},
														 contentData,
														 unitData);

				gameLayer?.AddChild(wordGroup);

				wordGroup.MakeOptionCardsAppear(isGrowIn);
			}
			
			return wordGroup;
		}

        protected override void MoveHand(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            // On the call after a drag, when _wordIndex is back to 0, the pair that was just
            // dragged is marked correct.
            if (_pairIndex > 0 && _wordIndex == 0)
            {
                wordGroup.SetCardPairCorrect(_pairIndex - 1);
            }

            if (_pairIndex < contentData.Count)
            {
                Vertex originalPosition = wordGroup.GetOptionCardPosition(_pairIndex);
                Vertex targetPosition = wordGroup.GetTargetCardPosition(_pairIndex);

                // Step 1 aims the hand at the target card, shifted right by the padding plus half
                // the option card's width. Step 0 aims at the option card itself.
                TweenValues tweenValues = _wordIndex > 0 ? new TweenValues() { 
                                                               Top = targetPosition.Y,
                                                               CenterX = targetPosition.X + _pad + wordGroup.GetOptionCardHalfWidth(_pairIndex) } 
                                                               : 
                                                               new TweenValues { 
                                                                   CenterX = originalPosition.X,
                                                                   Top     = originalPosition.Y };

                TweenProperties properties = new TweenProperties { Delay = 500, Ease = _wordIndex == 0 ? EaseType.IN_OUT_SINE : EaseType.IN_BACK };

                TweenArgs args = new TweenArgs { 
                                     TweenValues = tweenValues, 
                                     Duration = 300, 
                                     TweenProperties = properties
                };

                // The drag uses the hand tween's duration and properties, so the card and the hand
                // move together.
                if (_wordIndex == 1)
				{
                    wordGroup.MoveOptionCardToTargetCard(_pairIndex,300, properties);
				}
				
                hand.CreateTween(args);
                hand.ToFront();
 
                _wordIndex++;

                // Example with two pairs: the calls run (pair 0, step 0), then (0, 1), then (1,
                // 0), which marks pair 0 correct, then (1, 1). A final call at (2, 0) marks pair 1
                // correct and ends the run, five calls in all.
                if (_wordIndex == 2)
                {
                    _wordIndex = 0;
                    _pairIndex++;
                }
            }
            else
            {
                // Ends the hand loop; from here the group's sequence-complete event starts the
                // fade.
                hand.SPRITE_SEQUENCE_COMPLETE -= MoveHand;
                wordGroup.SPRITE_SEQUENCE_COMPLETE += _BeginFade;
                hand.IsVisible = false;
            }
        }

		protected void _BeginFade(ISprite Sender, SpriteSequenceEventEventArgs e)
		{
            Sender.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;
            GroupPhrasePairsTutorial tile = (GroupPhrasePairsTutorial)Sender;
            tile.FadeOutAndDestroyWithDelay();
            tile.SPRITE_READY_TO_BE_DESTROYED += SequenceFinished;
		}

		protected override void SequenceFinished(ISprite Sender, SpriteSequenceEventEventArgs e)
		{
			DeactivateDisplayObjects(Sender, e);

			ResetGameObjects();
			ResetHand();
		}

		protected override void DeactivateDisplayObjects(ISprite Sender, SpriteSequenceEventEventArgs e)
		{
			GroupPhrasePairsTutorial tile = (GroupPhrasePairsTutorial)Sender;

			tile.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;
			tile.SPRITE_READY_TO_BE_DESTROYED -= SequenceFinished;

			tile.Deactivate();

			pooledWordGroups.Add(tile);
			// Recorded before ResetGameObjects moves _rangeIndex, so the key is the window this
			// group actually shows.
			pooledRangeIndexes[tile] = _rangeIndex;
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
