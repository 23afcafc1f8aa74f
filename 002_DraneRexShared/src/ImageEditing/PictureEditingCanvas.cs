using System.Collections.Generic;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameLoops;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;

namespace DraneRex.Shared.ImageEditing
{
    /// <summary>
    /// Canvas of the picture editor: one editable picture card, filling the content area, for the
    /// current vocab item. Moving to another item or resetting builds a new card, which keeps the
    /// current edit mode and select-all choice.
    /// </summary>
    public class PictureEditingCanvas : ConfiguredCanvasWindow
    {
        private List<QuestionModelVocabCard> vocabData;
        private EditablePictureCard card;
        private int _currentIndex = 0;
        private PictureEditingMode editMode = PictureEditingMode.POSITION;
        private bool _isAllSelected = false;

        public PictureEditingCanvas(List<QuestionModelVocabCard> vocabData, CanvasConfig canvasConfig, NativeViewsOnCanvasDimensions nativeElements) : base(canvasConfig, nativeElements)
        {
            this.vocabData = vocabData;
            _ShowCurrentCard();
        }

        /// <summary>
        /// Swaps the card under the logic lock, so no frame is buffered from a half-changed stage.
        /// </summary>
        private void _ShowCurrentCard()
        {
            if (vocabData.Count == 0)
                return;

            lock (LogicFrameController.lockLogicForMultiThreads)
            {
                card?.Destroy();
                card = new EditablePictureCard(CanvasProps, new SprArgs()
                {
                    X = ContentLeft,
                    Y = ContentTop,
                    W = ContentWidth,
                    H = ContentHeight,
                    Radius = CanvasProps.Dims.RADIUS_MAIN
                }, vocabData[_currentIndex], CardColorMode.PART_OF_SPEECH, editMode, _isAllSelected);
                stage.AddChild(card);
            }
        }

        public void Next()
        {
            _currentIndex = MathHelper.LoopIterator(_currentIndex + 1, 0, vocabData.Count - 1);
            _ShowCurrentCard();
        }

        public void Prev()
        {
            _currentIndex = MathHelper.LoopIterator(_currentIndex - 1, 0, vocabData.Count - 1);
            _ShowCurrentCard();
        }

        public string GetCurrentWord()
        {
            return card != null ? card.WrittenTextValue : "";
        }

        /// <summary>
        /// Drops the item's parsed lists, which session saves write to, so they are read again
        /// from its unedited Cfg strings, and rebuilds the card from them.
        /// </summary>
        public void ResetImage()
        {
            if (card == null)
                return;

            QuestionModelVocabCard vocab = vocabData[_currentIndex];
            vocab.ImageList = null;
            vocab.ScaleList = null;
            vocab.XList = null;
            vocab.YList = null;
            vocab.RotationList = null;
            _ShowCurrentCard();
        }

        public void SetEditMode(PictureEditingMode mode)
        {
            editMode = mode;
            card?.SetEditMode(mode);
        }

        public void SetSelectAll(bool all)
        {
            _isAllSelected = all;
            card?.SetSelectAll(all);
        }

        public void SaveImageChangesToSession()
        {
            card?.SaveImageChangesToSession();
        }
    }
}
