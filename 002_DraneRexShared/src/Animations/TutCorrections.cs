/*
 * Demonstrates the corrections minigame on a loop. For each sentence a word group is shown, the
 * hand moves to the option card and then to the target while the option card travels with it, and
 * the passage is marked correct. When the group's sequence completes, it fades out. Once it
 * reports it is ready to be destroyed, it is deactivated and pooled, the next sentence's group is
 * created or taken from the pool, and the hand is reset to repeat.
 */
using System.Collections.Generic;

using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;

/*
 * A class to show in tutorial how to do the corrections minigame. This fills as much of the canvas as is possible
 * whilst allowing for the native elements shown in GameScene.
 * 
 * Try to keep child sprites to a minimum as this object is destroyed and then recreated anew when the animation is
 * repeated.
 */

namespace DraneRex.Shared.Animations {
	// CORRECTIONS
	public class TutCorrections : TutAbstract, IAnimationCanvas {
		private List<QuestionModelGrammar> grammarData;
        private GroupCorrectionsTutorial wordGroup;
        private SprArgs wordGroupArgs;
        private int sequenceIndex;
        private int sentenceIndex;
		/// <summary>
		/// Counts groups handed out; only the first one on a device that is not high spec gets
		/// false as its last argument.
		/// </summary>
		private int _totalCreated = 0;

		private List<GroupCorrectionsTutorial> pooledWordGroups = new List<GroupCorrectionsTutorial>();
		
//--- CLASS INIT ---------------------------------------------------------------------------------------------------->
		
		public TutCorrections(
            UnitData unitData,
            CanvasConfig canvasConfig,
			NativeViewsOnCanvasDimensions nativeElements,
			bool isOverlay = false
		) : base (canvasConfig, nativeElements, isOverlay) {

			grammarData = GameplayTutorialDataGenerator.GetGrammarCorrectionsData(unitData);
			wordGroupArgs = new SprArgs() {
				X = ContentLeft,
				Y = ContentTop,
				W = ContentWidth,
				H = ContentHeight,
				Alpha = 0f,
			};

			sequenceIndex = 0;
			wordGroup = _CreateWordGroup();

			hand.ToFront();
		}

//--- ANIMATION SEQUENCE -------------------------------------------------------------------------------------------->

		protected override void ResetGameObjects() {
			sequenceIndex = 0;
			// MathHelper.LoopIterator bounds the next index between 0 and the last index of
			// grammarData, for example 0 and 2 for three sentences.
			sentenceIndex = MathHelper.LoopIterator(sentenceIndex + 1, 0, grammarData.Count - 1);
			
			wordGroup = _CreateWordGroup();

			hand.ToFront();
		}

		private GroupCorrectionsTutorial _CreateWordGroup() {
			// A group is reused only when at least two are pooled, so the one just deactivated is
			// not reused straight away. Traced: cycle one creates A. After A the pool is [A], so B
			// is created. After B the pool is [A, B], so A is reused, leaving [B]. From then on A
			// and B alternate, so only two groups are ever built.
			if (pooledWordGroups.Count > 1) {
				wordGroup = pooledWordGroups[0].Reset(
					CanvasProps,
					wordGroupArgs,
					grammarData[sentenceIndex],
					sentenceIndex,
					_totalCreated > 0 || ThisDevice.IsHighSpec
				);
				pooledWordGroups.RemoveAt(0);
			}
			else {
				wordGroup = new GroupCorrectionsTutorial(
					CanvasProps,
					wordGroupArgs,
					grammarData[sentenceIndex],
					sentenceIndex,
					_totalCreated > 0 || ThisDevice.IsHighSpec
				);
			}
			_totalCreated++;
			gameLayer?.AddChild(wordGroup);

			return wordGroup;
		}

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
				// Uses the same 300 duration and 500 delay as the hand tween, so the card travels
				// with the hand.
				wordGroup.MoveOptionCardToTargetCard(300f, 500f);
				hand.ToFront();
				sequenceIndex++;
			}
			else {
				hand.IsVisible = false;
				// Detaching here ends the hand steps; ResetHand attaches MoveHand again for the
				// next sentence.
				hand.SPRITE_SEQUENCE_COMPLETE -= MoveHand;
				wordGroup.SetPassageCorrect();
				wordGroup.SPRITE_SEQUENCE_COMPLETE += _BeginFade;
			}
		}

		protected void _BeginFade(ISprite Sender, SpriteSequenceEventEventArgs e) {
			// One-shot: detached first, so later group completions do not restart the fade.
			Sender.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;

            // Don't wait for fade to complete before starting next sequence as we want to reuse these objects
			Card s = (Card) Sender;
			s.FadeOutAndDestroyWithDelay();
			s.SPRITE_READY_TO_BE_DESTROYED += SequenceFinished;
		}

		protected override void SequenceFinished(ISprite Sender, SpriteSequenceEventEventArgs e) {
			// The finished group is pooled before ResetGameObjects so _CreateWordGroup can
			// consider it. ResetHand runs last so the hand goes in front of the new group and
			// MoveHand is reattached.
			DeactivateDisplayObjects(Sender, e);

			ResetGameObjects();
			ResetHand();
		}
        
		protected override void DeactivateDisplayObjects(ISprite Sender, SpriteSequenceEventEventArgs e) {
			Card s = (Card) Sender;
			s.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;
			s.SPRITE_READY_TO_BE_DESTROYED -= SequenceFinished;
			s.Deactivate();
			pooledWordGroups.Add((GroupCorrectionsTutorial) s);
		}

//--- CLEANUP ------------------------------------------------------------------------------------------------------->

		public override void PrepareToDestroy() {
			// Remove events to prevent crash
			wordGroup.SPRITE_SEQUENCE_COMPLETE -= _BeginFade;
            wordGroup.SPRITE_READY_TO_BE_DESTROYED -= SequenceFinished;
            
			// The pooled groups are destroyed here; the current wordGroup only has its handlers
			// removed.
			GameObjectHelper.DestroySpriteList(pooledWordGroups);
			
			base.PrepareToDestroy();
		}
	}
}
