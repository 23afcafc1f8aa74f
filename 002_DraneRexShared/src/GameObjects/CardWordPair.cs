/*
 * A word card carrying two identifiers supplied by the caller: the base key and a public
 * UniquePairKey. The constructor and Reset both set them after base setup with card paint.
 */
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GameObjects
{
    public class CardWordPair : CardWordAbstract, ISprite
    {
        public string UniquePairKey;

        public CardWordPair(CanvasProperties canvasProps, SprArgs args, string displayTextValue, string spokenTextValue, 
            CardConfiguration c, GrammarWordBoxType boxType, string key, string uniquePairKey)
            : base(canvasProps, args, displayTextValue, spokenTextValue, ColorConfig.GetCardPaintAttributes(c), canvasProps.Font.GameMain, boxType)
        {
            // Unlike CardWordLink, the key comes from the caller rather than the display text, so
            // cards with different text can share a key.
            _key = key;
            UniquePairKey = uniquePairKey;
        }

        public void Reset(CanvasProperties canvasProps, SprArgs args, string displayTextValue, string spokenTextValue, CardConfiguration c, 
            GrammarWordBoxType boxType, string key, string uniquePairKey)
        {
            base.Reset(canvasProps, args, displayTextValue, spokenTextValue, PaintProperties.ResetCardPaintAttributes(c), textPaintAttributes.SetAsDefaultValues(), boxType);
            _key = key;
            UniquePairKey = uniquePairKey;
        }
    }
}
