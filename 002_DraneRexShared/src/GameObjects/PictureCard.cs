/*
 * Draws a vocabulary picture card: a rounded rectangle coloured by the word's part of speech,
 * holding bitmap children laid out from the vocabulary data. The constructor picks one of three
 * layouts from VocabImageConfig. A single layout shows one centred image. A cycled layout shows
 * same-sized images one at a time on a repeating timer. Anything else is a composite, where each
 * image is placed by normalised X, Y and scale values inside a box fitted to the card.
 */
using SkiaSharp;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.GFXGameEngine;

namespace DraneRex.Shared.GameObjects
{
    /// <summary>
    /// Represents a Card on the screen with two states - standard and correct highlighted
    /// </summary>
    public class PictureCard : Card, ISprite
    {
        protected SKRect rect;
        protected SKRoundRect roundRect;

        /// <summary>
        /// The base paint is built in PART_OF_SPEECH mode from vocabInfo.PartOfSpeech whatever
        /// colorMode is passed; colorMode goes only to SetVocabInfo.
        /// </summary>
        public PictureCard(CanvasProperties canvasProps, SprArgs args, QuestionModelVocabCard vocabInfo, CardColorMode colorMode) : base(canvasProps, args, ColorConfig.GetCardPaintAttributes(new CardConfiguration(CardColorMode.PART_OF_SPEECH) { SpeechPart = vocabInfo.PartOfSpeech })) //Card background
        {
            SetVocabInfo(vocabInfo, colorMode);

            rect = new SKRect(0, 0, _w, _h);
            roundRect =  new SKRoundRect(rect, _radius, _radius);

            switch (vocabInfo.VocabImageConfig)
            {
                case VocabImageConfigType.SINGLE: _CreateSingleImage(vocabInfo); break;
                case VocabImageConfigType.CYCLED: _CreateCycledImages(vocabInfo); break;
                default: _CreateCompositeImage(vocabInfo); break;
                    
            }

        }

        private void _CreateSingleImage(QuestionModelVocabCard vocabInfo)
        {
            // Shrinks the card size by VOCAB_CARD_INNER_IMAGE_SCALE and centres the first image
            // with its first rotation.
            float __w = CanvasProps.Dims.VOCAB_CARD_INNER_IMAGE_SCALE * _w;
            float __h = CanvasProps.Dims.VOCAB_CARD_INNER_IMAGE_SCALE * _h;

            AddChild(new BitmapImage(new SprArgs { X = _w*0.5f, Y = _h*0.5f, W = __w, H = __h, AnchorX = 0.5f, AnchorY = 0.5f, ScaleAnchorX = 0.5f, ScaleAnchorY = 0.5f, Rotation = vocabInfo.RotationList[0] }, vocabInfo.ImageList[0]));
        }

