/*
 * Provides a tutorial variant of the phrase-pair group that keeps cards in content order, so index
 * i in the option and target lists comes from the same pair. A tutorial script can query card
 * positions by pair index, tween an option card beside its target, and then mark the pair correct.
 * Marking a pair correct subscribes to the target card's sequence completion. That event is
 * forwarded once as the group's own and then unsubscribed. Deactivate removes any subscription
 * still pending.
 */
using SkiaSharp;
using System.Collections.Generic;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;

namespace DraneRex.Shared.GameObjects
{
    public class GroupPhrasePairsTutorial : GroupPhrasePairs
    {
        public GroupPhrasePairsTutorial(
            CanvasProperties canvasProps,
            SprArgs sprArgs,
            List<QuestionModelPhrasePair> contentData,
            UnitData unitData
        ) : base(canvasProps, sprArgs, contentData, unitData, true)
        {
        }
        /// <summary>
        /// Hides the base ResetCards and restores every card regardless of state, not only solved
        /// ones; a call through a GroupPhrasePairs reference still runs the base version.
        /// </summary>
        public new GroupPhrasePairsTutorial ResetCards()
        {
            /// Target cards
            foreach (CardWordPair tCard in targetCards)
            {
                tCard.ResetState();
                _ResetTargetCard(tCard);
            }
            /// Option cards
            foreach (CardWordPair oCard in choiceCards)
            {
                oCard.ResetState();
                oCard.Alpha = 1;
                oCard.IsVisible = true;
                oCard.AnchorX = 0;
                oCard.AnchorY = 0;
                oCard.ResetPosition();
                oCard.SetHighlighted(false);
                oCard.IsFocus = false;
                oCard.AddTouchEventListener(DragAndDrop, true);
            }
            return this;
        }
        protected override List<CardWordPair> ReturnShuffledCards(List<CardWordPair> cards)
        {
            // No shuffle, which keeps choiceCards[i] and targetCards[i] built from the same
            // contentData entry.
            return cards;
        }
        public Vertex GetOptionCardPosition(int pairIndex)
        {
            return new Vertex(X + choiceCards[pairIndex].CenterX, Y + choiceCards[pairIndex].Bottom);
        }
        public Vertex GetTargetCardPosition(int pairIndex)
        {
            // Bottom-right corner of the target card, next to where the option card is moved.
            return new Vertex(X + targetCards[pairIndex].Right, Y + targetCards[pairIndex].Bottom);
        }
        public float GetOptionCardHalfWidth(int pairIndex)
        {
            return choiceCards[pairIndex].W * 0.5f;
        }
        public void MoveOptionCardToTargetCard(int pairIndex, float time, TweenProperties tP)
        {
            // Group-local values: the option's left edge lands one main padding right of the
            // target, with bottoms aligned.
            TweenValues tVTextBox = new TweenValues
            {
                Bottom = targetCards[pairIndex].Bottom,
                Left = targetCards[pairIndex].Right + CanvasProps.Dims.PADDING_MAIN
            };
            TweenArgs tAMoveTextBox = new TweenArgs
            {
                TweenValues = tVTextBox,
                Duration = time,
                TweenProperties = tP
            };
            choiceCards[pairIndex].CreateTween(tAMoveTextBox);
        }
        public void SetCardPairCorrect(int pairIndex)
        {
            choiceCards[pairIndex].SetCorrectAndHide();
            CardWordPair optionCard = choiceCards[pairIndex];
            CardWordPair targetCard = targetCards[pairIndex];
            _MergeCards(targetCard, optionCard);
            targetCard.SetCorrect(0);
            // Subscribed after SetCorrect; OnSequenceComplete removes it again once the sequence
            // ends.
            targetCard.SPRITE_SEQUENCE_COMPLETE += OnSequenceComplete;
        }
        public void OnSequenceComplete(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            ((CardWordPair)sender).SPRITE_SEQUENCE_COMPLETE -= OnSequenceComplete;
            InvokeSpriteSequenceComplete();
        }

        public override void Deactivate()
        {
            // Detaching here covers pairs whose sequence never completed.
            foreach (CardWordPair tCard in targetCards)
            {
                tCard.SPRITE_SEQUENCE_COMPLETE -= OnSequenceComplete;
            }
            base.Deactivate();
        }
    }
}
