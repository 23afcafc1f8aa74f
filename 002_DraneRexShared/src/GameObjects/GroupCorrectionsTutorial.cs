/*
 * Tutorial form of a corrections group: it stacks the option cards at one spot in the lower part
 * of the group, makes only the correct card appear, and gives the coordinates and a tween that a
 * caller can use to move that card onto the wrong word in the sentence box. The constructor and
 * Reset both rebuild the two-card list and reposition the cards after the base class has set up
 * correctWord, mainFalseWord and SentenceInBox, so those members must be ready by then.
 * SetPassageCorrect marks the word in the sentence, hides the moved card and then lets the base
 * class finish.
 */
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;

namespace DraneRex.Shared.GameObjects
{
    public class GroupCorrectionsTutorial : GroupCorrections
    {
        /// <summary>
        /// Holds correctWord then mainFalseWord; rebuilt in the constructor and again in Reset.
        /// </summary>
        private List<Card> cardListTut;

        public GroupCorrectionsTutorial(
            CanvasProperties canvasProps,
            SprArgs sprArgs,
            QuestionModelGrammar qData,
            int groupIndex,
            bool isGrowIn
        )
            : base(canvasProps, sprArgs, qData, groupIndex, ObjectUseMode.TUTORIAL, isGrowIn)
        {

            cardListTut = new List<Card>(2);
            cardListTut.Add(correctWord);
            cardListTut.Add(mainFalseWord);
            
            // Repositions once the list is filled, using the tutorial layout override below.
            this.SetOptionCardPositions(true);

            if (isGrowIn)
            {
                // Null-conditional call: with no target card nothing appears, and the other option
                // cards are not made to appear here.
                correctWord?.MakeAppear();
            }
        }

        public GroupCorrectionsTutorial Reset(
            CanvasProperties canvasProps,
            SprArgs sprArgs,
            QuestionModelGrammar qData,
            int groupIndex,
            bool isGrowIn
        )
        {
            base.Reset(canvasProps, sprArgs, qData, groupIndex, ObjectUseMode.TUTORIAL, isGrowIn);

            // Cleared first so repeated resets keep exactly two entries.
            cardListTut.Clear();
            cardListTut.Add(correctWord);
            cardListTut.Add(mainFalseWord);

            SetOptionCardPositions(true);

            if (isGrowIn)
            {
                correctWord?.MakeAppear();
            }

            return this;
        }

        /// <summary>
        /// The group's X plus the card's CenterX within the group; GetOptionY does the same with Y
        /// and the card's Bottom.
        /// </summary>
        public float GetOptionX()
        {
            return this.X + correctWord.CenterX;
        }

        public float GetOptionY()
        {
            return this.Y + correctWord.Bottom;
        }

        /// <summary>
        /// The sentence box's Left is added too, treating mainFalseWord's CenterX as measured
        /// within that box; e.g. X 40, Left 0, CenterX 120 gives 160.
        /// </summary>
        public float GetTargetX()
        {
            return this.X + SentenceInBox.Left + mainFalseWord.CenterX;
        }


        public float GetTargetY()
        {
            return this.Y + SentenceInBox.Top + mainFalseWord.Bottom;
        }

        /// <summary>
        /// Y equals PADDING_MAIN, used with the anchor Y of 0 returned below.
        /// </summary>
        protected override float _GetSentenceY(){
            return 0 + CanvasProps.Dims.PADDING_MAIN;
        }
        protected override float _GetSentenceAnchorY(){
            return  0;
        }

        /// <summary>
        /// Every card gets the same centre, half the width across and 70% of the height down, so
        /// the cards overlap; e.g. W 600 and H 800 put each at (300, 560).
        /// </summary>
        protected override void SetOptionCardPositions(bool IsGrowIn = true){
            foreach (CardWordOption item in this.cardList)
            {
                item.CenterX = W * 0.5f;
                item.CenterY = H * 0.70f;
                item.SetInitialPosition(item.X, item.Y);
            }
        }

        /// <summary>
        /// Empty, so calls to it make no option cards appear in this class.
        /// </summary>
        public override void MakeOptionCardsAppear(bool isGrowWhenAppears){
        }
        
        /// <summary>
        /// The card is tweened in group-local space to the wrong word's local CenterX and Bottom,
        /// with the sentence box offset added.
        /// </summary>
        public void MoveOptionCardToTargetCard(float duration, float delay) {
            // Brought to the front so the moving card is drawn over the other children while it
            // travels.
            correctWord.ToFront();

            TweenValues TweenValues = new TweenValues()
            {
                CenterX = SentenceInBox.Left + mainFalseWord.CenterX,
                Bottom = SentenceInBox.Top + mainFalseWord.Bottom,
            };
            TweenArgs tweenArgs = new TweenArgs()
            {
                TweenValues = TweenValues,
                Duration = duration,
                TweenProperties = new TweenProperties(){
                    Delay = delay,
                    Ease = EaseType.IN_BACK
                }
            };

            correctWord.CreateTween(tweenArgs);
        }

        /// <summary>
        /// Marks the gap filled in the sentence and hides the card that was moved onto it before
        /// the base behaviour runs.
        /// </summary>
        public override void SetPassageCorrect(){
            SentenceInBox.SetWordCorrect();
            correctWord.IsVisible = false;
            base.SetPassageCorrect();
        }
    }
}
