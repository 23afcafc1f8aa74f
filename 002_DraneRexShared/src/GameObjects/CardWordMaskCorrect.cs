/*
 * A mask word card with no behaviour of its own: the constructor forwards every argument, and
 * Reset calls the base Reset and then sets index and visibility again.
 */
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GameConfig;

namespace DraneRex.Shared.GameObjects
{
    public class CardWordMaskCorrect : CardWordMask, ISprite
    {
        public CardWordMaskCorrect(CanvasProperties canvasProps, SprArgs args, string displayTextValue, string spokenTextValue, CardConfiguration c, GrammarWordBoxType boxType, int index, bool isTextIsVisible) 
            : base(canvasProps, args, displayTextValue, spokenTextValue, c, boxType, index, isTextIsVisible)
        {
        }

        /// <summary>
        /// Declared with new, not override, so a call made through a CardWordMask reference runs
        /// the base Reset instead of this one.
        /// </summary>
        public new void Reset(CanvasProperties canvasProps, SprArgs args, string displayTextValue, string spokenTextValue, CardConfiguration c, GrammarWordBoxType boxType, int index, bool isTextIsVisible)
        {
            base.Reset(canvasProps, args, displayTextValue, spokenTextValue, c, boxType, index, isTextIsVisible);
            _wordIndex = index;
            IsTextVisible = isTextIsVisible;
        }
    }
}
