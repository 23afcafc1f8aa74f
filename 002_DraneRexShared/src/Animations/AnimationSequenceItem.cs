/*
 * Abstract sprite that an animation sequencer can start, stop, pause and resume; it keeps the
 * canvas properties it was built with and declares the completion and trigger-point events the
 * sequencer listens to.
 */
using DraneRex.Shared.Config;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.Animations
{
    public abstract class AnimationSequenceItem : GFXSprites.Sprite, GFXSprites.ISprite, IAnimationSequenceItem
    {
        public CanvasProperties CanvasProps;   
        public AnimationSequenceItem(CanvasProperties canvasProps, SprArgs args) : base(args)
        {
            CanvasProps = canvasProps;
        
        }

        public AnimationSequenceItem(CanvasProperties canvasProps)
        {
            CanvasProps = canvasProps;
        }

        /// <summary>
        /// Virtual so a subclass can override the event and raise it itself, since C# does not let
        /// a derived class invoke a base class event.
        /// </summary>
        public virtual event SpriteSequenceEventHandler ON_ANIMATION_COMPLETE;
        public virtual event SpriteSequenceEventHandler ON_ANIMATION_TRIGGER_POINT;

        public abstract void Stop();
        public abstract void Start();
        public abstract void Pause();
        public abstract void Resume();
    
    }
}
