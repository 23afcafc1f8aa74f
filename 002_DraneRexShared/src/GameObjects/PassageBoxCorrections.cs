/*
 * Configures a passage box for correction screens. Its overrides answer the PassageBoxAbstract
 * settings. The constructor gives the base the correction line gap and the main card height. The
 * blank starts visible and holds the first sentence's false phrase, and the target word is covered
 * with the page background colour. Reset hands back a recycled box with no background and zero
 * alpha.
 */
using SkiaSharp;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;


namespace DraneRex.Shared.GameObjects
{
    //This is for use on screens like GrammarPageCorrections (it shows whole paragraphs.

    public class PassageBoxCorrections: PassageBoxAbstract, ISprite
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

        private bool _blankTextIsInitiallyVisible = true;
        override protected bool BlankTextInitiallyVisible { get { return _blankTextIsInitiallyVisible; } }


        /// <summary>
        /// Needs at least one sentence in the batch: it reads the false phrase of SentenceList[0]
        /// at position 0, so the blank shows the wording to be corrected rather than the default
        /// insert.
        /// </summary>
        override protected string BlankInsert
        {
            get { return qData.SentenceList[0].FalsePhraseAsWrittenAt(0); }
        }


        override protected bool StartNewSentencesOnNewLine { get { return false; } }
        override protected bool IsDelayBitmapDisposalIfInvisible { get { return false; } }
        override protected bool WrapWordMask { get { return _wrapWordMask; }  }
        override protected bool UsesTargetWordCoverWithPageBackgroundColor { get { return true;} }

        public PassageBoxCorrections(CanvasProperties canvasProps, SprArgs args, CardConfiguration c, QuestionModelGrammarBatch qData) : base(canvasProps, args, c, qData, new PassageBoxDimensionsConfig(canvasProps.Dims.CARD_TEXT_Y_MAIN, canvasProps.Dims.LINE_TEXT_GAP_CORRECTIONS, canvasProps.Dims.CARD_HEIGHT_TEXT_MAIN), true) 
        {
        }

        /// <summary>
        /// Clears the background flag before the base reset and sets Alpha to 0 after it, so a
        /// caller must raise Alpha to show the box; returns itself for chaining.
        /// </summary>
        public PassageBoxCorrections Reset(CanvasProperties canvasProps, SprArgs args, CardConfiguration c, QuestionModelGrammarBatch qData)
        {
            _drawBackground = false;
            Reset(canvasProps, args, c, qData, true);
            Alpha = 0;

            return this;
        }

    }

}
