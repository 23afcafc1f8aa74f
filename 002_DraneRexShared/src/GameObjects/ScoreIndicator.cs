/*
 * Shows a score as a row of rounded blocks, one per possible point. The constructor and ResetWidth
 * share one layout rule: the width is split evenly between blocks and margins, and each block is
 * capped at a square. SetScore compares the new score with _lastScore. A rise fills and throbs one
 * block and starts a twinkle along the row at the maximum, while a fall flashes the lost blocks.
 */
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Linq;


namespace DraneRex.Shared.GameObjects
{
    public class ScoreIndicator : Sprite, ISprite
    {
        private int _maxScore;
        private int _currentScore;
        /// <summary>
        /// Score from the previous SetScore call; it starts at 0, so the first rise fills block 0.
        /// </summary>
        private int _lastScore;

        private List<RoundRectangle> Rectangles = new List<RoundRectangle> { };
        private RoundRectangle twinkleRect;

        private CanvasProperties CanvasProps;

        public ScoreIndicator(CanvasProperties canvasProps, SprArgs args, int maxScore): base(args)
        {
            SetValues(args);
            _maxScore = maxScore;
            _currentScore = 0;
            CanvasProps = canvasProps;

            // Example: width 500, five blocks and margin 10 give (500-40)/5 = 92. With height 40
            // the block is capped at 40, the spacing becomes 50, and W shrinks to 4*50+40 = 240.
            float rectWidth = ((_w - ((_maxScore - 1) * CanvasProps.Dims.MARGIN_HORIZONTAL_SCORE_INDICATOR)) / _maxScore);
            float widthRemainder = (rectWidth - _h);
            float xSpacingAdjustment = 0;
            if (widthRemainder > 0)
                rectWidth = _h;
          
            float xSpacing = rectWidth  + CanvasProps.Dims.MARGIN_HORIZONTAL_SCORE_INDICATOR;

            for (int i = 0; i < _maxScore; i++)
            {
                RoundRectangle newRect = new RoundRectangle(new SprArgs { X = xSpacingAdjustment + (i * xSpacing), Y = 0, H = _h, W = rectWidth, Radius = CanvasProps.Dims.RADIUS_SCORE_INDICATOR }, ColorConfig.GetBlockPaintAttributes( ColorConfig.GameScoreIndicatorBackground ) );
                Rectangles.Add(newRect);
                this.AddChild(newRect);
            }

            this.W = ((_maxScore -1) * xSpacing) + rectWidth;

            // Needs maxScore of at least 1, because the twinkle block copies the geometry of
            // Rectangles[0]; it uses the highlight paint and stays hidden until TwinkleSequence
            // runs.
            twinkleRect = new RoundRectangle(new SprArgs { X = Rectangles[0].X, Y = Rectangles[0].Y, H = Rectangles[0].H, W = Rectangles[0].W, Radius = CanvasProps.Dims.RADIUS_SCORE_INDICATOR }, ColorConfig.GetBlockPaintAttributes(ColorConfig.GameObjectCorrectHighlighted));
            this.AddChild(twinkleRect);

            twinkleRect.IsVisible = false;

        }

        public void SetScore(int newScore)
        {
            _currentScore = newScore;

            if (_currentScore > _lastScore)
            {
                // For a step up of one point, going from 2 to 3 fills Rectangles[2], the block at
                // the old score. Its timers, tweens and ResetColors handler are dropped first, so
                // a pending flash from an earlier fall cannot return it to the background.
                ColorConfigExtensions.ResetPaintAttributes(Rectangles[_lastScore].PaintProperties, ColorConfig.GameObjectCorrectFill);
                Rectangles[_lastScore].CancelTimers();
                Rectangles[_lastScore].CancelTweens();

                Rectangles[_lastScore].TIMER_FIRED -= ResetColors;

                Rectangles[_lastScore].ToFront();
                Throb(Rectangles[_lastScore]);

                if (_currentScore == _maxScore)
                {
                    TwinkleSequence();
                }
            }

           
            else if (_currentScore < _lastScore)
            {
                // Every block that was filled above the new score flashes the incorrect colour and
                // goes back to the background after 200 ms.
                for (int i = _currentScore; i < _lastScore; i++)
                {
                    // Each handler is removed before being added again, so ResetColors stays
                    // attached once per block. Scale is set back to 1 in case a throb was cut
                    // short.
                    Rectangles[i].TIMER_FIRED -= ResetColors;

                    Rectangles[i].SPRITE_SEQUENCE_COMPLETE -= SetStandardCorrectColor;

                    Rectangles[i].CancelTimers();
                    Rectangles[i].CancelTweens();
                    Rectangles[i].Scale = 1;

                    ColorConfigExtensions.ResetPaintAttributes(Rectangles[i].PaintProperties, ColorConfig.GameObjectIncorrectFill);

                    Rectangles[i].CreateTimer(new FrameTimerArgs { Duration = 200, Repeat = 1 });
                    Rectangles[i].TIMER_FIRED += ResetColors;
                }

            }

            // Recorded last, so the next call compares against this score; an unchanged score
            // alters nothing else.
            _lastScore = _currentScore;

        }

