/*
 * Shows one grammar question as a passage whose word masks are all created with the correct flag
 * set. The constructor and Reset both wrap the single QuestionModelGrammar in a one-element
 * QuestionModelGrammarBatch, so the base class works with a batch either way. The mask override
 * then forces setAllCorrect to true. The box uses the main line gap and card height, a hidden
 * default blank, and no background cover on the target word.
 */
using SkiaSharp;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using System.Collections.Generic;


namespace DraneRex.Shared.GameObjects
{
    public class PassageBoxSetCorrect : PassageBoxAbstract, ISprite
    {
        private bool _wrapWordMask;
        private bool _forceCorrectWordInMask;
        private bool _drawBackground;

        override protected bool ForceCorrectWordInMask { get { return _forceCorrectWordInMask; } }
        override protected int _BoxLeftTextMarginFoAbBoxMultiplier { get { return 0; } }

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


        override protected bool StartNewSentencesOnNewLine { get { return false; } }
        override protected bool UsesTargetWordCoverWithPageBackgroundColor { get { return false; } }
        override protected bool IsDelayBitmapDisposalIfInvisible { get { return false; } }
        override protected bool WrapWordMask { get { return _wrapWordMask; } }



        public PassageBoxSetCorrect(CanvasProperties canvasProps, SprArgs args, CardConfiguration c, QuestionModelGrammar qData) : base(canvasProps, args, c, new QuestionModelGrammarBatch(new List<QuestionModelGrammar>() { qData }), new PassageBoxDimensionsConfig(canvasProps.Dims.CARD_TEXT_Y_MAIN, canvasProps.Dims.LINE_TEXT_GAP_MAIN, canvasProps.Dims.CARD_HEIGHT_TEXT_MAIN), true)
        {
        }

        /// <summary>
        /// Builds a fresh one-element batch around qData on every call before resetting the base,
        /// then returns itself for chaining.
        /// </summary>
        public PassageBoxSetCorrect Reset(CanvasProperties canvasProps, SprArgs args, CardConfiguration c, QuestionModelGrammar qData)
        {
            Reset(canvasProps, args, c, new QuestionModelGrammarBatch(new List<QuestionModelGrammar>() { qData }), true);

            return this;
        }

        /// <summary>
        /// Ignores the setAllCorrect value the caller passes and always hands true to the base, so
        /// every mask this box creates gets the correct flag.
        /// </summary>
        override protected void _CreateWordMask(TextRenderedAsBitmap lineText, SKPaint lineTextPaint, int maskIndex, int targetWordMaskIndex, string leftString, bool setAllCorrect = false)
        {
            base._CreateWordMask(lineText, lineTextPaint, maskIndex, targetWordMaskIndex, leftString, true);

        }

    }

}
