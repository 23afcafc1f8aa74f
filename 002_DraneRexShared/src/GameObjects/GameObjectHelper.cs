using System;
using System.Collections.Generic;
using System.Linq;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GameObjects
{
    /// <summary>
    /// Layout, touch and pooling helpers shared by the game loops and word groups.
    /// </summary>
    public static class GameObjectHelper
    {
        /// <summary>
        /// Destroys every sprite and empties the list. A sprite that is in the list twice is
        /// destroyed twice.
        /// </summary>
        public static void DestroySpriteList<T>(List<T> sprites) where T : ISprite
        {
            for (int i = sprites.Count - 1; i >= 0; i--)
            {
                sprites[i]?.Destroy();
            }
            sprites.Clear();
        }

        /// <summary>
        /// The handler is removed before it is added, so a sprite never holds it twice however
        /// often the group is made touchable.
        /// </summary>
        public static void SetSpriteGroupTouchable<T>(IEnumerable<T> sprites, SpriteTouchedEventHandler touchMethod, bool isTouchable) where T : ISprite
        {
            foreach (T sprite in sprites)
            {
                sprite.AddTouchEventListener(touchMethod, false);
                if (isTouchable)
                {
                    sprite.AddTouchEventListener(touchMethod, true);
                }
            }
        }

        /// <summary>
        /// Highlights the target while the dragged card overlaps it, tested both ways as the drop
        /// test does, and takes the highlight off otherwise.
        /// </summary>
        public static void HighlightTest(Card card, Card target)
        {
            target.SetHighlighted(card.ObjectHitTest(target.GlobalBounds) || target.ObjectHitTest(card.GlobalBounds));
        }

        /// <summary>
        /// Targets already matched keep their colours.
        /// </summary>
        public static void HighlightTest(Card card, List<Card> targets)
        {
            foreach (Card target in targets.Where(x => x.State != CardState.CORRECT))
            {
                HighlightTest(card, target);
            }
        }

        /// <summary>
        /// Moves the entries from keepCount on out of the active list into the pool, deactivated
        /// and out of their parent, so the active list keeps only its first keepCount entries.
        /// </summary>
        public static void PoolSpriteList<T>(List<T> active, List<T> pooled, int keepCount) where T : ISprite
        {
            for (int i = active.Count - 1; i >= keepCount; i--)
            {
                T sprite = active[i];
                active.RemoveAt(i);
                sprite.Deactivate();
                pooled.Add(sprite);
            }
        }

        /// <summary>
        /// One card per vocab item, filling the grid row by row: item i goes to column
        /// i % ColCount and row i / ColCount.
        /// </summary>
        public static void CreateCardGrid(CanvasProperties canvasProps, CardGridArgs args)
        {
            CardGridDimensions grid = args.Grid;
            for (int i = 0; i < args.Vocab.Count; i++)
            {
                SprArgs sprArgs = new SprArgs()
                {
                    X = grid.X + (i % grid.ColCount) * grid.AdvanceX,
                    Y = grid.Y + (i / grid.ColCount) * grid.AdvanceY,
                    W = grid.CardWidth,
                    H = grid.CardHeight,
                    AnchorX = grid.AnchorX,
                    AnchorY = grid.AnchorY,
                    ScaleAnchorX = grid.ScaleAnchorX,
                    ScaleAnchorY = grid.ScaleAnchorY,
                    Radius = canvasProps.Dims.RADIUS_MAIN
                };
                Card card = args.CreateCard(sprArgs, args.Vocab[i], args.ColorMode);
                // The grid slot is where ResetPosition brings a dragged card back to.
                card.SetInitialPosition(card.X, card.Y);
                args.CardGroup.Add(card);
                args.Parent.AddChild(card);
            }
        }

        /// <summary>
        /// Slots for choice cards of text height in two columns, flush with the area's sides, in
        /// rows gap apart; a lone card on the last row is centred. X is the card's centre from the
        /// area's left edge and Y is the card's top. When centred, the block sits in the middle of
        /// the area, but never above its top.
        /// </summary>
        public static List<Point2D> GetUnshuffledBlockChoicePositions(CanvasProperties canvasProps, int count, float cardWidth, float areaWidth, float areaTop, float areaBottom, float gap, bool isCentredVertically)
        {
            float cardHeight = canvasProps.Dims.CARD_HEIGHT_TEXT_MAIN;
            int rowCount = (count + 1) / 2;
            float blockHeight = rowCount * cardHeight + (rowCount - 1) * gap;
            float top = isCentredVertically ? areaTop + Math.Max(0, (areaBottom - areaTop - blockHeight) * 0.5f) : areaTop;

            List<Point2D> positions = new List<Point2D>(count);
            for (int i = 0; i < count; i++)
            {
                float x = i % 2 == 1 ? areaWidth - cardWidth * 0.5f : (i == count - 1 ? areaWidth * 0.5f : cardWidth * 0.5f);
                positions.Add(new Point2D(x, top + (i / 2) * (cardHeight + gap)));
            }
            return positions;
        }

        /// <summary>
        /// Splits the rectangle into as many rows as the tallest card allows (up to one per card)
        /// and as many columns as then needed, fills the cells in list order and puts each card
        /// at a random place inside its cell, so no two cards overlap when they fit their cells.
        /// </summary>
        public static void SetCardsAtRandomPositions<T>(CanvasProperties canvasProps, List<T> cards, float left, float top, float width, float height) where T : Card
        {
            if (cards.Count == 0)
                return;

            float cardHeight = cards.Max(x => x.H);
            int rowCount = (int)Math.Clamp(Math.Floor(height / cardHeight), 1, cards.Count);
            int colCount = (cards.Count + rowCount - 1) / rowCount;
            rowCount = (cards.Count + colCount - 1) / colCount;
            float cellWidth = width / colCount;
            float cellHeight = height / rowCount;

            for (int i = 0; i < cards.Count; i++)
            {
                T card = cards[i];
                card.Left = left + (i % colCount) * cellWidth + Math.Max(0, cellWidth - card.W) * Random.Shared.NextSingle();
                card.Top = top + (i / colCount) * cellHeight + Math.Max(0, cellHeight - card.H) * Random.Shared.NextSingle();
            }
        }

        /// <summary>
        /// Where each card must move (its X and Y) so that its word lands on the same word in the
        /// passage box's text, with the box placed in the given area by the alignment. Cards are
        /// taken in sentence order and each word is looked for after the previous one; a word the
        /// box text does not hold (a blank) lands just after the previous word. The box's line
        /// texts are its text children, in line order.
        /// </summary>
        public static List<Point2D> CalculateIndividualDestinationWordPositionsRelativeToPassageBox(CanvasProperties canvasProps, List<Card> cards, PassageBoxAbstract passageBox, float x, float y, float w, float h, AlignmentHorizontal alignH, AlignmentVertical alignV)
        {
            float boxLeft = alignH == AlignmentHorizontal.LEFT ? x : (alignH == AlignmentHorizontal.RIGHT ? x + w - passageBox.W : x + (w - passageBox.W) * 0.5f);
            float boxTop = alignV == AlignmentVertical.TOP ? y : (alignV == AlignmentVertical.BOTTOM ? y + h - passageBox.H : y + (h - passageBox.H) * 0.5f);
            List<TextRenderedAsBitmap> lineTexts = passageBox.Children.OfType<TextRenderedAsBitmap>().ToList();

            List<Point2D> positions = new List<Point2D>(cards.Count);
            int lineIndex = 0, charIndex = 0;
            foreach (Card card in cards)
            {
                string word = card.WrittenTextValue;
                int found = -1;
                for (int i = lineIndex; found < 0 && i < lineTexts.Count; i++)
                {
                    found = passageBox.LineByIndex(i).IndexOf(word, i == lineIndex ? charIndex : 0, StringComparison.Ordinal);
                    if (found >= 0)
                        lineIndex = i;
                }

                string lineText = passageBox.LineByIndex(lineIndex);
                int start = found >= 0 ? found : Math.Min(charIndex + 1, lineText.Length);
                charIndex = found >= 0 ? found + word.Length : charIndex;

                // Centre to centre across, baseline to baseline down; the difference moves the card.
                TextRenderedAsBitmap lineSprite = lineTexts[lineIndex];
                var paint = lineSprite.TextPaintProperties.Fill;
                float wordCenterX = boxLeft + lineSprite.Left + paint.MeasureText(lineText.Substring(0, start)) + paint.MeasureText(word) * 0.5f;
                float baseline = boxTop + lineSprite.BaseLine;
                float cardBaseline = card is CardWordAbstract wordCard ? wordCard.BaselineY : card.CenterY;
                positions.Add(new Point2D(card.X + wordCenterX - card.CenterX, card.Y + baseline - cardBaseline));
            }
            return positions;
        }
    }
}