        /// <summary>
        /// Lays the blocks out again with the constructor's formula. Blocks below _currentScore get
        /// the correct stroke colour and the rest get the background colour.
        /// </summary>
        public void ResetWidth(float newWidth)
        {
            _w = newWidth;
            float rectWidth = ((_w - ((_maxScore - 1) * CanvasProps.Dims.MARGIN_HORIZONTAL_SCORE_INDICATOR)) / _maxScore);
            float widthRemainder = (rectWidth - _h);
            if (widthRemainder > 0)
            {
                rectWidth = _h;
            }

            float xSpacing = rectWidth + CanvasProps.Dims.MARGIN_HORIZONTAL_SCORE_INDICATOR;

            for (int i =0; i < Rectangles.Count; i++)
            {
                Rectangles[i].CancelTimers();
                Rectangles[i].Reset(new SprArgs { X = (0 + (i * xSpacing)), Y = 0, H = _h, W = rectWidth, Radius = CanvasProps.Dims.RADIUS_SCORE_INDICATOR }, ColorConfigExtensions.ResetPaintAttributes(Rectangles[i].PaintProperties, i < _currentScore ? ColorConfig.GameObjectCorrectStroke : ColorConfig.GameScoreIndicatorBackground));
            }

            this.W = ((_maxScore - 1) * xSpacing) + rectWidth;

        }

        void ResetColors(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            ColorConfigExtensions.ResetPaintAttributes(sender.PaintProperties, ColorConfig.GameScoreIndicatorBackground);

        }

        private void Throb(RoundRectangle rect)
        {

            // Centre anchors make the block grow about its middle, and Scale is set to 1 first so
            // the tween starts from normal size.
            rect.ScaleAnchorX = 0.5f;
            rect.ScaleAnchorY = 0.5f;
            rect.Scale = 1;

            rect.CreateTween(new TweenArgs
            {
                TweenValues = new TweenValues { Scale = 1.4f, FillColor = ColorConfig.GetCardFillColor(CardColorMode.CORRECT_HIGHLIGHTED) },
                Duration = 180,

                TweenProperties = new TweenProperties
                {
                    Reflect = true,
                    Repeat = 2,
                    Ease = EaseType.IN_OUT_SINE
                }
            });
        }

        void SetStandardCorrectColor(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            sender.SPRITE_SEQUENCE_COMPLETE -= SetStandardCorrectColor;
            ColorConfigExtensions.ResetPaintAttributes(sender.PaintProperties,  ColorConfig.GameObjectCorrectFill); 
        }

        private void TwinkleSequence()
        {
            twinkleRect.IsVisible = true;
            // The timer fires once per block and _twinklePos starts at 0. With 5 blocks, firings 1
            // to 4 move the twinkle to blocks 1 to 4 and the fifth hides it; block 0 is covered at
            // the start.
            twinkleRect.CreateTimer(new FrameTimerArgs { Duration = Durations.TIMER_SCORE_INDICATOR_SEQUENCE_GAP, Repeat = Rectangles.Count });
            twinkleRect.TIMER_FIRED += NextTwinklePosition; 

        }

        int _twinklePos = 0;

        void NextTwinklePosition(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            _twinklePos++;

            if (_twinklePos < Rectangles.Count)
                twinkleRect.X = Rectangles[_twinklePos].X;
            else
                twinkleRect.IsVisible = false;
        }

        public override void Destroy()
        {
            // All handlers are detached and all timers and tweens cancelled before the base
            // teardown, so none of them fires on a destroyed indicator.
            twinkleRect.TIMER_FIRED -= NextTwinklePosition;
            twinkleRect.CancelTimers();


            for (int i=0; i<Rectangles.Count; i++)
            {
                Rectangles[i].TIMER_FIRED -= ResetColors;
                Rectangles[i].SPRITE_SEQUENCE_COMPLETE -= SetStandardCorrectColor;
                Rectangles[i].CancelTimers();
                Rectangles[i].CancelTweens();
            }
            base.Destroy();
        }
    }
}
