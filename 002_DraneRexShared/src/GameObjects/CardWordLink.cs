/*
 * A word card in a bounded-width box, drawn with card paint, whose key is its display text; Reset
 * takes the same arguments as the constructor and applies them to an existing instance.
 */
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GameObjects
{
    public class CardWordLink : CardWordAbstract, ISprite
    {
        public CardWordLink(CanvasProperties canvasProps, SprArgs args, string displayTextValue, string spokenTextValue, CardConfiguration c, int index)
            : base(canvasProps, args, displayTextValue, spokenTextValue, ColorConfig.GetCardPaintAttributes(c), canvasProps.Font.GameMain, GFXGameEngine.GrammarWordBoxType.BOUNDED_WIDTH)
        {
            _wordIndex = index;
            // The key is copied from the base's display text, so cards showing the same text get
            // the same key.
            _key = _displayTextValue;
        }

        public void Reset(CanvasProperties canvasProps, SprArgs args, string displayTextValue, string spokenTextValue, CardConfiguration c, int index)
        {
            base.Reset(canvasProps, args, displayTextValue, spokenTextValue, PaintProperties.ResetCardPaintAttributes(c), textPaintAttributes.SetAsDefaultValues(), GFXGameEngine.GrammarWordBoxType.BOUNDED_WIDTH);
            _wordIndex = index;
            _key = _displayTextValue;
        }
    }
}
