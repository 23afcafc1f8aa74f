/*
 * Gap-fill group whose sentence box is a PassageBoxGapFillQA; dragging, pooling and option
 * handling come unchanged from GroupGapFill.
 */
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Models;

namespace DraneRex.Shared.GameObjects
{
    public class GroupGapFillQA : GroupGapFill, ISprite
    {
        public GroupGapFillQA(
            CanvasProperties canvasProps,
            SprArgs sprArgs,
            QuestionModelGrammarBatch qData,
            int groupIndex,
            ObjectUseMode groupMode,
            bool isGrowIn
        )
         : base(canvasProps, sprArgs, qData, groupIndex, groupMode, isGrowIn)
        {
        }

        /// <summary>
        /// Same layout as the base version: reset the existing box if there is one, otherwise
        /// create the QA box, keep its background off and add it to mainCardLayer. Because the base
        /// constructor calls _CreatePassage as a virtual method, this override already takes effect
        /// during construction, while SentenceInBox is still null.
        /// </summary>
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
            
            if(SentenceInBox!=null)
                SentenceInBox.Reset(CanvasProps, passageArgs, new CardConfiguration(CardColorMode.INDEXED){ BatchIndex = groupIndex, BrightMasks = true}, qData, true);
            else
                SentenceInBox = new PassageBoxGapFillQA(CanvasProps, passageArgs, new CardConfiguration(CardColorMode.INDEXED){ BatchIndex = groupIndex, BrightMasks = true}, qData);

            SentenceInBox.DrawBackground = false;
            mainCardLayer.AddChild(SentenceInBox);

            return SentenceInBox;
        }
    }
}