        protected virtual void _CreateCompositeImage(QuestionModelVocabCard vocabInfo)
        {

            //Vocab image calculations
            float __w = _w;
            float __h = _h;

            float leftminusTranslation = 0;
            float minImageLeft = __w;
            float maxImageRight = 0;

            float topminusTranslation = 0;
            float minImageTop = __h;
            float maxImageBottom = 0;


            // Finds the bounding box of all images in the normalised units of XList and YList.
            // Each image is ScaleList[i] wide and ScaleList[i] times its height-to-width ratio
            // tall, with the ratio read from the bitmap without loading it.
            for (int i = 0; i < vocabInfo.ImageList.Count; i++)
            {
                ThisDevice.ResourceHelper.GetBitmapDimensionsWithoutLoading(vocabInfo.ImageList[i], out float iw, out float ih);
                float imageRatio = ih / iw;

                float imageLeft = vocabInfo.XList[i] - 0.5f * vocabInfo.ScaleList[i];
                float imageRight = vocabInfo.XList[i] + 0.5f * vocabInfo.ScaleList[i];
                float imageTop = vocabInfo.YList[i] - 0.5f * vocabInfo.ScaleList[i] * imageRatio;
                float imageBottom = vocabInfo.YList[i] + 0.5f * vocabInfo.ScaleList[i] * imageRatio;
                                
                // The smallest left and top edges start from the card size.
                minImageLeft = minImageLeft > imageLeft ? imageLeft : minImageLeft; 
                maxImageRight = maxImageRight < imageRight ? imageRight : maxImageRight;
  
                minImageTop = minImageTop > imageTop ? imageTop : minImageTop;
                maxImageBottom = maxImageBottom < imageBottom ? imageBottom : maxImageBottom;
                
           }

            float containerWidth = maxImageRight - minImageLeft;
            float containerHeight = maxImageBottom - minImageTop;


            float potentialRatio = __w / __h;
            float isRatio = containerWidth / containerHeight;

            float translatedContainerHeight;
            float translatedContainerWidth;

            // Compares the bounding box's aspect ratio with the card's and fits the relatively
            // longer side. Example: a 200x100 card and one image at 0.5,0.5 with scale 0.8 and
            // ratio 0.5 give a 0.8x0.4 box. Its isRatio of 2 equals potentialRatio 2, so height
            // fits: 100 tall and 80 wide.
            if ((isRatio / potentialRatio) > 1)
            {
                translatedContainerHeight = __w * containerHeight;
                translatedContainerWidth = __w;
            }
            else
            {
                translatedContainerWidth = __h * containerWidth;
                translatedContainerHeight = __h;
            }

            // A container that fills the width keeps an x offset of 0; otherwise it is centred. In
            // the example, translateX is (200-80)*0.5 = 60 and translateY is 0.
            float translateX = (translatedContainerWidth == __w) ? leftminusTranslation : ((_w - translatedContainerWidth) * 0.5f);
            float translateY = (translatedContainerHeight == __h) ? topminusTranslation : ((_h - translatedContainerHeight) * 0.5f);

            // In the example, the image lands at 60+80*0.5 = 100 and 50, with width 64. With an
            // empty ImageList nothing is added and the derived sizes go unused.
            for (int i = 0; i < vocabInfo.ImageList.Count; i++)
            {
                AddChild(new BitmapImage(new SprArgs { X = translateX + (translatedContainerWidth * vocabInfo.XList[i]), Y = translateY + (translatedContainerHeight * vocabInfo.YList[i]), W = (translatedContainerWidth * vocabInfo.ScaleList[i]), H = 0, AnchorX = 0.5f, AnchorY = 0.5f, ScaleAnchorX = 0.5f, ScaleAnchorY = 0.5f, Rotation = vocabInfo.RotationList[i] }, vocabInfo.ImageList[i]));
            }
        }

        private void _CreateCycledImages(QuestionModelVocabCard vocabInfo)
        {
            float __w = CanvasProps.Dims.VOCAB_CARD_INNER_IMAGE_SCALE * _w;
            float __h = CanvasProps.Dims.VOCAB_CARD_INNER_IMAGE_SCALE * _h;

            for (int i = 0; i < vocabInfo.ImageList.Count; i++)
            {
                // All images share the centre and size; only index 0 starts visible.
                AddChild(new BitmapImage(new SprArgs { X = _w * 0.5f, Y = _h*0.5f, W = __w, H = __h, AnchorX = 0.5f, AnchorY = 0.5f, ScaleAnchorX = 0.5f, ScaleAnchorY = 0.5f, Rotation = vocabInfo.RotationList[i], IsVisible = i > 0 ? false : true }, vocabInfo.ImageList[i]));
            }
            CreateTimer(new FrameTimerArgs { Duration = Durations.TIMER_CYCLED_PICTURE_CARD_CYCLE_TIME, Repeat = -1 });
            TIMER_FIRED += PictureCard_TIMER_FIRED;
        }

        int _cycledIndex;
        void PictureCard_TIMER_FIRED(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            // Cycles over every child of the card, not over ImageList. It asks
            // MathHelper.LoopIterator for the next index between 0 and Children.Count - 1, then
            // shows only that child.
            _cycledIndex = MathHelper.LoopIterator(_cycledIndex + 1, 0, this.Children.Count - 1);
            if (Children != null)
            {
                for (var i = 0; i < this.Children.Count; i++)  
                {
                    Children[i].IsVisible = i == _cycledIndex ? true : false;
                }
            }
        }


        override public IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            // When the card is hidden, a plain node command is returned instead of the filled
            // round rectangle.
            return
                IsVisible ?
                    DrawBuffer.CreateDrawCommandRoundRect(drawBuffer, this, roundRect, PaintProperties)
                : DrawBuffer.CreateDrawCommandNode(drawBuffer, this);
        }

        override public void Destroy()
        {
            // Removing a handler that was never added has no effect, so this also runs for cards
            // that are not CYCLED.
            this.TIMER_FIRED -= PictureCard_TIMER_FIRED;
            base.Destroy();
        }
    }
}
