/*
 * Builds the course-complete or app-complete celebration as a fixed run of steps on the stage: a
 * jingle, a "well done" label group, a completed-item label, a pause, both labels sliding up
 * together, a mortar-and-scroll or award cup animation, and a final pause. All positions are
 * worked out top-down in the constructor, each item placed relative to the ones above it. The
 * bottom of the chosen animation sets the top inset kept for a native overlay. Start silences
 * playing sounds before the sequencer runs the steps in order.
 */
using DraneRex.Shared.Audio;
using DraneRex.Shared.Config;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.ViewModels;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;

namespace DraneRex.Shared.Animations
{
    public class CourseCompleteAnimationSequencer: AnimationSequencer, IAnimationCanvas
    {

        int animationInsetWindowMarginTopForNativeOverlay;
        public override int AnimationInsetWindowMarginTopGlobal { get { return animationInsetWindowMarginTopForNativeOverlay; } }
        int animationInsetWindowMarginBottomForNativeOverlay;
        public override int AnimationInsetWindowMarginBottomGlobal { get { return animationInsetWindowMarginBottomForNativeOverlay; } }
        ProgressCompleteAnimationViewModel animModel;
        public CourseCompleteAnimationSequencer(CanvasConfig canvasConfig, ProgressCompleteAnimationViewModel animModel, NativeViewsOnCanvasDimensions nativeElements = null) : base(canvasConfig, null)
        {
            GameDims dims = CanvasProps.Dims;

            
            this.animModel = animModel;
            float howManyTop = dims.ANIM_LEVEL_COMPLETE_TOP_OBJECT_INIT_TOP_Y;
            IAnimationSequenceItem topLabelGroupWellDone = LevelCompleteComponentFactory.GetWellDoneAndCategoryLabelGroup(
                CanvasProps, 
                this.stage, 
                howManyTop, 
                animModel.TextWellDone,
                animModel.TextFinishedCategoryA);

            // Labels are placed twice: the completed label first appears just below the group's
            // starting position, then both slide up, the group to topLabelGroupEndY and the label
            // to one gap below the group's new bottom.
            float topLabelGroupStartY = topLabelGroupWellDone.Bottom + dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE;
            float topLabelGroupEndY = dims.ANIM_LEVEL_COMPLETE_TOP_OBJECT_TO_TOP_Y;
            float labelCompleteStartTop = topLabelGroupEndY + topLabelGroupWellDone.H + dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE;
            IAnimationSequenceItem movTopLabelGroup = LevelCompleteComponentFactory.SeqMoveSprite(CanvasProps, topLabelGroupWellDone, topLabelGroupEndY);
            IAnimationSequenceItem labelComplete = LevelCompleteComponentFactory.GetItemCompletedLabel(CanvasProps, this.stage, topLabelGroupStartY, animModel.TextTitleA);
            IAnimationSequenceItem movlabelComplete = LevelCompleteComponentFactory.SeqMoveSprite(CanvasProps, labelComplete, labelCompleteStartTop);
            // The trophy area starts one large gap below the label's final position, so it stays
            // clear of the labels after they move.
            float trophyTop = labelCompleteStartTop + labelComplete.H + CanvasProps.Dims.LARGE_GAP_VERTICAL_LEVEL_COMPLETE;

            // Math.Clamp throws if the maximum fraction times the height is below a tenth. Example
            // with ContentTop 0, ContentHeight 1000, trophyTop 300, gap 20 and fraction 0.4: 1000
            // - 300 - 20 = 680 is cut to 400, then the second clamp, with upper bound max(100,
            // 1000 - 500 - 300) = 200, brings it to 200.
            float trophyHeight = Math.Clamp(ContentBottom - trophyTop - CanvasProps.Dims.LARGE_GAP_VERTICAL_LEVEL_COMPLETE,
                0.1f * ContentHeight, 
                dims.COURSE_COMPLETE_MAX_TROPHY_FRACTION * ContentHeight);

            float minScrollBehindHeight = 0.5f;

            // Keeps at least half of the content height free below the trophy. If trophyTop is
            // past the halfway line, the upper bound is held at the lower one so the range stays
            // valid.
            trophyHeight = Math.Clamp(trophyHeight, 0.1f * ContentHeight,
                Math.Max(0.1f * ContentHeight, ContentHeight - (minScrollBehindHeight * ContentHeight) - trophyTop));

            IAnimationSequenceItem mortarAnimationOrAward;
            // The COURSE_COMPLETE sub-page gets the mortar-and-scroll built from the view model;
            // any other sub-page gets the award cup sequence.
            if (animModel.SubPage == CurrentProgressCompleteSubPage.COURSE_COMPLETE)
            {
                mortarAnimationOrAward = LevelCompleteComponentFactory.GetMortarAndScroll(CanvasProps, this.stage, animModel, trophyTop, trophyHeight);
            }
            else
            {
                mortarAnimationOrAward = LevelCompleteComponentFactory.GetAppCompleteSequence(
                    CanvasProps, 
                    this.stage,
                    "award_cup",
                    trophyTop,
                    trophyHeight
                );
            }

            // Measured from the canvas top to one large gap below the chosen animation and
            // truncated to int, so whatever sits over the canvas starts below it.
            animationInsetWindowMarginTopForNativeOverlay = (int)(mortarAnimationOrAward.Bottom - this.CanvasTop + CanvasProps.Dims.LARGE_GAP_VERTICAL_LEVEL_COMPLETE);
            // Passing true makes the sequencer wait until the delayed jingle has played before
            // starting the next step.
            sequenceList.Add(new List<IAnimationSequenceItem>(1) { new AudioTrigger(
                CanvasProps, 
                animModel.JingleSound, 
                true,
                ThisDevice.IsLowSpec ? 
                    67 : 
                    67)
            });
            sequenceList.Add(new List<IAnimationSequenceItem>(1) { topLabelGroupWellDone });
            sequenceList.Add(new List<IAnimationSequenceItem>(1) { labelComplete });
            // The pause lasts the mortar start gap minus the label move time, truncated to int.
            sequenceList.Add(new List<IAnimationSequenceItem>(1) { 
                LevelCompleteComponentFactory.AddDelay(
                    CanvasProps,
                    this.stage,
                    (int)(Durations.TIMER_MORTAR_START_TIME_GAP - Durations.TWEEN_TIME_LEVEL_COMPLETE_LABEL_MOVE)
                ) 
            });
            // The only step with two items: both labels move at once, and the sequencer moves on
            // when the first one, the group's move, completes.
            sequenceList.Add(new List<IAnimationSequenceItem>(2) { movTopLabelGroup, movlabelComplete });
            sequenceList.Add(new List<IAnimationSequenceItem>(1) { mortarAnimationOrAward });
            sequenceList.Add(new List<IAnimationSequenceItem>(1) { LevelCompleteComponentFactory.AddDelay(CanvasProps, this.stage, (int)Durations.TIMER_COURSE_COMPLETE_LIST_START_TIME_GAP) });
        }

        public override void Start()
        {
            // Stopped before base.Start so sounds left from earlier screens don't play over the
            // jingle that opens the sequence.
            AudioSFXPlayer.StopAllSounds();
            base.Start();
        }
    }
}
