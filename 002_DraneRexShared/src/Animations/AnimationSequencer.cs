using Plugin.InAppBilling;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DraneRex.Shared.Animations
{
    /// <summary>
    /// For graphical animtions/presentations. Uses a list of lists of IAnimationSequenceItem.
    /// Each item in a list is animated simultaneously, and then the next list in sequence is animated
    /// after the previous one has finished.
    /// </summary>
    public class AnimationSequencer : AnimationCanvas, IAnimationCanvas
    {
        /// <summary>
        /// The first item of the group now running; only its completion moves the sequencer to the
        /// next group.
        /// </summary>
        IAnimationSequenceItem currentSequence;

        /// <summary>
        /// Each inner list is one group whose items start together. The groups run in the order
        /// they were added.
        /// </summary>
        protected List<List<IAnimationSequenceItem>> sequenceList = new List<List<IAnimationSequenceItem>>(10);

        private int _sequenceCounter;

        /// <summary>
        /// Add an animation sequenceList format.
        /// </summary>
        /// <param name="canvasConfig"></param>
        public AnimationSequencer(CanvasConfig canvasConfig, NativeViewsOnCanvasDimensions nativeElements = null) : 
            base(canvasConfig, nativeElements)
        {
            _AddDebugInfo();
        }

        /// <summary>
        /// Runs once at start and then on each group completion. Handlers from the previous group
        /// are detached first, so one completion cannot advance the sequence twice. With no groups
        /// left it signals that the whole sequence is finished.
        /// </summary>
        private void _StartNextSequence(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            if (currentSequence != null)
            {
                currentSequence.ON_ANIMATION_COMPLETE -= _StartNextSequence;
                currentSequence.ON_ANIMATION_TRIGGER_POINT -= _TriggerPoint;
            }

            if (_sequenceCounter < sequenceList.Count)
            {
                int itemIndex = _sequenceCounter;
                _sequenceCounter++;
                // An empty group would throw here.
                currentSequence = sequenceList[itemIndex][0];
                currentSequence.ON_ANIMATION_TRIGGER_POINT += _TriggerPoint;
                currentSequence.ON_ANIMATION_COMPLETE += _StartNextSequence;

                // Iterate from last to first, because if first is ICR, and sycncVolume to true, then others will not start
                for (int i = sequenceList[itemIndex].Count - 1; i >= 0; i--)
                {
                    // Start all those in list simultaneously
                    sequenceList[itemIndex][i].Start();
                }
   
            }
            else
            {
                OnSequenceFinished();
            }
            
        }

        public override void Start()
        {
            base.Start();
            // The stage is passed only as a sender; the counter is not reset, so starting again
            // after the end only signals completion.
            _StartNextSequence(stage, new SpriteSequenceEventEventArgs());
        }

        private void _TriggerPoint(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            OnTriggerPoint();
        }

        /// <summary>
        /// Destroys itself and its children.
        /// </summary>
        public override void Destroy()
        {
            if (currentSequence != null)
            {
                currentSequence.Stop();
            }

            // The stage is destroyed before the items are unbound and destroyed.
            stage.Destroy();


            // Undo Event Binding.
            for (int i = sequenceList.Count - 1; i >= 0; i--)
            {
                for (int j = sequenceList[i].Count - 1; j >= 0; j--)
                {
                    IAnimationSequenceItem item = sequenceList[i][j];
                    item.ON_ANIMATION_COMPLETE -= _StartNextSequence;
                    item.ON_ANIMATION_TRIGGER_POINT -= _TriggerPoint;
                    item.Destroy();
                    sequenceList[i].RemoveAt(j);
                }
                sequenceList.RemoveAt(i);
            }

            base.Destroy();
        }

        public override void PrepareToDestroy()
        {
            // Sometimes if a sound is playing when back is perssed, it will throw an exception if not stoped, it appears.
            if (currentSequence != null)
            {
                currentSequence.Stop();
            }

            // Handlers are detached so a late completion cannot start a new group during teardown.
            for (int i = 0; i < sequenceList.Count; i++)
            {
                foreach (IAnimationSequenceItem item in sequenceList[i])
                {
                    item.ON_ANIMATION_COMPLETE -= _StartNextSequence;
                    item.ON_ANIMATION_TRIGGER_POINT -= _TriggerPoint;
                }

            }
            base.PrepareToDestroy();
        }

        /// <summary>
        /// Stops animations.
        /// </summary>
        public override void Stop()
        {
            if (currentSequence != null)
            {
                currentSequence.Stop();
            }
            base.Stop();
        }

        public override void Pause()
        {
            // The canvas is paused before the current item; resume follows the same order.
            base.Pause();
            if (currentSequence != null)
            {
                currentSequence.Pause();
            }
        }

        public override void Resume()
        {
            base.Resume();
            if (currentSequence != null)
            {
                currentSequence.Resume();
            }
        }




    }
}
