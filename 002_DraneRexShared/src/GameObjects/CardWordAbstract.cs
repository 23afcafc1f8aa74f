/*
 * Word card drawn as a rounded rectangle, with the word rendered as a bitmap text child. The
 * constructor and Reset run the same steps: pick padding by box type, store the text and text
 * paint, size the card from the measured text in _SetWidth, then build the background and text
 * child in _SetVisualState. That order matters because _SetVisualState reads the width, height and
 * baseline offset that _SetWidth produces. The baseline and text-edge properties let callers line
 * up text rather than box edges across cards.
 */
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.Helpers;
using SkiaSharp;

namespace DraneRex.Shared.GameObjects
{
    public abstract class CardWordAbstract : Card, ISprite 
    {
        /// <summary>
        /// Kept and re-set in place on reuse. It is in local coordinates, with its origin at the
        /// card's top-left.
        /// </summary>
        protected SKRoundRect roundRect;
        /// <summary>
        /// Null until the first _SetVisualState call, then reused across Reset calls.
        /// </summary>
        protected TextRenderedAsBitmap textObject;
        protected SKRect destRect;
        protected SprArgs textArgs;
        protected float _textWidth;

        
        /// <summary>
        /// Distance from the card's vertical center down to the text baseline. _SetWidth recomputes
        /// it from font metrics.
        /// </summary>
        protected float textOffsetY = 0f;

        /// <summary>
        /// Gap between the box edge and the text. MASK boxes use the word-mask paddings, and every
        /// other type uses PADDING_VOCAB_CARD on both axes.
        /// </summary>
        protected float innerTextPaddingHorizontal = 0f;
        protected float innerTextPaddingVertical = 0f;

       

        public bool IsTargetWord { get; set; } 
        /// <summary>
        /// Setting it moves the card so its text baseline lands on the given value. Example: with
        /// textOffsetY 4, setting BaselineY to 100 puts CenterY at 96.
        /// </summary>
        public float BaselineY
        {
            get { return CenterY + textOffsetY; }
            set { CenterY = value - textOffsetY; }
        }
        /// <summary>
        /// The text edges sit inside the box by the horizontal padding. Setting either edge moves
        /// the whole card, not its width.
        /// </summary>
        public float RightTextEdgeX
        {
            get
            {
                return Right - innerTextPaddingHorizontal;
            }
            set
            {
                Right = value + innerTextPaddingHorizontal;
            }
        }

        public float LeftTextEdgeX
        {
            get
            {
                return Left + innerTextPaddingHorizontal;
            }
            set
            {
                Left = value - innerTextPaddingHorizontal;
            }
        }

        /// <summary>
        /// When false, both GetThisDrawCommand and DrawSelf skip the rounded rectangle.
        /// </summary>
        public bool DrawBackground = true;

        /// <summary>
        /// Reads as false, and ignores writes, until the text object exists.
        /// </summary>
        public bool IsTextVisible
        {
            get
            {
                return textObject != null ? textObject.IsVisible : false;
            }
            set
            {
                if (textObject != null)
                {
                    textObject.IsVisible = value;
                }
            }


        }

        protected DraneRex.Shared.GFXGameEngine.PaintAttributes textPaintAttributes;
        private GrammarWordBoxType _boxType;

        public CardWordAbstract(CanvasProperties canvasProps, SprArgs args, string displayTextValue, string spokenTextValue, PaintAttributes p, PaintAttributes textPaintattributes, GrammarWordBoxType boxType) : base(canvasProps, args, p) {



          
            DrawBackground = true;

            _boxType = boxType;
            this.textOffsetY = canvasProps.Dims.CARD_TEXT_Y_OFFSET_VOCAB;

            // Reads CanvasProps, which the base constructor has already set from canvasProps.
            innerTextPaddingHorizontal = _boxType == GrammarWordBoxType.MASK ? CanvasProps.Dims.PADDING_WORD_MASK_HORIZONTAL : CanvasProps.Dims.PADDING_VOCAB_CARD;
            innerTextPaddingVertical = _boxType == GrammarWordBoxType.MASK ? CanvasProps.Dims.PADDING_WORD_MASK_VERTICAL : CanvasProps.Dims.PADDING_VOCAB_CARD;


            SetTextValues(displayTextValue, spokenTextValue);
            this.textPaintAttributes = textPaintattributes;
            // Text and text paint must be stored before _SetWidth measures them, and _SetWidth
            // must run before _SetVisualState reads the final size.
            _SetWidth();
            _SetVisualState();
            
        }

