/*
 * Runs a scripted tutorial version of the gap-fill group by tracking the option card with the
 * correct word (mainOption) and the current blank (mainFalseWord), so a guide can point from one
 * to the other. The constructor and Reset rebuild this two-card list only after the base setup has
 * run. The position getters convert card coordinates into the parent's space by adding the group's
 * X and Y. For the blank, the sentence box offset is added as well. SetCorrect either moves on to
 * the next blank with new option cards or ends the passage when no blank remains.
 */
using SkiaSharp;
using System.Collections.Generic;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GameObjects
{
    public class GroupGapFillTutorial : GroupGapFill
    {
        /// <summary>
        /// The two cards used by the tutorial.
        /// The first card is the correct option card.
        /// The second card is the false card with blank mask.
        /// </summary>
        private List<Card> cardListTut;
        /// <summary>
        /// Option card holding the correct word for the current blank; it is replaced each time a
        /// new blank becomes current.
        /// </summary>
        private CardWordOption mainOption;
        /// <summary>
        /// Delegates to the sentence box's passage check.
        /// </summary>
        public bool IsPassageComplete { get => SentenceInBox.IsPassageComplete(); }
        public GroupGapFillTutorial(CanvasProperties canvasProps, SprArgs sprArgs, QuestionModelGrammarBatch qData, int groupIndex, bool isGrowIn) : base(canvasProps, sprArgs, qData, groupIndex, ObjectUseMode.TUTORIAL, isGrowIn)
        {
            cardListTut = new List<Card>(2);
            mainOption = GetCorrectCurrentOption();
            cardListTut.Add(mainOption);
            cardListTut.Add(mainFalseWord);
        }
        public new GroupGapFillTutorial Reset(CanvasProperties canvasProps, SprArgs sprArgs, QuestionModelGrammarBatch qData, int groupIndex, bool isGrowIn)
        {
            // The base reset runs before the two-card list is rebuilt from GetCorrectCurrentOption
            // and mainFalseWord.
            base.Reset(canvasProps, sprArgs, qData, groupIndex, ObjectUseMode.TUTORIAL, isGrowIn);
            cardListTut.Clear();
            mainOption = GetCorrectCurrentOption();
            cardListTut.Add(mainOption);
            cardListTut.Add(mainFalseWord);
            return this;
        }
        public float GetOptionX()
        {
            // Option card's horizontal centre in the parent's coordinates; for example, group X of
            // 100 plus card CenterX of 60 gives 160.
            return X + mainOption.CenterX;
        }
        public float GetOptionY()
        {
            return Y + mainOption.Bottom;
        }
        public float GetTargetX()
        {
            // The blank is placed within the sentence box, so both the group offset and the box's
            // Left are added to its centre.
            return X + (SentenceInBox.Left) + mainFalseWord.CenterX;
        }
        public float GetTargetY()
        {
            return Y + (SentenceInBox.Top) + mainFalseWord.Bottom;
        }
        protected override float _GetSentenceY()
        {
            // The sentence sits one main padding below the group's top.
            return 0 + CanvasProps.Dims.PADDING_MAIN;
        }
        protected override float _GetSentenceAnchorY()
        {
            return 0f;
        }

        public void MoveOptionCardToTargetCard(float duration, float delay)
        {
            // Brought to the front so it is drawn above the sentence while it moves.
            mainOption.ToFront();
            // Targets go back to group-local values by subtracting X and Y; for example,
            // GetTargetX() - X leaves SentenceInBox.Left plus the blank's CenterX.
            TweenValues tVTextBox = new TweenValues
            {
                CenterX = GetTargetX() - X,
                Bottom = GetTargetY() - Y
            };
            TweenArgs tAMoveTextBox = new TweenArgs
            {
                TweenValues = tVTextBox,
                Duration = duration,
                TweenProperties = new TweenProperties()
                {
                    Delay = delay,
                    Ease = EaseType.IN_BACK
                }
            };
            mainOption.CreateTween(tAMoveTextBox);
        }

        public void SetCorrect()
        {
            /// 1. Set current target to correct
            SentenceInBox.SetWordCorrect();
            /// 2. Destroy option cards
            DestroyChoices();
            /// 3. Check if passage is complete, and handle award and exit
            if (SentenceInBox.IsPassageComplete())
            {
                // On the last blank the passage completion path runs, and no new option cards are
                // created.
                SetPassageCorrect();
                return;
            }
            /// 4. If passage not complete, ready next word and create option cards for next word
            mainFalseWord = SentenceInBox.GetCurrentMask();
            CreateOptionCards(ObjectUseMode.TUTORIAL, true);
            // Rebuilt after CreateOptionCards so mainOption refers to a card for the new blank.
            cardListTut.Clear();
            mainOption = GetCorrectCurrentOption();
            cardListTut.Add(mainOption);
            cardListTut.Add(mainFalseWord);
        }
    }
}
