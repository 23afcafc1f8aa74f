/*
 * Draws a vocabulary card as a rounded rectangle painted for its colour mode, with the card's text
 * rendered as a bitmap child centred on it. The constructor applies the vocabulary info, measures
 * the text with the main game font, and builds the shape in the card's local coordinates.
 */
using DraneRex.Shared.Audio;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using SkiaSharp;
using System.Drawing;

namespace DraneRex.Shared.GameObjects
{
    class TextCard : Card, ISprite
    {
        SKRoundRect roundRect;
        SKRect destRect;
        float _textWidth;
        ISprite textObject; 
        SKPaint textFill;

        public TextCard(CanvasProperties canvasProps, SprArgs args, QuestionModelVocabCard vocabInfo, CardColorMode colorMode) : base(canvasProps, args, ColorConfig.GetCardPaintAttributes(new CardConfiguration(colorMode)))
        {
            // The vocabulary info is applied before the text is measured and rendered below.
            SetVocabInfo(vocabInfo, colorMode);

            textFill = new SKPaint()
            {
                Color = ColorConfig.TextGameMain,
                TextSize = CanvasProps.Dims.FONT_HEIGHT_MAIN_GAME,
                
                Style = SKPaintStyle.Fill,
                IsAntialias = true
            };

            // Uses a local rectangle from the card's own origin, so the shape follows the sprite's
            // position; the corners use _radius.
            destRect = new SKRect(0, 0, _w, _h);

            _initialPositionX = _x;
            _initialPositionY = _y;
            roundRect = new SKRoundRect(destRect, _radius, _radius);
            _textWidth = textFill.MeasureText(_textValue);
            float textHeightAscent = textFill.FontMetrics.Ascent;
            // The text is anchored at its horizontal centre at half the card width (a card 200
            // wide gives x 100) and sits at half the height plus CARD_TEXT_Y_OFFSET_VOCAB; it is
            // sized to the measured width and the font size.
            textObject = new TextRenderedAsBitmap(new SprArgs() { X = _w * 0.5f, Y = _h * 0.5f + CanvasProps.Dims.CARD_TEXT_Y_OFFSET_VOCAB, W = _textWidth, H = textFill.TextSize, AnchorX = 0.5f }, new PaintAttributes() { Fill = textFill }, _textValue, false);
            AddChild(textObject);
        }

        /// <summary>
        /// Returns a draw command structure that contains all of the data necessary for
        /// the draw command executor to correctly complete this specific draw command.
        /// </summary>
        public override IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            // The constructor always sets roundRect, so the node-only command serves only as a
            // fallback.
            if (roundRect != null)
                return DrawBuffer.CreateDrawCommandRoundRect(drawBuffer, this, roundRect, PaintProperties);
            else
                return DrawBuffer.CreateDrawCommandNode(drawBuffer, this);
        }      
    }
}
