/*
 * A word card drawn with mask paint, with a caller-chosen box type, word index and text
 * visibility; Reset applies the constructor's arguments to an existing instance.
 */
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GameObjects
{
    public class CardWordMask : CardWordAbstract, ISprite
    {
        public CardWordMask(CanvasProperties canvasProps, SprArgs args, string displayTextValue, string spokenTextValue, CardConfiguration c, GrammarWordBoxType boxType, int index, bool isTextIsVisible)
            : base(canvasProps, args, displayTextValue, spokenTextValue, ColorConfig.GetMaskPaintAttributes(c), canvasProps.Font.GameMain, boxType)
        {
            _wordIndex = index;
            IsTextVisible = isTextIsVisible;
        }

        public void Reset(CanvasProperties canvasProps, SprArgs args, string displayTextValue, string spokenTextValue, CardConfiguration c, GrammarWordBoxType boxType, int index, bool isTextIsVisible)
        {
            // Mask paint is built from the existing PaintProperties rather than taken as new
            // attributes from ColorConfig, and text paint goes back to defaults.
            base.Reset(canvasProps, args, displayTextValue, spokenTextValue, PaintProperties.ResetMaskPaintAttributes(c), textPaintAttributes.SetAsDefaultValues(), boxType);
            _wordIndex = index;
            IsTextVisible = isTextIsVisible;
        }
    }
}
