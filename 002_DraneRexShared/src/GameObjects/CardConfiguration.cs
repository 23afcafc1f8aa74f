/*
 * Plain data holders for card setup. CardConfiguration carries a color mode and options for
 * building a card, and CardGridDimensions carries position, spacing, size, row and column counts
 * and anchors, all starting at zero.
 */
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.ContentData;

namespace DraneRex.Shared.GameObjects
{
    public class CardConfiguration
    {
        public CardColorMode ColorMode;
        public int BatchIndex;
        public bool ExtendedPalette;
        public bool BrightMasks;
        public PartOfSpeech? SpeechPart = null;

        public CardConfiguration(CardColorMode C)
        {
            this.ColorMode = C;
        }


        /// <summary>
        /// Restores the values a newly constructed instance holds, then returns the same instance.
        /// This lets a reused configuration be reset and passed on in one expression.
        /// </summary>
        public CardConfiguration Reset(CardColorMode C)
        {
            this.ColorMode = C;
            this.BatchIndex = 0;
            this.ExtendedPalette = false;
            this.BrightMasks = false;
            this.SpeechPart = null;
            return this;
        }
    }

    public class CardGridDimensions
    {
        public float X = 0f;
        public float Y = 0f;


        public float AdvanceX = 0f;
        public float AdvanceY = 0f;

        public float PaddingX = 0f;
        public float PaddingY = 0f;


        public float CardWidth = 0f;
        public float CardHeight = 0f;

        public int RowCount = 0;
        public int ColCount = 0;

        public float AnchorX = 0f;
        public float AnchorY = 0f;

        public float ScaleAnchorX = 0f;
        public float ScaleAnchorY = 0f;

    }
}
