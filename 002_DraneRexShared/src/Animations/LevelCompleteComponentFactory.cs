/*
 * Builds the sprites and tween steps for the level-complete screen and returns each as an
 * IAnimationSequenceItem. Each Get* method creates a sprite and adds it to the supplied stage.
 * Most of them centre it on the content area with X = ContentCenterX and AnchorX 0.5, so it is
 * already in the display tree before any sequence starts it. AddDelay, SeqMoveSprite,
 * SeqMoveAndScaleSprite, FadeInSprite and FadeOutSprite instead wrap TweenArgs around an existing
 * sprite in a SpriteToAnimationAdapter and add nothing to the stage. Vertical placement comes
 * entirely from the top or y values the caller passes in.
 */
using System;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Shared.Animations {
    internal static class LevelCompleteComponentFactory {
        /// <summary>
        /// The TweenValues set no target values, so the adapter only spans timeMs and works as a
        /// pause of that length in a sequence.
        /// </summary>
        public static IAnimationSequenceItem AddDelay(CanvasProperties canvasProps, ISprite stage, int timeMs) {
            var tweenArgs = new TweenArgs() { Duration = timeMs, TweenValues = new TweenValues(), TweenProperties = new TweenProperties() };
            return new SpriteToAnimationAdapter(canvasProps, stage, tweenArgs);
        }
        public static IAnimationSequenceItem GetWellDoneAndCategoryLabelGroup(CanvasProperties CanvasProps, ISprite stage,float top, string wellDoneText, string whatItIsText) {
            // The well-done label is the parent of the group, and its pop is what the returned
            // item runs.
            var wellDoneLabel = new PoppingLabel(CanvasProps, new SprArgs() { X = CanvasProps.Window.ContentCenterX, Y = top, H = 0, AnchorX = 0.5f, AnchorY = 0, ScaleAnchorX = 0.5f, ScaleAnchorY = 0.5f }, CanvasProps.Font.LevelCompleteWellDone, wellDoneText, CanvasProps.Window.ContentWidth);
            // X and Y are in the parent label's own coordinates: half its width with AnchorX 0.5
            // centres this line under it, and Y starts one GROUP_GAP_VERTICAL_LEVEL_COMPLETE below
            // its bottom edge.
            var categoryProgressLabel = new TextRenderedAsBitmap(new SprArgs() { X = wellDoneLabel.W * 0.5f, Y = wellDoneLabel.H + CanvasProps.Dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE, AnchorX = 0.5f, AnchorY = 0f, ScaleAnchorX = 0.5f, ScaleAnchorY = 0.5f }, CanvasProps.Font.LevelCompleteYouHaveCompleted, whatItIsText, CanvasProps.Window.ContentWidth, true);
            
            stage.AddChild(wellDoneLabel);
            wellDoneLabel.AddChild(categoryProgressLabel);

            // The parent's bounds are widened to enclose the child: H reaches the child's bottom
            // and W becomes the wider of the two, e.g. widths 300 and 420 give 420, so layout
            // based on this sprite's size covers the whole group.
            wellDoneLabel.H = categoryProgressLabel.Bottom;
            wellDoneLabel.W = Math.Max(categoryProgressLabel.W, wellDoneLabel.W);

            return wellDoneLabel;
        }

        public static IAnimationSequenceItem GetItemCompletedLabel(CanvasProperties CanvasProps, ISprite stage, float top, string whatItIsText) {
            // The max width leaves room for the tick on the right by taking two tick heights plus
            // PADDING_MAIN from the content width.
            var _itemAcheivedLabel = new PoppingLabel(CanvasProps, new SprArgs() { X = CanvasProps.Window.ContentCenterX, Y = top, H = 0, AnchorX = 0.5f, AnchorY = 0, ScaleAnchorX = 0.5f, ScaleAnchorY = 0.5f }, CanvasProps.Font.LevelCompleteUnit, whatItIsText, CanvasProps.Window.ContentWidth - 2 * CanvasProps.Dims.TICK_HEIGHT_LEVEL_COMPLETE - CanvasProps.Dims.PADDING_MAIN);

            // When the text is scaled down to fit the max width, ScaleDueToMaxWidth shrinks the
            // tick by the same factor, e.g. 0.8 with a TICK_HEIGHT_LEVEL_COMPLETE of 40 gives a
            // tick 32 high; otherwise the factor stays 1.
            var textAsBitmapSprite = _itemAcheivedLabel as TextRenderedAsBitmap;
            float tickShrinkage = 1;
            if(textAsBitmapSprite != null) { 
                tickShrinkage = textAsBitmapSprite.ScaleDueToMaxWidth;
            }
            // The tick is a child of the label, so Left is measured from the label's own left edge
            // and lands just past its width plus PADDING_MAIN, tinted with LevelCompleteTickColor.
            var tick = new BitmapImage(new SprArgs() { Left = _itemAcheivedLabel.W + CanvasProps.Dims.PADDING_MAIN, H = CanvasProps.Dims.TICK_HEIGHT_LEVEL_COMPLETE * tickShrinkage, Y = CanvasProps.Dims.TICK_OFFSET_Y_LEVEL_COMPLETE }, "ic_tick", new BitmapMaskPaint(ColorConfig.LevelCompleteTickColor));

            stage.AddChild(_itemAcheivedLabel);
            _itemAcheivedLabel.AddChild(tick);

            return _itemAcheivedLabel;
        }

        public static IAnimationSequenceItem GetCategoryPassedLabel(CanvasProperties CanvasProps, ISprite stage, string labelText, float top) {
            // The fade length is tied to the trophy-stamp duration constant rather than to a
            // fade-in constant.
            IAnimationSequenceItem _categoryPassedLabel = new FadeInLabel(CanvasProps,
                new SprArgs() { X = CanvasProps.Window.ContentCenterX, Y = top,H = 0, AnchorX = 0.5f, AnchorY = 0f, ScaleAnchorX = 0.5f, ScaleAnchorY = 0.5f }, 
                CanvasProps.Font.LevelCompleteYouHaveCompleted, labelText, CanvasProps.Window.ContentWidth, Durations.TWEEN_TIME_TROPHY_STAMP_TIME);

            stage.AddChild(_categoryPassedLabel);
            return _categoryPassedLabel;
        }

        public static IAnimationSequenceItem SeqMoveSprite(CanvasProperties CanvasProps, ISprite spr, float toTop) {
            // Only Top is tweened, with IN_OUT_SINE over TWEEN_TIME_LEVEL_COMPLETE_LABEL_MOVE; the
            // sprite keeps its scale and its parent.
            TweenArgs args =new TweenArgs() { Duration =Durations.TWEEN_TIME_LEVEL_COMPLETE_LABEL_MOVE, TweenValues = new TweenValues() { Top=toTop }, TweenProperties = new TweenProperties() { Ease = EaseType.IN_OUT_SINE }};
            return new SpriteToAnimationAdapter(CanvasProps, spr, args);
        }

        public static IAnimationSequenceItem SeqMoveAndScaleSprite(CanvasProperties CanvasProps, ISprite spr, float toTop, float toScale) {
            // This is set when the item is created, not when it runs: scaling about the top edge
            // keeps the sprite's top on toTop while it grows or shrinks, instead of scaling about
            // its centre.
            spr.ScaleAnchorY = 0;
            TweenArgs args = new TweenArgs() { Duration = Durations.TWEEN_TIME_LEVEL_COMPLETE_LABEL_MOVE, TweenValues = new TweenValues() { Top = toTop, Scale=toScale }, TweenProperties = new TweenProperties() { Ease = EaseType.IN_OUT_SINE } };
            return new SpriteToAnimationAdapter(CanvasProps, spr, args);
        }

        public static IAnimationSequenceItem GetPercentTickerSequence(CanvasProperties CanvasProps, ISprite stage, ProgressCompleteViewModel viewModel, float top) {
             // Width and height start at 0, and the ticker counts its text up from "0%" to
             // GameScorePercent once it is started.
             var percentageTicker = new PercentTicker(CanvasProps, new SprArgs() { X = CanvasProps.Window.ContentCenterX, Top = top, H = 0, W = 0, AnchorX = 0.5f, AnchorY = 0f }, viewModel.GameScorePercent);

            stage.AddChild(percentageTicker);
            return percentageTicker;
        }

        public static TextRenderedAsBitmap GetTime(CanvasProperties CanvasProps, ISprite stage, ProgressCompleteViewModel viewModel, float top) {
            // Returned as the concrete text type rather than as a sequence item: it starts hidden
            // with Alpha 0, so it shows nothing until another step changes its visibility and
            // alpha, for instance FadeInSprite tweening Alpha to 1.
            var gameDurationLabel = new TextRenderedAsBitmap(new SprArgs() { X = CanvasProps.Window.ContentCenterX, Top = top, AnchorX = 0.5f, AnchorY = 0f, ScaleAnchorX = 0.5f, ScaleAnchorY = 0.5f, IsVisible = false, Alpha = 0 }, CanvasProps.Font.LevelCompleteTime, viewModel.GameDuration, CanvasProps.Window.ContentWidth, true);


            stage.AddChild(gameDurationLabel);
            return gameDurationLabel;
        }

        public static IAnimationSequenceItem FadeInSprite(CanvasProperties CanvasProps, ISprite spr) {
            // The fade steps tween only Alpha, to 1 here and to 0 in FadeOutSprite, and each uses
            // its own duration constant with OUT_SINE.
            TweenArgs args = new TweenArgs() { Duration = Durations.TWEEN_TIME_FADE_IN_MS, TweenValues = new TweenValues() { Alpha=1 }, TweenProperties = new TweenProperties() { Ease = EaseType.OUT_SINE } };
            return new SpriteToAnimationAdapter(CanvasProps, spr, args);
        }

        public static IAnimationSequenceItem FadeOutSprite(CanvasProperties CanvasProps, ISprite spr) {
            TweenArgs args = new TweenArgs() { Duration = Durations.TWEEN_TIME_FADE_OUT_MS, TweenValues = new TweenValues() { Alpha=0 }, TweenProperties = new TweenProperties() { Ease = EaseType.OUT_SINE } };
            return new SpriteToAnimationAdapter(CanvasProps, spr, args);
        }

        public static IAnimationSequenceItem GetStarSequence(CanvasProperties CanvasProps, ISprite stage, int gameScorePercent, float top, float areaWidth) {
            var spr_args = new SprArgs() { X = CanvasProps.Window.ContentCenterX, Top = top, AnchorX = 0.5f };
            // StampedStars receives the score percent and the width to spread over, and is centred
            // on the content area through AnchorX 0.5.
            IAnimationSequenceItem item = new StampedStars(CanvasProps, spr_args, areaWidth, gameScorePercent);

            stage.AddChild(item);
            return item;                    
        }

        public static IAnimationSequenceItem GetTrophySequence(CanvasProperties CanvasProps, ISprite stage, string trophyName, string trophyText, float top, float width) {
            // The trophy starts hidden and its size is set by the width passed in, whereas
            // GetAppCompleteSequence derives the width from a height.
            SprArgs spr_args = new SprArgs() { X = CanvasProps.Window.ContentCenterX, Top = top, W = width, AnchorX = 0.5f, IsVisible = false };
            IAnimationSequenceItem item = new TrophySequence(CanvasProps, spr_args, trophyName, trophyText);

            stage.AddChild(item);
            return item;
        }

        public static IAnimationSequenceItem GetAppCompleteSequence(CanvasProperties CanvasProps, ISprite stage, string trophyName, float top, float height) {
            // Dividing the wanted height by the trophy's HeightRatio gives the width
            // TrophySequence is built from, e.g. height 300 with ratio 1.5 gives W 200; the
            // caption text is left empty.
            SprArgs spr_args = new SprArgs() { X = CanvasProps.Window.ContentCenterX, Top = top, W = height /TrophySequence.HeightRatio(CanvasProps,trophyName), AnchorX = 0.5f, IsVisible = false };
            IAnimationSequenceItem item = new TrophySequence(CanvasProps, spr_args, trophyName, "");

            stage.AddChild(item);
            return item;
        }

        public static IAnimationSequenceItem GetMortarAndScroll(CanvasProperties CanvasProps, ISprite stage, ProgressCompleteAnimationViewModel animModel, float top,float height) {
            // It spans the whole content width from ContentLeft and starts hidden; MortarAndScroll
            // makes itself visible when its sequence starts, and the scroll image is the view
            // model's TrophyImage.
            SprArgs spr_args = new SprArgs() { X = CanvasProps.Window.ContentLeft, Top = top, H = height, W = CanvasProps.Window.ContentWidth, IsVisible = false };
            IAnimationSequenceItem item = new MortarAndScroll(CanvasProps, spr_args, animModel.TrophyImage);

            stage.AddChild(item);
            return item;
        }

        public static IAnimationSequenceItem GetStampedScrolls(CanvasProperties CanvasProps, ISprite stage, float top, float height, int coursesComplete) {
            SprArgs spr_args = new SprArgs() { X = CanvasProps.Window.ContentLeft, Top = top, H = height, W = CanvasProps.Window.ContentWidth, IsVisible = false };
            // It uses the same frame as GetMortarAndScroll, with the number of completed courses
            // passed on to StampedScrolls.
            IAnimationSequenceItem item = new StampedScrolls(CanvasProps, spr_args, coursesComplete);

            stage.AddChild(item);
            return item;
        }

        public static IAnimationSequenceItem GetPoppingLabelSequence(CanvasProperties CanvasProps, ISprite stage, string text, PaintAttributes font, float y, float yAnchor, float maxWidth) {
            // yAnchor sets which point of the label sits at y, e.g. 0 puts its top there; the
            // label itself starts hidden at scale 0 until it is started.
            var spr_args = new SprArgs() { X = CanvasProps.Window.ContentCenterX, Y = y, H = 0f, W = 0f, AnchorX = 0.5f, AnchorY = yAnchor, ScaleAnchorX = 0.5f, ScaleAnchorY = 0.5f };
            IAnimationSequenceItem item = new PoppingLabel(CanvasProps, spr_args, font, text, maxWidth);

            stage.AddChild(item);
            return item;
        }
    }
}
