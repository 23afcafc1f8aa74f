/*
 * Tutorial version of the question-answer gap-fill group: it places the sentence one padding below
 * the top, keeps the current correct option card as mainOption, and gives the positions of that
 * card and of the current gap offset by the group's own X and Y. MoveOptionCardToTargetCard tweens
 * mainOption onto the gap, and SetCorrect applies a correct answer without any drag. The
 * constructor and Reset run the base setup first, since mainOption and mainFalseWord exist only
 * after it.
 */
using System.Collections.Generic;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Models;

namespace DraneRex.Shared.GameObjects
{
    public class GroupGapFillQATutorial : GroupGapFillQA
    {
        /// <summary>
        /// mainOption then mainFalseWord, rebuilt by the constructor and by Reset.
        /// </summary>
        private List<Card> cardListTut;
        private CardWordOption mainOption;
        public bool IsPassageComplete { get {return SentenceInBox.IsPassageComplete();}    }
        
        public GroupGapFillQATutorial(
            CanvasProperties canvasProps,
            SprArgs sprArgs,
            QuestionModelGrammarBatch qData,
            int groupIndex,
            bool isGrowIn
        )
            : base(canvasProps, sprArgs, qData, groupIndex, ObjectUseMode.TUTORIAL, isGrowIn)
        {
            // Read after the base constructor has built the option cards.
            mainOption = GetCorrectCurrentOption();
            
            cardListTut = new List<Card>(2);
            cardListTut.Add(mainOption);
            cardListTut.Add(mainFalseWord);
            
        }
        
        public GroupGapFillQATutorial Reset(
            CanvasProperties canvasProps,
            SprArgs sprArgs,
            QuestionModelGrammarBatch qData,
            int groupIndex,
            bool isGrowIn
        )
        {
            base.Reset(canvasProps, sprArgs, qData, groupIndex, ObjectUseMode.TUTORIAL, isGrowIn);
            cardListTut.Clear();
            mainOption = GetCorrectCurrentOption();
            cardListTut.Add(mainOption);
            cardListTut.Add(mainFalseWord);

            return this;
        }

        /// <summary>
        /// Group X plus the option card's CenterX; GetOptionY uses its Bottom the same way.
        /// </summary>
        public float GetOptionX()
        {
            return X + mainOption.CenterX;
        }

        public float GetOptionY()
        {
            return Y + mainOption.Bottom;
        }

        /// <summary>
        /// Adds the sentence box's Left, and in GetTargetY its Top, treating the gap's CenterX and
        /// Bottom as measured within that box.
        /// </summary>
        public float GetTargetX()
        {
            return this.X + SentenceInBox.Left + mainFalseWord.CenterX;
        }


        public float GetTargetY()
        {
            return this.Y + SentenceInBox.Top + mainFalseWord.Bottom;
        }


        protected override float _GetSentenceY(){
            return 0 + CanvasProps.Dims.PADDING_MAIN;
        }
        protected override float _GetSentenceAnchorY(){
            return  0;
        }
        /// <summary>
        /// The target is GetTargetX and GetTargetY with the group's X and Y taken off again,
        /// leaving SentenceInBox.Left plus the gap's CenterX and SentenceInBox.Top plus its Bottom,
        /// the same spot in the group's own space.
        /// </summary>
        public void MoveOptionCardToTargetCard(float duration, float delay) {
            mainOption.ToFront();
            TweenValues TweenValues = new TweenValues()
            {
                CenterX = GetTargetX() - this.X,
                Bottom = GetTargetY() - this.Y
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

            mainOption.CreateTween(tweenArgs);
        }

        /// <summary>
        /// Runs the correct-answer path without a drag. When gaps remain, mainOption is
        /// refreshed and cardListTut is not.
        /// </summary>
        public void SetCorrect()
        {
            // Follows the correct branch of DragAndDrop but raises neither CorrectAnswer nor
            // CorrectPassage.
            SentenceInBox.SetWordCorrect();
            DestroyChoices();

            if (this.SentenceInBox.IsPassageComplete()){
                SetPassageCorrect();
            }
            else{
                // mainFalseWord is refreshed before the options are rebuilt, and mainOption is
                // then taken from the new cards.
                mainFalseWord = this.SentenceInBox.GetCurrentMask();
                CreateOptionCards(ObjectUseMode.TUTORIAL);
                mainOption = GetCorrectCurrentOption();
            }
        }
    }
}