        /// <summary>
        /// Mirrors the constructor for a reused card. The base Reset runs first so CanvasProps is
        /// current before the padding is read.
        /// </summary>
        public virtual void Reset(CanvasProperties canvasProps, SprArgs args, string displayTextValue, string spokenTextValue , PaintAttributes p, PaintAttributes textPaintattributes, GrammarWordBoxType boxType)
        {
            Reset(canvasProps, args, p);
            DrawBackground = true;

            _boxType = boxType;
            this.textOffsetY = canvasProps.Dims.CARD_TEXT_Y_OFFSET_VOCAB;

            innerTextPaddingHorizontal = _boxType == GrammarWordBoxType.MASK ? CanvasProps.Dims.PADDING_WORD_MASK_HORIZONTAL : CanvasProps.Dims.PADDING_VOCAB_CARD;
            innerTextPaddingVertical = _boxType == GrammarWordBoxType.MASK ? CanvasProps.Dims.PADDING_WORD_MASK_VERTICAL : CanvasProps.Dims.PADDING_VOCAB_CARD;


            SetTextValues(displayTextValue, spokenTextValue);
            this.textPaintAttributes = textPaintattributes;
            _SetWidth();
            _SetVisualState();
        }


        protected void SetTextValues(string displayTextValue, string spokenTextValue)
        {
            _textValue = displayTextValue;
            _displayTextValue = displayTextValue;
            _spokenTextValue = spokenTextValue;
        }


        /// <summary>
        /// Replaces the whole paint object, so later highlight, darken and color-reset calls act on
        /// the new one.
        /// </summary>
        public void SetBackgroundColor(PaintAttributes paintAttributes)
        {
            PaintProperties = paintAttributes;
        }


        /// <summary>
        /// Measures the text and sets _w by box type. MASK wraps the text tightly and also sets _x
        /// and _h. FIXED_WIDTH keeps the given width, MIN_WIDTH grows to at least
        /// CARD_WIDTH_MIN_VOCAB, and BOUNDED_WIDTH applies both limits.
        /// </summary>
        protected void _SetWidth()
        {

            var textHeight_UPPER = 0f;
            var textHeight_LOWER = 0f;


            if (textPaintAttributes.Fill != null)
            {
                _textWidth = textPaintAttributes.Fill.MeasureText(_displayTextValue);
                SKRect boundsRectsingleLetter = new SKRect();
                // "bdpy" has both ascenders and descenders. Its bounds give the font's extent
                // above the baseline (Top, negative) and below it (Bottom), whatever the actual
                // word is.
                textPaintAttributes.Fill.MeasureText("bdpy", ref boundsRectsingleLetter);
                textHeight_LOWER = boundsRectsingleLetter.Bottom;
                textHeight_UPPER = boundsRectsingleLetter.Top;

            }
            else
            {
                // Without a fill paint nothing is measured, so the text width and both heights are
                // zero.
                _textWidth = 0;
                textHeight_LOWER = 0;
                textHeight_UPPER = 0;
            }

            // Places the baseline so the ascent-to-descent band is vertically centered. Example:
            // Top -12 and Bottom 4 give (4 + 12) × 0.5 − 4 = 4, so the baseline sits 4 below the
            // center.
            this.textOffsetY = (textHeight_LOWER - textHeight_UPPER) * 0.5f - textHeight_LOWER;
            var effectiveWidth = _textWidth + innerTextPaddingHorizontal * 2;
            // Room for text inside the width the card arrived with. FIXED_WIDTH and BOUNDED_WIDTH
            // use it as their upper bound.
            var effectiveWidthWithInnerTextBounds = _w - innerTextPaddingHorizontal * 2;

            if (_boxType == GrammarWordBoxType.MASK)
            {
                _w = _textWidth + innerTextPaddingHorizontal * 2;
                // With a left anchor, this keeps the text starting at the original x.
                _x = _x - innerTextPaddingHorizontal;

                // Height is the ascent plus the descent plus the vertical padding on both sides.
                // Example: Top -12, Bottom 4 and padding 5 give 12 + 4 + 10 = 26.
                _h = (textHeight_UPPER) * (-1) + textHeight_LOWER + innerTextPaddingVertical * 2;

            }
            else
            {
                // Text wider than the room is shrunk by reducing the font size in the card's text
                // paint, which SetAsDefaultValues restores on reuse; the card keeps its width. The
                // early return skips the minimum-width step.
                if (_boxType == GrammarWordBoxType.FIXED_WIDTH || _boxType == GrammarWordBoxType.BOUNDED_WIDTH)
                {
                    if (_textWidth > effectiveWidthWithInnerTextBounds)
                    {
                        // Example: a given width of 100 with padding 10 leaves 80. Text measuring
                        // 160 gives a factor of 0.5, so text size 20 becomes 10 and the text width
                        // becomes 80.
                        var textWidthFactor = effectiveWidthWithInnerTextBounds / _textWidth;
                        if (textPaintAttributes.Fill != null)
                        {
                            textPaintAttributes.Fill.TextSize = textPaintAttributes.Fill.TextSize * textWidthFactor;
                        }
                        _textWidth = _textWidth * textWidthFactor;
                        return;
                    }
                }

                if (_boxType == GrammarWordBoxType.MIN_WIDTH || _boxType == GrammarWordBoxType.BOUNDED_WIDTH)
                {
                    // Example: text width 30 plus 2 × 10 padding gives 50. With a minimum of 80
                    // the width becomes 80, and _SetVisualState centers the text in it.
                    if (effectiveWidth < CanvasProps.Dims.CARD_WIDTH_MIN_VOCAB)
                    {
                        _w = CanvasProps.Dims.CARD_WIDTH_MIN_VOCAB;
                        return;
                    }
                }

                // FIXED_WIDTH keeps the width it was given; the other types take text width plus
                // padding.
                if (_boxType != GrammarWordBoxType.FIXED_WIDTH)
                {
                    _w = effectiveWidth;
                }

            }

        }


