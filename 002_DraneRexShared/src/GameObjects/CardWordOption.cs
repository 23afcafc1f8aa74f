/*
 * A word option card drawn with card paint that records whether it is the target word. One Reset
 * rebuilds card colors from a CardConfiguration, and the other puts both paint objects back to
 * their defaults.
 */
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GameObjects
{
    public class CardWordOption : CardWordAbstract, ISprite
    {
        public CardWordOption(CanvasProperties canvasProps, SprArgs args, string displayTextValue, string spokenTextValue, CardConfiguration c, GrammarWordBoxType boxType, bool isTargetWord)
            : base(canvasProps, args, displayTextValue, spokenTextValue, ColorConfig.GetCardPaintAttributes(c), canvasProps.Font.GameMain, boxType)
        {
            IsTargetWord = isTargetWord;
        }

        public void Reset(CanvasProperties canvasProps, SprArgs args, string displayTextValue, string spokenTextValue, CardConfiguration c, 
            GrammarWordBoxType boxType, bool isTargetWord)
        {
            // Mirrors the constructor but builds paint from the existing PaintProperties and
            // textPaintAttributes instead of new ColorConfig attributes.
            base.Reset(canvasProps, args, displayTextValue, spokenTextValue, PaintProperties.ResetCardPaintAttributes(c), textPaintAttributes.SetAsDefaultValues(), boxType);
            IsTargetWord = isTargetWord;
        }

        /// <summary>
        /// For callers without a CardConfiguration, both paint objects are set to defaults first,
        /// because base.Reset receives these same objects as they are.
        /// </summary>
        public void Reset(CanvasProperties canvasProps, SprArgs args, string displayTextValue, string spokenTextValue, 
            GrammarWordBoxType boxType, bool isTargetWord)
        {
            PaintProperties.SetAsDefaultValues();
            textPaintAttributes.SetAsDefaultValues();
            base.Reset(canvasProps, args, displayTextValue, spokenTextValue, PaintProperties, textPaintAttributes, boxType);
            IsTargetWord = isTargetWord;
        }
    }
}
