using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;
using SkiaSharp;
using System.Collections.Generic;

namespace DraneRex.Shared.GFXSprites
{
    /// <summary>
    /// Base contract of every drawable sprite: geometry, paint, hierarchy, tweens, timers and
    /// touch.
    /// </summary>
    public interface ISprite
    {
        float X { get; set; }

        float Y { get; set; }

        /// <summary>
        /// Edge and centre setters move the sprite so that edge lands on the value; size stays the
        /// same.
        /// </summary>
        float Bottom { get; set; }
        
        float Top { get; set; }

        float Left { get; set; }
        
        float Right { get; set; }

        float CenterX { get; set; }

        float CenterY { get; set; }

        /// <summary>
        /// Position used when drawing.
        /// </summary>
        float XDraw { get; set; }

        float YDraw { get; set; }

        float W { get; set; }

        float H { get; set; }

        float Rotation { get; set; }

        float Scale { get; set; }

        float ScaleX { get; set; }

        float ScaleY { get; set; }

        /// <summary>
        /// Anchors are fractions of the size: 0.5 puts X at the horizontal centre, as the tutorial
        /// cards use.
        /// </summary>
        float AnchorX { get; set; }

        float AnchorY { get; set; }

        /// <summary>
        /// Point that scaling grows and shrinks around, as a fraction of the size.
        /// </summary>
        float ScaleAnchorX { get; set; }

        float ScaleAnchorY { get; set; }

        float Alpha { get; set; }

        float Brightness { get; set; }

        float Radius { get; set; }

        PaintAttributes PaintProperties { get; set; }

        void SetValues(SprArgs args);

        bool IsFocus { get; set; }
        
        bool IsTouchable { get; set; }

        bool IsVisible { get; set; }

        /// <summary>
        /// Bounds in window space, used for hit tests against other objects.
        /// </summary>
        SpriteBounds GlobalBounds { get; }

        int UID { get; set; }

        ISprite Parent { get; set; }

        List<ISprite> Children { get; }

        void Draw(SKCanvas canvas);

        IDrawCommand GetDrawCommand(DrawBuffer drawBuffer);

        void Destroy();

        /// <summary>
        /// Get rid of sprite assets as early on as possible, as Destroy is called later on,
        /// pausing games that are already deactivated and out of the game is unessecary
        /// </summary>
        void DisposeAssets();

        /// <summary>
        /// Takes the sprite out of play recursively on its children; it can later be reset and
        /// reused, unlike Destroy.
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Deactivate but not recursively on children
        /// </summary>
        void DeactivateButRemainChild();

        FrameTimer CreateTimer(FrameTimerArgs args);

        /// <summary>
        /// Tween completion raises SPRITE_SEQUENCE_COMPLETE on the tweened sprite.
        /// </summary>
        Tween CreateTween(TweenArgs tweenArgs);
        
        void CancelTweens();
        
        /// <summary>
        /// true pauses tweens, false resumes them.
        /// </summary>
        void PauseTweens(bool yn);

        void CancelTimers();
        
        void PauseTimers(bool yn);

        void OnPause();
        void OnResume();

        bool TouchHitTest(SpriteTouchedEventArgs touch);

        void AddTouchEventListener(SpriteTouchedEventHandler touchMethod, bool add);

        bool ObjectHitTest(SpriteBounds otherObjectGlobalBounds);

        /// <summary>
        /// Set position using local coordinates
        /// </summary>
        void SetPosition(float x, float y);
        
        /// <summary>
        /// Set position using global coordinates
        /// </summary>
        void SetPositionGlobal(float xGlobal, float yGlobal);

        /// <summary>
        /// Values are kept within the given minimum and maximum bounds.
        /// </summary>
        void SetPositionLimited(float x, float y, float minX, float maxX, float minY, float maxY);

        /// <summary>
        /// As SetPositionLimited eg (x, y, 0, windowWidth, 0, windowHeight), but handling coordinates within local parent space
        /// </summary>
        void SetPositionGlobalLimited(float globalX, float globalY, float minLocalX, float maxLocalX, float minLocalY, float maxLocalY);   //bounds are in global space, but coordinates of this object are local, so transform these first

        /// <summary>
        /// Sets the sprite index of this object at the highest index within its parent
        /// </summary>
        void ToFront();

        /// <summary>
        /// Sets the sprite index of this object at the lowest index withint its parent
        /// </summary>
        void ToBack();

        /// <summary>
        /// Dims or restores the sprite at the given brightness.
        /// </summary>
        void SetDimSwitchOn(bool on, float brightness);
        
        void AddChild(ISprite Child);

        void AddChildAt(int ind, ISprite Child);

        void RemoveChild(ISprite Child);

        void AddToParent(ISprite Parent);

        void RemoveFromParent();

        /// <summary>
        /// Raises the matching touch event when the touch concerns this sprite.
        /// </summary>
        void CheckTouchedEvent(ISprite sender, SpriteTouchedEventArgs args);

        event SpriteTouchedEventHandler TOUCH_DOWN;
        event SpriteTouchedEventHandler TOUCH_MOVED;
        event SpriteTouchedEventHandler TOUCH_UP;

        /// <summary>
        /// Sequence handlers are commonly chained by unsubscribing inside the handler, so remove
        /// them before subscribing the next step.
        /// </summary>
        event SpriteSequenceEventHandler SPRITE_SEQUENCE_COMPLETE;
        event SpriteSequenceEventHandler TIMER_FIRED;
        event SpriteSequenceEventHandler TIMER_STARTED;

        /// <summary>
        /// Converts a global point into this sprite's local coordinates.
        /// </summary>
        void LocationLocal(out float localX, out float localY, float globX, float globY);

        int GetTotalChildren();
    }
}