        /// <summary>
        /// Records the laid-out position, including any MASK shift, as the initial position for
        /// ResetPosition. It then builds the background and the text in local coordinates from the
        /// final size.
        /// </summary>
        protected void _SetVisualState()
        {
            _initialPositionX = _x;
            _initialPositionY = _y;

            destRect.Left = 0f;
            destRect.Top = 0f;
            destRect.Right = _w;
            destRect.Bottom = _h;

            // A reused card resets its existing rounded rectangle in place.
            if (roundRect != null)
{
                roundRect.SetRect(destRect, _radius, _radius);
            }
            else
            {
                 roundRect = new SKRoundRect(destRect, _radius, _radius);
            }



            // WORD TEXT 
             textArgs = new SprArgs()
            {
                AnchorX = 0.5f,
                X = _w * 0.5f,
                Y = _h * 0.5f + textOffsetY,
                H = textPaintAttributes.Fill != null ? textPaintAttributes.Fill.TextSize : 0,
                W = _textWidth
            };

            // The text is anchored at its horizontal middle at _w / 2, with its baseline at _h / 2
            // + textOffsetY and its height set to the font size. An existing text object is reset
            // with these values, otherwise a new one is created, and in either case it is added as
            // a child.
            if (textObject != null)
            {
               
                textObject.Reset(textArgs, textPaintAttributes, _displayTextValue, true);
                AddChild(textObject);

            }
            else
            {
                textObject = new TextRenderedAsBitmap(textArgs, textPaintAttributes, _displayTextValue, true);
                AddChild(textObject);

            }

        }

        /// <summary>
        /// Emits a rounded-rectangle command with the card's paint when the background is on, and a
        /// plain node command for this sprite otherwise.
        /// </summary>
        public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            if (DrawBackground && roundRect != null)
            {
                return DrawBuffer.CreateDrawCommandRoundRect(drawBuffer, this, roundRect, PaintProperties);

            }

            else
            {
                return DrawBuffer.CreateDrawCommandNode(drawBuffer, this);
            }


        }


        /// <summary>
        /// Draws only the background, using the fill paint. The word itself is drawn by the
        /// textObject child, not here.
        /// </summary>
        protected override void DrawSelf(SKCanvas canvas)
        {
            if (DrawBackground && roundRect != null)
            {
                canvas.DrawRoundRect(roundRect, PaintProperties.Fill);
            }
        }

    }
}
