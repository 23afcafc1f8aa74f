using System.Collections.Generic;

using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;

/*
 * A class to show in tutorial how to do the gap-fill minigame. This fills as much of the canvas as is possible whilst
 * allowing for the native elements shown in GameScene. 
 * 
 * Try to keep child sprites to a minimum as this object is destroyed and then recreated anew when the animation is
 * repeated.
 */

namespace DraneRex.Shared.Animations {
	// GAP FILL
	public class TutGapFill : TutAbstract, IAnimationCanvas {
		/// <summary>
		/// One batch of gap-fill data is loaded once in the constructor and reused for every loop
		/// of the animation.
		/// </summary>
		protected QuestionModelGrammarBatch grammarData;
        protected GroupGapFillTutorial wordGroup;
        protected SprArgs wordGroupArgs;
		protected int sequenceIndex;
        private int _totalCreated = 0;

		protected List<GroupGapFillTutorial> pooledWordGroups = new List<GroupGapFillTutorial>();
		
//--- CLASS INIT ---------------------------------------------------------------------------------------------------->
		
		public TutGapFill(
            UnitData unitData,
            CanvasConfig canvasConfig,
			NativeViewsOnCanvasDimensions nativeElements,
			bool isOverlay = false
		) : base(canvasConfig, nativeElements, isOverlay) {

			grammarData = GameplayTutorialDataGenerator.GetGrammarGapFillData(unitData);

			wordGroupArgs = new SprArgs() {
				X = ContentLeft,
				Y = ContentTop,
				W = ContentWidth,
				H = ContentHeight,
			};

			sequenceIndex = 0;
			// sequenceIndex must be zero before the group is built, because it is passed to the
			// group as its starting step.
			wordGroup = _CreateWordGroup();

			hand.ToFront();
		}

//--- ANIMATION SEQUENCE -------------------------------------------------------------------------------------------->

		protected override void ResetGameObjects() {
			sequenceIndex = 0;
			
			wordGroup = _CreateWordGroup();

			hand.ToFront();
		}

		protected virtual GroupGapFillTutorial _CreateWordGroup() {
			// A pooled group is reused only when two or more are waiting, so the one most recently
			// deactivated is never picked straight back up.
			if (pooledWordGroups.Count > 1) {
                wordGroup = pooledWordGroups[0].Reset(
					CanvasProps,
					wordGroupArgs,
					grammarData,
					sequenceIndex,
					_totalCreated > 0 || ThisDevice.IsHighSpec
				);
				// Removing the group here keeps it from sitting in the pool and being active at
				// once; DeactivateDisplayObjects adds it back later.
				pooledWordGroups.RemoveAt(0);
			}
			else {
				wordGroup = new GroupGapFillTutorial(
					CanvasProps,
					wordGroupArgs,
					grammarData,
					sequenceIndex,
					_totalCreated > 0 || ThisDevice.IsHighSpec
				);
			}
			// After the first build the flag passed above is always true, so only the very first
			// group depends on ThisDevice.IsHighSpec.
			_totalCreated++;
			gameLayer?.AddChild(wordGroup);

			wordGroup.ActivateGroup();

			return wordGroup;
		}

		/// <summary>
		/// Runs each time the hand finishes a tween. Step 0 moves to the option card, step 1 drags
		/// it to the gap, and step 2 marks the answer correct.
		/// </summary>
		protected override void MoveHand(ISprite sender, SpriteSequenceEventEventArgs e) {
			if (sequenceIndex == 0) {
				hand.CreateTween(new TweenArgs() {
					TweenValues = new TweenValues() { X = wordGroup.GetOptionX(), Y = wordGroup.GetOptionY() },    // OPTION CARD POSITION
					Duration = 300f,				
					TweenProperties = new TweenProperties() {
						Delay = 500f,
						Ease = EaseType.IN_OUT_SINE,
					}
				});
				sequenceIndex++;
			}	
			else if (sequenceIndex == 1) {
				hand.CreateTween(new TweenArgs() {
					TweenValues = new TweenValues() { X = wordGroup.GetTargetX(), Y = wordGroup.GetTargetY() },    // CARD POSITION
					Duration = 300f,
					TweenProperties = new TweenProperties() {
						Delay = 500f,
						Ease = EaseType.IN_BACK,
					}
				});
				// Same duration and delay as the hand tween, so the card and the hand travel
				// together.
				wordGroup.MoveOptionCardToTargetCard(300f, 500f);
				hand.ToFront();
				sequenceIndex++;
			}
            else if(sequenceIndex == 2) {
                wordGroup.SetCorrect();

                // Blank sentence, so do another sentence for gap-fill
                if(!this.wordGroup.IsPassageComplete) {
                    this.sequenceIndex = 0;
                    this.MoveHand(this.hand, e);
                }
                // End to sequence
                else {
				    // The hand stops driving the sequence, and the word group's own completion
				    // event starts the fade.
				    hand.SPRITE_SEQUENCE_COMPLETE -= MoveHand;
				    wordGroup.SPRITE_SEQUENCE_COMPLETE += _BeginFade;
                    sequenceIndex++;
                }
			}
		}

		/// <summary>
		/// The sender is cast to Card, so only a group that derives from Card may raise this event.
		/// </summary>
		protected void _BeginFade(ISprite Sender, SpriteSequenceEventEventArgs e) {
			Sender.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;

            // Don't wait for fade to complete before starting next sequence as we want to reuse these objects
			Card s = (Card) Sender;
			s.FadeOutAndDestroyWithDelay();
			s.SPRITE_READY_TO_BE_DESTROYED += SequenceFinished;
		}

		/// <summary>
		/// The finished group goes back into the pool before ResetGameObjects, so the next build
		/// can find it there.
		/// </summary>
		protected override void SequenceFinished(ISprite Sender, SpriteSequenceEventEventArgs e) {
			DeactivateDisplayObjects(Sender, e);
			
			ResetGameObjects();
			ResetHand();
		}
        
		protected override void DeactivateDisplayObjects(ISprite Sender, SpriteSequenceEventEventArgs e) {
			Card s = (Card) Sender;
			s.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;
			s.SPRITE_READY_TO_BE_DESTROYED -= SequenceFinished;
			s.Deactivate();
			pooledWordGroups.Add((GroupGapFillTutorial) s);
		}

//--- CLEANUP ------------------------------------------------------------------------------------------------------->

		public override void PrepareToDestroy() {
			// Remove events to prevent crash
			wordGroup.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;
			wordGroup.SPRITE_READY_TO_BE_DESTROYED -= SequenceFinished;

			GameObjectHelper.DestroySpriteList(pooledWordGroups);

			base.PrepareToDestroy();
		}
	}
}
