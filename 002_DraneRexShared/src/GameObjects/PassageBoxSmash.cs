/*
 * Shows one grammar question as a single-sentence passage box that can start hidden and can be
 * switched to the correct state. The question is wrapped in a one-element batch for the base
 * class. It is also kept in sentenceData, whose IndexInBatch and CountOfBatch drive the
 * IndexInBatch and IsLastInBatch properties. Reset recycles the box with the same steps as the
 * constructor. SetCorrect turns on word-mask wrapping before marking the word and the box correct.
 */
using SkiaSharp;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using System.Collections.Generic;


namespace DraneRex.Shared.GameObjects
{
    public class PassageBoxSmash : PassageBoxAbstract, ISprite
    {
        private bool _wrapWordMask;
        private bool _delayBitmapDisposalIfInvisible;
        private bool _forceCorrectWordInMask;
        private bool _drawBackground;

        override protected bool ForceCorrectWordInMask { get { return _forceCorrectWordInMask; } }
        override protected int _BoxLeftTextMarginFoAbBoxMultiplier { get { return 0; } }

        public override bool DrawBackground
        {
            get { return _drawBackground; }
            set { _drawBackground = value; }
        }

        public QuestionModelGrammar sentenceData;

        private bool _blankTextIsInitiallyVisible = false;
        override protected bool BlankTextInitiallyVisible { get { return _blankTextIsInitiallyVisible; } }

        override protected string BlankInsert
        {
            get { return _defaultBlankInsert; }
        }


        override protected bool StartNewSentencesOnNewLine { get { return false; } }
        override protected bool WrapWordMask { get { return _wrapWordMask; } }
        override protected bool IsDelayBitmapDisposalIfInvisible { get { return _delayBitmapDisposalIfInvisible; } }
        override protected bool UsesTargetWordCoverWithPageBackgroundColor { get { return false; } }

        /// <summary>
        /// True for the final question of the batch and for any odd index. Example: with
        /// CountOfBatch 5, indexes 1, 3 and 4 give true, while 0 and 2 give false.
        /// </summary>
        public bool IsLastInBatch
        {
           get {

                if (sentenceData.IndexInBatch >= this.sentenceData.CountOfBatch - 1 || sentenceData.IndexInBatch % 2 == 1)
                    return true;

                else
                    return false;
            }

        }

        public int IndexInBatch
        {
            get { return sentenceData.IndexInBatch; }
        }


        /// <summary>
        /// Texts and masks are hidden only when textInitiallyVisible is false; otherwise the
        /// visibility set up by the base is left as it is. sentenceData is assigned only after the
        /// base constructor has run.
        /// </summary>
        public PassageBoxSmash(CanvasProperties canvasProps, SprArgs args, CardConfiguration cardConfiguration, QuestionModelGrammar qData, bool textInitiallyVisible, bool IsCurrentlyActive = true) : base(canvasProps, args, cardConfiguration, new QuestionModelGrammarBatch(new List<QuestionModelGrammar>() { qData }), new PassageBoxDimensionsConfig(canvasProps.Dims.CARD_TEXT_Y_MAIN, canvasProps.Dims.LINE_TEXT_GAP_MAIN, canvasProps.Dims.CARD_HEIGHT_TEXT_MAIN), IsCurrentlyActive)
        {
            if (!textInitiallyVisible)
                SetTextsAndMasksVisible(textInitiallyVisible);

            sentenceData = qData;
        }

        public PassageBoxSmash Reset(CanvasProperties canvasProps, SprArgs args, CardConfiguration cardConfiguration, QuestionModelGrammar qData, bool textInitiallyVisible, bool IsCurrentlyActive = true)
        {
            // Cleared before the base reset, so a box recycled after SetCorrect starts without
            // mask wrapping.
            _wrapWordMask = false;

            Reset(canvasProps, args, cardConfiguration, new QuestionModelGrammarBatch(new List<QuestionModelGrammar>() { qData }), IsCurrentlyActive);

            if (!textInitiallyVisible)
                SetTextsAndMasksVisible(textInitiallyVisible);

            sentenceData = qData;

            return this;
        }
   

        public override Tween SetCorrect(int batchIndex = 0)
        {
            // Set before SetWordCorrect and the base call, so WrapWordMask already reports true
            // while both of them run.
            _wrapWordMask = true;

            SetWordCorrect();
            
            return base.SetCorrect(batchIndex);
        }

        public override void SetCurrent(int batchIndex = 0)
        {

            base.SetCurrent(batchIndex);
        }

    }

}
