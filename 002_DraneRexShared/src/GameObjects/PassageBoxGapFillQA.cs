/*
 * Sets up the passage box for QA gap-fill pages. It shares the gap-fill box's settings: the
 * passage line gap and card height, the hidden default blank and the uncovered target word. It
 * differs in two ways: each new sentence starts on its own line, and the left text margin
 * multiplier is 1 instead of 0.
 */
using SkiaSharp;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;


namespace DraneRex.Shared.GameObjects
{
    //This is for use on screens like GrammarGapFillPageQA (it shows whole paragraphs.

    public class PassageBoxGapFillQA : PassageBoxAbstract, ISprite
    {
        private bool _wrapWordMask;
        private bool _forceCorrectWordInMask;
        private bool _drawBackground;

        override protected bool ForceCorrectWordInMask { get { return _forceCorrectWordInMask; } }
        /// <summary>
        /// The only passage box among these with a multiplier of 1; every other one returns 0.
        /// </summary>
        override protected int _BoxLeftTextMarginFoAbBoxMultiplier { get { return 1; } }

        public override bool DrawBackground
        {
            get { return _drawBackground; }
            set { _drawBackground = value; }
        }

        private bool _blankTextIsInitiallyVisible = false;
        override protected bool BlankTextInitiallyVisible { get { return _blankTextIsInitiallyVisible; } }

        override protected string BlankInsert
        {
            get { return _defaultBlankInsert; }
        }


        /// <summary>
        /// True, so each sentence of the batch begins on a new line instead of following the
        /// previous sentence.
        /// </summary>
        override protected bool StartNewSentencesOnNewLine { get { return true; } }
        override protected bool WrapWordMask { get { return _wrapWordMask; }  }
        override protected bool IsDelayBitmapDisposalIfInvisible { get { return false; } }
        override protected bool UsesTargetWordCoverWithPageBackgroundColor { get { return false; } }

        public PassageBoxGapFillQA(CanvasProperties canvasProps, SprArgs args, CardConfiguration c, QuestionModelGrammarBatch qData): base(canvasProps, args, c, qData, new PassageBoxDimensionsConfig(canvasProps.Dims.CARD_TEXT_Y_MAIN, canvasProps.Dims.LINE_TEXT_GAP_PASSAGE, canvasProps.Dims.CARD_HEIGHT_PASSAGE), true) 
        {
        }


    }

}
