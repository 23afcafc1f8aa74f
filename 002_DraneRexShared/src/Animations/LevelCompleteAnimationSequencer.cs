/*
 * Builds the level or chapter complete screen: the constructor creates every sprite through
 * LevelCompleteComponentFactory, sizes and positions them, and appends lists of items to
 * sequenceList for the base AnimationSequencer to play in order. Layout runs in stages: L1 picks
 * the stars scale and trophy width from the height left in the window, L2/L3 stack stars, trophy,
 * achievement text and category label below one another, and the play order is then assembled. The
 * constructor also records the top inset returned by AnimationInsetWindowMarginTopGlobal, marking
 * where native overlay views may sit below the animation.
 */
using System.Collections.Generic;
using DraneRex.Shared.Audio;
using DraneRex.Shared.Animations;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Shared.Animations
{
    public class LevelCompleteAnimationSequencer : AnimationSequencer, IAnimationCanvas
    {
        /// <summary>
        /// Starts as the stars top, and is replaced by the category label's bottom (relative to
        /// CanvasTop, plus a gap) when that label exists.
        /// </summary>
        private int animationInsetWindowMarginTopForNativeOverlay;
        /// <summary>
        /// The constructor only ever assigns 0 here.
        /// </summary>
        private int animationInsetWindowMarginBottomForNativeOverlay;
        private ProgressCompleteAnimationViewModel animModel;

        public override int AnimationInsetWindowMarginTopGlobal => animationInsetWindowMarginTopForNativeOverlay;
        public override int AnimationInsetWindowMarginBottomGlobal => animationInsetWindowMarginBottomForNativeOverlay;

        public LevelCompleteAnimationSequencer(CanvasConfig canvasConfig, ProgressCompleteAnimationViewModel animModel, NativeViewsOnCanvasDimensions nativeElements = null) : base(canvasConfig, nativeElements)
        {
            var dims = CanvasProps.Dims;
            this.animModel = animModel;

            var topObjectInitialTop = dims.ANIM_LEVEL_COMPLETE_TOP_OBJECT_INIT_TOP_Y;
            var first = LevelCompleteComponentFactory.GetWellDoneAndCategoryLabelGroup(CanvasProps, this.stage, topObjectInitialTop, animModel.TextWellDone, animModel.TextFinishedCategoryA);
            // The completed-item label starts one vertical gap below the first group.
            var itemCompletedLabelTop = first.Bottom + dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE;
            float to0;
            float to1;
            TweenValues titleLabelTweenValues;
            float starsScale = 1f;
            // With a trophy on chapter complete, the first group slides up above the target top
            // and fades out while the chapter title takes the target top. Otherwise the first
            // group moves to the target top and the title sits under it. With target 100, first.H
            // 40 and gap 10: trophy case to0 = 50, to1 = 100; other case to0 = 100, to1 = 150.
            if (animModel.SubPage == CurrentProgressCompleteSubPage.CHAPTER_COMPLETE && animModel.IsHasTrophy)
            {
                to0 = dims.ANIM_LEVEL_COMPLETE_TOP_OBJECT_TO_TOP_Y - first.H - dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE;
                to1 = dims.ANIM_LEVEL_COMPLETE_TOP_OBJECT_TO_TOP_Y;
                titleLabelTweenValues = new TweenValues()
                {
                    Top = to0,
                    Alpha = 0,
                };
            }
            else
            {
                to0 = dims.ANIM_LEVEL_COMPLETE_TOP_OBJECT_TO_TOP_Y;
                to1 = to0 + first.H + dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE;
                titleLabelTweenValues = new TweenValues()
                {
                    Top = to0,
                };
            }
            
            // Wraps the already-placed first group in an adapter so its tween can run as a
            // sequence item alongside the other moves.
            IAnimationSequenceItem titleLabelAnim = new SpriteToAnimationAdapter(CanvasProps, first,
                new TweenArgs()
                {
                    Duration = Durations.TWEEN_TIME_LEVEL_COMPLETE_LABEL_MOVE,
                    TweenValues = titleLabelTweenValues,
                    TweenProperties = new TweenProperties()
                    {
                        Ease = EaseType.IN_OUT_SINE
                    }
                }
            );


            var finishedChapterTitle = LevelCompleteComponentFactory.GetItemCompletedLabel(CanvasProps, this.stage, itemCompletedLabelTop, animModel.TextTitleA);
            IAnimationSequenceItem animFinishedChapterTitle = LevelCompleteComponentFactory.SeqMoveSprite(CanvasProps, finishedChapterTitle, to1);

            // Stars start under the title's initial position, while trophyTop uses the title's
            // final position to1, where starsSeqA later moves the stars.
            var starsSequenceTop = itemCompletedLabelTop + finishedChapterTitle.H + dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE;

            var trophyTop = to1 + finishedChapterTitle.H + dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE;

            //// L1 - ensuring all content fits on screen

            var maxSize = first.W;
            // Both widths start as the first group's width and are shrunk below when the content
            // would not fit.
            var maxSize2 = maxSize; // set this to max possible size for stars
            var maxSize3 = maxSize; // set this to max possible size for trophy

            float trophyTop2;
            if (animModel.IsHasTrophy)
            {
                var trophyHeight = maxSize2 *
                     TrophySequence.HeightRatio(CanvasProps, animModel.TrophyImage);

                var totalHeightRequired = (maxSize3 * StampedStars.HeightRatio(CanvasProps))
                    + trophyHeight + CanvasProps.Dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE;

                var trophyRatio = 0.5f;
                // Height left for stars and trophy: from trophyTop to the window bottom, minus the
                // achievement text height.
                var availableHeight = WindowBottom - trophyTop
                    - GameFonts.GetTextHeight(CanvasProps.Font.LevelCompleteAchievement, animModel.AchievementText) ;

                if(animModel.SubPage == CurrentProgressCompleteSubPage.CHAPTER_COMPLETE)
                {
                    var h2 = GameFonts.GetTextHeight(CanvasProps.Font.LevelCompleteYouHaveCompleted, animModel.TextFinishedCategoryB);
                    // Chapter complete also reserves half the window height, the category label
                    // height and three gaps.
                    availableHeight -= WindowHeight * trophyRatio + h2 + 3f * dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE;
                } else
                {
                    availableHeight -= dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE + dims.LARGE_GAP_VERTICAL_LEVEL_COMPLETE;
                    
                }

                // Floor of 22% of the window height so small screens still get room; a 800 high
                // window keeps at least 176.
                if (availableHeight < (0.22f * WindowHeight) )
                {
                    availableHeight = (0.22f * WindowHeight);
                }

                //if the required height is greater than what's available
                if (totalHeightRequired > availableHeight)
                {
                    //change stars amount to new amount to fit stars and trophy on screen
                    var ratio = availableHeight / totalHeightRequired;
                    // With 300 available and 400 required, ratio = 0.75, so the trophy width and
                    // the stars scale both become 0.75 of full size.
                    maxSize3 = maxSize * ratio;
                    starsScale = ratio;
                } else
                //if the trophy is going to take up too much screen space
                if (trophyHeight > (dims.LEVEL_COMPLETE_MAX_TROPHY_FRACTION * WindowHeight) )
                {
                    var ratio = ( dims.LEVEL_COMPLETE_MAX_TROPHY_FRACTION * WindowHeight) / trophyHeight;
                    maxSize3 = maxSize * ratio;
                }

            } else
            {
                if(animModel.SubPage == CurrentProgressCompleteSubPage.CHAPTER_COMPLETE)
                {
                    // Without a trophy only the stars are scaled, with a floor of 10% of the
                    // window height: for a 800 high window the floor is 80, and stars 200 high get
                    // scale 0.4.
                    var h1 = maxSize2 * StampedStars.HeightRatio(CanvasProps);              
                    //We don't want stars to be larger than 50% of available height & we dont want them to be much smaller than 10%
                    var starTrophyRatio = 0.5f;
                    var h2 = GameFonts.GetTextHeight(CanvasProps.Font.LevelCompleteYouHaveCompleted, animModel.TextFinishedCategoryB);
                    var availableHeight = WindowBottom - trophyTop
                        - ( (WindowHeight * starTrophyRatio) + h2 + 2f * dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE);
                    if (availableHeight < (0.1f * WindowHeight) )
                    {
                        availableHeight = (0.1f * WindowHeight);
                    }
                    if(h1 > availableHeight)
                    {
                       starsScale = availableHeight / h1;
                    }
                }
            }

            //// L2 - Layout all content

            // Put Stars:
            var starsSeq = LevelCompleteComponentFactory.GetStarSequence(CanvasProps, this.stage, animModel.GameScorePercent, starsSequenceTop, maxSize2);
            // The stars are created full size at starsSequenceTop; starsSeqA later moves them to
            // trophyTop and applies starsScale.
            IAnimationSequenceItem starsSeqA = LevelCompleteComponentFactory.SeqMoveAndScaleSprite(CanvasProps, starsSeq, trophyTop, starsScale);

            // The trophy goes one gap below the stars at their scaled height.
            var trophyTopOffsetByStar = trophyTop + starsSeq.H * starsScale + CanvasProps.Dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE;

            // L3: Additional Achievement Layout
            trophyTop2 = trophyTopOffsetByStar;
            // Without a trophy, the category label starts right under the stars.
            var finalItemBottom = trophyTop2;
            IAnimationSequenceItem trophy = null;
            IAnimationSequenceItem achievementText = null;
            if (animModel.IsHasTrophy)
            {
                trophy = LevelCompleteComponentFactory.GetTrophySequence(CanvasProps, this.stage, animModel.TrophyImage, animModel.TrophyText, trophyTop2, maxSize3);
                achievementText = LevelCompleteComponentFactory.GetPoppingLabelSequence(CanvasProps, this.stage, animModel.AchievementText, CanvasProps.Font.LevelCompleteAchievement, trophy.Bottom + CanvasProps.Dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE,
                    0, ContentWidth);
                // The category label is placed a gap below the achievement text.
                finalItemBottom = achievementText.Bottom + CanvasProps.Dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE;
            }

            IAnimationSequenceItem categoryCompleteMessageLabel = null;
            if (animModel.SubPage == CurrentProgressCompleteSubPage.CHAPTER_COMPLETE)
            {
                categoryCompleteMessageLabel = LevelCompleteComponentFactory.GetCategoryPassedLabel(CanvasProps, this.stage, animModel.TextFinishedCategoryB, finalItemBottom);
            }

            if (trophy != null)
            {
                // Raised to the front before playback starts.
                trophy.ToFront();
            }
            sequenceList.Add(new List<IAnimationSequenceItem>(1) { new AudioTrigger(CanvasProps, animModel.JingleSound, true, ThisDevice.IsLowSpec ? 67 : 0)}); //play jingle sound first
            sequenceList.Add(new List<IAnimationSequenceItem>(1) { first }); // play Well Done!
            sequenceList.Add(new List<IAnimationSequenceItem>(1) { finishedChapterTitle }); // show the finished item label
            // Delay of TIMER_STARS_START_TIME_GAP minus 60, truncated to int, before the stars
            // pop.
            sequenceList.Add(new List<IAnimationSequenceItem>(1) { LevelCompleteComponentFactory.AddDelay(CanvasProps, this.stage, (int)(Durations.TIMER_STARS_START_TIME_GAP - 60f)) }); // wait until stars are up

            sequenceList.Add(new List<IAnimationSequenceItem>(1) { starsSeq }); //start a stars popping sequence

            // Default overlay inset is the stars' initial top; it is replaced below when a
            // category label exists.
            animationInsetWindowMarginTopForNativeOverlay = (int)starsSequenceTop;
            animationInsetWindowMarginBottomForNativeOverlay = 0;

            // The move step is queued only when a trophy or category label needs room; otherwise
            // the stars and title labels stay where they were created.
            if (animModel.IsHasTrophy || (animModel.SubPage == CurrentProgressCompleteSubPage.CHAPTER_COMPLETE) )
            {
                if(animModel.IsHasTrophy)
                {
                    // Extra wait before the move step, only when a trophy follows.
                    sequenceList.Add(new List<IAnimationSequenceItem>(1) { LevelCompleteComponentFactory.AddDelay(CanvasProps, this.stage, (int)(Durations.TIMER_TROPHY_START_TIME_GAP - 248f - Durations.TWEEN_TIME_LEVEL_COMPLETE_LABEL_MOVE + 60)) });
                }

                //we're going to add GROUP(2): finished progress amongst everything else... BUT it still needs moving down and out of the way...
                sequenceList.Add(new List<IAnimationSequenceItem>(3) { starsSeqA, titleLabelAnim, animFinishedChapterTitle });
            }

            if (categoryCompleteMessageLabel != null)
            {
                //the bottom of the group is also the top of the clear zone for native buttons!
                animationInsetWindowMarginTopForNativeOverlay = (int)(categoryCompleteMessageLabel.Bottom - CanvasTop + CanvasProps.Dims.GROUP_GAP_VERTICAL_LEVEL_COMPLETE);
            }

            // Trigger point queued after the layout shift and before the trophy and labels appear.
            sequenceList.Add(new List<IAnimationSequenceItem>(1) { new SequencerTriggerPoint(CanvasProps, this.stage, 0) });

            if (trophy != null)
            {
                sequenceList.Add(new List<IAnimationSequenceItem>(2) { trophy });
                if (categoryCompleteMessageLabel != null)
                {
                    // Achievement text and category label share one step after the trophy step.
                    sequenceList.Add(new List<IAnimationSequenceItem>(2) { achievementText, categoryCompleteMessageLabel }); // trophy and achievement pop...        
                }
                else
                {
                    sequenceList.Add(new List<IAnimationSequenceItem>(2) { achievementText }); // trophy and achievement pop...    
                }
            }
            else if (categoryCompleteMessageLabel != null)
            {
                sequenceList.Add(new List<IAnimationSequenceItem>(1) { categoryCompleteMessageLabel });
            }

            // Optional trailing delay, added only for a positive EndAnimationDelayTime.
            if (animModel.EndAnimationDelayTime > 0)
            {
                sequenceList.Add(new List<IAnimationSequenceItem>(1) { LevelCompleteComponentFactory.AddDelay(CanvasProps, this.stage, animModel.EndAnimationDelayTime) });
            }
        }

        public override void Start()
        {
            // Stops any sounds still playing before playback begins with the jingle trigger.
            AudioSFXPlayer.StopAllSounds();
            base.Start();
        }
    }
}
