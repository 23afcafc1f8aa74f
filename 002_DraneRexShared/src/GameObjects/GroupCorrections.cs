using System.Collections.Generic;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GameObjects
{
    /// <summary>
    /// The Corrections game's word group: one sentence shown with a wrong word, which the learner
    /// replaces by dragging the right option onto it. The question is wrapped in a one-item batch
    /// for the gap-fill group it builds on.
    /// </summary>
    public class GroupCorrections : GroupGapFill, ISprite
    {
        public GroupCorrections(
            CanvasProperties canvasProps,
            SprArgs sprArgs,
            QuestionModelGrammar qData,
            int groupIndex,
            ObjectUseMode groupMode,
            bool isGrowIn
        )
         : base(canvasProps, sprArgs, new QuestionModelGrammarBatch(new List<QuestionModelGrammar>() { qData }), groupIndex, groupMode, isGrowIn)
        {
        }

        public GroupCorrections Reset(
            CanvasProperties canvasProps,
            SprArgs sprArgs,
            QuestionModelGrammar qData,
            int groupIndex,
            ObjectUseMode groupMode,
            bool isGrowIn
        )
        {
            base.Reset(canvasProps, sprArgs, new QuestionModelGrammarBatch(new List<QuestionModelGrammar>() { qData }), groupIndex, groupMode, isGrowIn);
            return this;
        }

        protected override PassageBoxAbstract _CreatePassage(int groupIndex){
            SprArgs passageArgs = new SprArgs(){
                X = _w*0.5f, 
                Y = _GetSentenceY(), 
                W = _w,
                H= CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN,
                Radius = CanvasProps.Dims.RADIUS_MAIN,
                ScaleAnchorY = 0.5f,
                ScaleAnchorX = 0.5f,
                AnchorX = 0.5f,
                AnchorY = _GetSentenceAnchorY()
            };

            // As in the other gap-fill groups, but the box shows the wrong word in the gap. A box
            // that already exists is reset in place.
            if(SentenceInBox!=null)
                SentenceInBox.Reset(CanvasProps, passageArgs, new CardConfiguration(CardColorMode.INDEXED){ BatchIndex = groupIndex, BrightMasks = true}, qData, true);
            else
                SentenceInBox = new PassageBoxCorrections(CanvasProps, passageArgs, new CardConfiguration(CardColorMode.INDEXED){ BatchIndex = groupIndex, BrightMasks = true}, qData);

            SentenceInBox.DrawBackground = false;
            mainCardLayer.AddChild(SentenceInBox);

            return SentenceInBox;
        }

        /// <summary>
        /// The first false phrase is the wrong word already shown in the sentence, so it is not
        /// offered again as an option.
        /// </summary>
        protected override bool IsOptionCard(QuestionModelGrammar currentQData, int cardIndex){
            return cardIndex != currentQData.CountCorrectPhrases && base.IsOptionCard(currentQData, cardIndex);
        }
    }
}
