/*
 * Groups, as plain settable properties with no logic, the inputs for building a grid of cards from
 * vocabulary entries under a parent sprite.
 */
using System.Collections.Generic;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GameObjects
{
    public class CardGridArgs
    {
        public CreateCard CreateCard { get; set; }
        public List<QuestionModelVocabCard> Vocab { get; set; }
        public CardGridDimensions Grid { get; set; }
        public List<Card> CardGroup { get; set; }
        public ISprite Parent { get; set; }
        public CardColorMode ColorMode { get; set; }
    }
}
