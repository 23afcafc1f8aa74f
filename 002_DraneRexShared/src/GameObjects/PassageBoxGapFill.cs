/*
 * Configures a passage box for gap-fill passages through overrides of the PassageBoxAbstract
 * settings. The blank holds the default insert and starts hidden, sentences run on within lines,
 * and the target word is not covered with the page background. The constructor gives the base the
 * main text top, the passage line gap and the passage card height, and passes true as the last
 * argument.
 */
using SkiaSharp;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;


namespace DraneRex.Shared.GameObjects
{
    public class PassageBoxGapFill: PassageBoxAbstract, ISprite
    {
        private bool _wrapWordMask;
        private bool _forceCorrectWordInMask;
        private bool _drawBackground;

        override protected bool ForceCorrectWordInMask { get { return _forceCorrectWordInMask; } }
        override protected int _BoxLeftTextMarginFoAbBoxMultiplier { get { return 0; } }


        /// <summary>
        /// Backed by a plain field, so callers can switch the background on or off at any time.
        /// </summary>
        public override bool DrawBackground
        {
            get { return _drawBackground; }
            set { _drawBackground = value; }
        }


        /// <summary>
        /// False here, so the blank text starts hidden; BlankInsert supplies the shared
        /// _defaultBlankInsert rather than text taken from the question.
        /// </summary>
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


        public PassageBoxGapFill(CanvasProperties canvasProps, SprArgs args, CardConfiguration cardConfiguration, QuestionModelGrammarBatch qData) : base(canvasProps, args, cardConfiguration, qData, new PassageBoxDimensionsConfig(canvasProps.Dims.CARD_TEXT_Y_MAIN, canvasProps.Dims.LINE_TEXT_GAP_PASSAGE, canvasProps.Dims.CARD_HEIGHT_PASSAGE), true) 
        {
            
            
        }
  
        
    }

}
