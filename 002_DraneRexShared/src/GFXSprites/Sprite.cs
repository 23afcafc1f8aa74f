/*
 * Implements a retained-mode 2D sprite tree in which each sprite holds a position, size, anchors,
 * scale, alpha and brightness, plus an ordered list of child sprites that link back to their
 * parent. Rendering goes one of two ways. Draw paints straight onto an SKCanvas and nests canvas
 * transforms so children are drawn in their parent's space. GetDrawCommand builds a matching tree
 * of commands in a DrawBuffer. GlobalBounds composes positions and Scale up the parent chain and
 * feeds the touch and object hit tests and the global-to-local conversion. Each sprite owns at
 * most one Tween and one FrameTimer, forwards their completion as sprite events, and releases them
 * together with its children in Destroy or Deactivate.
 */
using System;
using System.Collections.Generic;
using DraneRex.Shared.GFXCanvasDrawing;
using DraneRex.Shared.GFXGameEngine;
using SkiaSharp;

namespace DraneRex.Shared.GFXSprites
{

    /// <summary>
    /// Base sprite with no content of its own; subclasses override DrawSelf and GetThisDrawCommand
    /// to render something, while this class handles transforms, hierarchy, animation and touch
    /// routing.
    /// </summary>
    public class Sprite : ISprite
    {
        /// <summary>
        /// Point, as a fraction of W and H, that stays fixed while ScaleX and ScaleY are applied in
        /// Draw; the default 0.5 scales about the center.
        /// </summary>
        protected float _scaleAnchorX = 0.5f;
        protected float _scaleAnchorY = 0.5f;

        protected float _scale = 1f;
        protected float _scaleX = 1f;
        protected float _scaleY = 1f;
        protected float _alpha = 1f;
        protected float _brightness = 1f;

        protected float _x = 0f;
        protected float _y = 0f;
        protected float _w = 0f;
        protected float _h = 0f;

        /// <summary>
        /// Fraction of W and H at which X and Y sit; the default 0 makes X,Y the top-left corner,
        /// and 0.5 makes it the center.
        /// </summary>
        protected float _anchorX = 0f;
        protected float _anchorY = 0f;
        protected float _rotation = 0f;

        protected float _radius = 0f;

        protected bool _isFocus = false;
        protected bool _isTouchable = false;
        protected bool _isVisible = true;

        /// <summary>
        /// At most one tween and one timer per sprite; CreateTween and CreateTimer replace whatever
        /// is already held.
        /// </summary>
        protected Tween tween = null;
        protected FrameTimer timer = null;

        /// <summary>
        /// Shared by every sprite; each constructor and each SprArgs-based Reset takes the next
        /// value as its UID.
        /// </summary>
        private static int idCounter = 0;

        /// <summary>
        /// Order decides painting: earlier entries are drawn first and later ones on top. The loops
        /// here guard against null entries.
        /// </summary>
        protected List<ISprite> _children = new List<ISprite>();


        public float X
        {
            get => _x;
            set => _x = value;
        }

        public float Y
        {
            get => _y;
            set => _y = value;
        }

        /// <summary>
        /// Identity that RemoveChild matches on; it comes from idCounter, not from SprArgs.
        /// </summary>
        public int UID { get; set; }


        /// <summary>
        /// Position that Draw uses in place of X; it is virtual so a subclass can draw away from
        /// its logical position, and by default it is the same field as X.
        /// </summary>
        public virtual float XDraw
        {
            get => _x;
            set => _x = value;
        }

        public virtual float YDraw
        {
            get => _y;
            set => _y = value;
        }

        public float W
        {
            get => _w;
            set => _w = value;
        }

        public float H
        {
            get => _h;
            set => _h = value;
        }

        public float AnchorX
        {
            get => _anchorX;
            set => _anchorX = value;
        }

        public float AnchorY
        {
            get => _anchorY;
            set => _anchorY = value;
        }

        /// <summary>
        /// Edge setters move X or Y, never the size, and use the unscaled W and the anchor. With X
        /// 50, W 20 and AnchorX 0.5, Left is 40, Right 60 and CenterX 50; setting Left to 0 makes X
        /// 10.
        /// </summary>
        public float Left
        {
            get => _x - (_w * AnchorX);
            set
            {
                _x = value + (_w * AnchorX);
            }
        }

        public float Right
        {
            get => _x + _w * (1f - AnchorX);
            set
            {
                _x = value - _w * (1f - AnchorX);
            }
        }

        /// <summary>
        /// Virtual so a subclass can define its vertical extent differently; TextObject uses
        /// measured glyph bounds here.
        /// </summary>
        public virtual float Top
        {
            get => _y - _h * AnchorY;
            set
            {
                _y = value + _h * AnchorY;
            }
        }

        public virtual float Bottom
        {
            get => _y + _h * (1f - AnchorY);
            set
            {
                _y = value - _h * (1f - AnchorY);
            }
        }

        public float CenterX
        {
            get => _x + _w * (0.5f - AnchorX);
            set
            {
                _x = value - _w * (0.5f - AnchorX);
            }
        }

        public float CenterY
        {
            get => _y + _h * (0.5f - AnchorY);
            set
            {
                _y = value - _h * (0.5f - AnchorY);
            }
        }

        public float ScaleAnchorX
        {
            get => _scaleAnchorX;
            set => _scaleAnchorX = value;
        }

        public float ScaleAnchorY
        {
            get => _scaleAnchorY;
            set => _scaleAnchorY = value;
        }

        public float Rotation
        {
            get => _rotation;
            set => _rotation = value;
        }

        /// <summary>
        /// Sets the uniform value and both axes together. GlobalBounds and the hit tests read only
        /// this uniform value, while Draw reads ScaleX and ScaleY, so changing one axis alone
        /// changes the drawing but not the bounds.
        /// </summary>
        public float Scale
        {
            get => _scale;
            set
            {
                _scale = value;
                _scaleX = value;
                _scaleY = value;
            } //divide by zero may be a problem
        }

        public float ScaleX
        {
            get => _scaleX;
            set => _scaleX = value; //divide by zero may be a problem
        }

        public float ScaleY
        {
            get => _scaleY;
            set => _scaleY = value; //divide by zero may be a problem
        }

        /// <summary>
        /// The getter returns the clamped stored value; the setter routes through SetAlpha, which
        /// also forwards the value to the paint and to the children.
        /// </summary>
        public float Alpha
        {
            get => _alpha;
            set => SetAlpha(value);
        }

        public virtual float Brightness
        {
            get => _brightness;
            set => SetBrightness(value);
        }

        public float Radius
        {
            get => _radius;
            set => _radius = value;
        }

        /// <summary>
        /// Paint settings used for drawing. Constructors without a PaintAttributes argument create
        /// a fresh one, and SetAlpha, SetBrightness and SetDimSwitchOn write into it.
        /// </summary>
        public PaintAttributes PaintProperties { get; set; }

        public bool IsFocus
        {
            get => _isFocus;
            set => _isFocus = value;
        }

        public bool IsTouchable
        {
            get => _isTouchable;
            set => _isTouchable = value;
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => _isVisible = value;
        }


        /// <summary>
        /// Back-link kept in step by AddChild, RemoveChild and RemoveFromParent; assigning it
        /// directly changes neither parent's children list.
        /// </summary>
        public ISprite Parent
        {
            get => _parent;
            set => _parent = value;
        }

        public List<ISprite> Children
        {
            get => _children;
        }

        /// <summary>
        /// Recomputed on every read by walking up the parent chain. The same object is returned
        /// each time, so a caller that holds an earlier result sees it change.
        /// </summary>
        public SpriteBounds GlobalBounds
        {
            get => _GetGlobalBounds();
        }


        /// <summary>
        /// Reused by _GetGlobalBounds so that reading GlobalBounds does not allocate after the
        /// first call.
        /// </summary>
        private SpriteBounds _globalBounds { get; set; }

        protected ISprite _parent { get; set; } = null;


        /// <summary>
        /// Raised by CheckTouchedEvent; AddTouchEventListener subscribes a single handler to all
        /// three touch events.
        /// </summary>
        public virtual event SpriteTouchedEventHandler TOUCH_DOWN;
        public virtual event SpriteTouchedEventHandler TOUCH_MOVED;
        public virtual event SpriteTouchedEventHandler TOUCH_UP;
        /// <summary>
        /// Raised when this sprite's tween or timer completes, carrying that tween's or timer's ID,
        /// and also by InvokeSpriteSequenceComplete.
        /// </summary>
        public virtual event SpriteSequenceEventHandler SPRITE_SEQUENCE_COMPLETE;
        public virtual event SpriteSequenceEventHandler TIMER_FIRED;
        public virtual event SpriteSequenceEventHandler TIMER_STARTED;


        /// <summary>
        /// Takes a fresh UID and a new PaintAttributes; position, size and anchors keep the field
        /// defaults.
        /// </summary>
        public Sprite()
        {
            UID = idCounter;
            idCounter++;
            PaintProperties = new PaintAttributes();
        }


        /// <summary>
        /// Does nothing in the base class; subclasses may override it.
        /// </summary>
        public virtual void Reset()
        {
        }


        /// <summary>
        /// PaintProperties is created before the args are applied, so the SetAlpha and
        /// SetBrightness calls inside SetValues reach the paint.
        /// </summary>
        public Sprite(SprArgs args)
        {
            UID = idCounter;
            idCounter++;
            PaintProperties = new PaintAttributes();
            SetValues(args);
        }


        /// <summary>
        /// Reuses this object as a new sprite: it gets a new UID but keeps its current
        /// PaintProperties, children, parent and event subscriptions.
        /// </summary>
        public virtual void Reset(SprArgs args)
        {
            UID = idCounter;
            idCounter++;
            SetValues(args);
        }


        /// <summary>
        /// The given paint is used as it is; if it is null, SetAlpha and SetBrightness simply skip
        /// the paint update.
        /// </summary>
        public Sprite(SprArgs args, PaintAttributes paintProperties)
        {
            UID = idCounter;
            idCounter++;
            PaintProperties = paintProperties;
            SetValues(args);
        }


        /// <summary>
        /// Same as the matching constructor but applied to an existing object, including the
        /// assignment of a new UID.
        /// </summary>
        public virtual void Reset(SprArgs args, PaintAttributes paintProperties)
        {
            UID = idCounter;
            idCounter++;
            PaintProperties = paintProperties;
            SetValues(args);
        }


        /// <summary>
        /// Leaves every geometry field at its default; TextObject uses this and applies its SprArgs
        /// only after measuring its text.
        /// </summary>
        public Sprite(PaintAttributes paintProperties)
        {
            UID = idCounter;
            idCounter++;
            PaintProperties = paintProperties;
        }


        /// <summary>
        /// Unlike the other Reset overloads, this one keeps the current UID and geometry and swaps
        /// only the paint.
        /// </summary>
        public virtual void Reset(PaintAttributes paintProperties)
        {
            PaintProperties = paintProperties;
        }


        /// <summary>
        /// Order matters here. W, H and the anchors are set before the optional edge values,
        /// because those setters derive X or Y from them, and the edges come after X and Y so that
        /// they override them. On each axis the later edge wins: with W 100, AnchorX 0 and both
        /// Left 10 and Right 300 given, X ends as 200. IsFocus and IsTouchable are always reset to
        /// false.
        /// </summary>
        public void SetValues(SprArgs args)
        {
            W = args.W;
            H = args.H;
            X = args.X;
            Y = args.Y;
            AnchorX = args.AnchorX;
            AnchorY = args.AnchorY;
            ScaleAnchorX = args.ScaleAnchorX;
            ScaleAnchorY = args.ScaleAnchorY;
            Radius = args.Radius;
            IsFocus = false;
            IsTouchable = false;
            Alpha = args.Alpha;
            Brightness = args.Brightness;
            // Scale first sets both axes, then ScaleX and ScaleY from args overwrite them, so the
            // per-axis values win over the uniform one.
            Scale = args.Scale;
            ScaleX = args.ScaleX;
            ScaleY = args.ScaleY;
            IsVisible = args.IsVisible;
            Rotation = args.Rotation;

            // Edge values are nullable; only the ones supplied override the X and Y set above.
            if (args.Left != null)
                Left = (float)args.Left;

            if (args.Right != null)
                Right = (float)args.Right;

            if (args.Top != null)
                Top = (float)args.Top;

            if (args.Bottom != null)
                Bottom = (float)args.Bottom;

            if (args.CenterX != null)
                CenterX = (float)args.CenterX;

            if (args.CenterY != null)
                CenterY = (float)args.CenterY;
        }


        /// <summary>
        /// Children receive the same input value through their Alpha setter, which for Sprite
        /// children recurses through the whole subtree.
        /// </summary>
        public virtual void SetAlpha(float alphaValue)
        {

            // An input of 1.5 is stored as 1, and -0.2 is stored as 0.
            _alpha = System.Math.Clamp(alphaValue, 0, 1);

            if (PaintProperties != null)
                PaintProperties.Alpha = alphaValue;

            for (int i = 0; i < _children.Count; i++)
            {
                var child = _children[i];

                if (child != null)
                    child.Alpha = alphaValue;
            }
        }


        /// <summary>
        /// Unlike alpha, brightness is stored without clamping. It is copied to the paint and to
        /// each child's Brightness, which recurses through Sprite children.
        /// </summary>
        public virtual void SetBrightness(float brightness)
        {
            _brightness = brightness;

            if (PaintProperties != null)
                PaintProperties.Brightness = brightness;

            for (int i = 0; i < _children.Count; i++)
            {
                var child = _children[i];

                if (child != null)
                    child.Brightness = brightness;
            }
        }


        /// <summary>
        /// Forwards the dim switch to the paint and to the whole subtree; no field on the sprite
        /// itself records the setting.
        /// </summary>
        public virtual void SetDimSwitchOn(bool on, float brightness)
        {
            if (PaintProperties != null)
                PaintProperties.SetDimSwitchOn(on, brightness);

            for (int i = 0; i < _children.Count; i++)
            {
                var child = _children[i];

                if (child != null)
                    child.SetDimSwitchOn(on, brightness);
            }
        }


        /// <summary>
        /// Raises the event that matches the touch type, and any other type is raised as TOUCH_UP.
        /// The sender parameter is not used; this sprite is passed as the event sender instead.
        /// </summary>
        public void CheckTouchedEvent(ISprite sender, SpriteTouchedEventArgs args)
        {
            switch (args.EventType)
            {
                case SpriteTouchedEventType.TOUCH_DOWN:
                    TOUCH_DOWN?.Invoke(this, args);
                    break;

                case SpriteTouchedEventType.TOUCH_MOVED:
                    TOUCH_MOVED?.Invoke(this, args);
                    break;

                case SpriteTouchedEventType.TOUCH_UP:
                    TOUCH_UP?.Invoke(this, args);
                    break;

                default:
                    TOUCH_UP?.Invoke(this, args);
                    break;
            }
        }


        /// <summary>
        /// Builds the deferred-rendering tree: this sprite's own command, with each non-null
        /// child's command attached in list order. A hidden sprite still returns its own command
        /// but gets no children attached; whether a child is visible is left to that child's
        /// GetThisDrawCommand.
        /// </summary>
        public IDrawCommand GetDrawCommand(DrawBuffer drawBuffer)
        {
            IDrawCommand drawCommand = GetThisDrawCommand(drawBuffer);

            if (IsVisible == true)
            {
                for (int i = 0; i < this.Children.Count; i++)
                {
                    var child = this.Children[i];

                    if (child != null)
                        drawCommand.AddChildDrawCommand(child.GetDrawCommand(drawBuffer));
                }
            }

            return drawCommand;
        }


        /// <summary>
        /// Override to emit content; the base returns a plain node created from this sprite.
        /// </summary>
        public virtual IDrawCommand GetThisDrawCommand(DrawBuffer drawBuffer)
        {
            return DrawBuffer.CreateDrawCommandNode(drawBuffer, this);
        }


        /// <summary>
        /// Save and Restore bracket the transforms so they apply to this sprite and its children
        /// but not to siblings drawn after it.
        /// </summary>
        public void Draw(SKCanvas canvas)
        {
            canvas.Save();
            // Moves the origin to the unscaled top-left corner so that DrawSelf can draw from 0,0;
            // for example XDraw 50, W 20 and AnchorX 0.5 put the origin at 40.
            canvas.Translate(XDraw - AnchorX * W, YDraw - AnchorY * H);

            if (ScaleX != 1 || ScaleY != 1)
            {
                // Shifts the origin so the ScaleAnchor point stays put under scaling. With W 100,
                // ScaleAnchorX 0.5 and ScaleX 2 the shift is -50, and local x 50 then maps to -50
                // + 2 * 50 = 50.
                canvas.Translate(W * (-ScaleAnchorX * (ScaleX - 1f)), H * (-ScaleAnchorY * (ScaleY - 1f)));
                canvas.Scale(ScaleX, ScaleY);
            }

            // The sprite's own content is painted before its children, so the children appear on
            // top.
            DrawSelf(canvas);
            DrawChildren(canvas);

            canvas.Restore();
        }


        protected virtual void DrawSelf(SKCanvas canvas)
        {
        }


        /// <summary>
        /// A hidden child is never drawn, and when this sprite is hidden none of its children are
        /// drawn.
        /// </summary>
        protected void DrawChildren(SKCanvas canvas)
        {
            if (IsVisible == true)
            {
                for (int i = 0; i < _children.Count; i++)
                {
                    var child = Children[i];

                    if (child != null && child.IsVisible == true)
                        child.Draw(canvas);
                }
            }
        }


        /// <summary>
        /// Children are torn down first, walking backwards because each child's Destroy calls
        /// RemoveFromParent and removes it from this list; a forward loop would skip entries as the
        /// indices shift. This sprite's tween, timer, assets and subscribers go next, and it
        /// detaches from its own parent last.
        /// </summary>
        public virtual void Destroy()
        {
            for (int i = _children.Count - 1; i >= 0; i--)
            {
                var child = _children[i];
                child?.Destroy();
            }

            CancelTweens();
            CancelTimers();
            DisposeAssets();
            _ClearSubscriberList();
            RemoveFromParent();
        }


        /// <summary>
        /// Hook for subclasses to release their own resources during Destroy; the base class holds
        /// none.
        /// </summary>
        public virtual void DisposeAssets()
        {
        }


        /// <summary>
        /// Stops all activity in the subtree and detaches this sprite, while its children stay
        /// attached to it, so the branch can later be re-added as a whole.
        /// </summary>
        public virtual void Deactivate()
        {
            DeactivateButRemainChild();
            RemoveFromParent();
        }


        /// <summary>
        /// Cancels tweens, timers and subscribers and turns off touch throughout the subtree,
        /// without changing the hierarchy or disposing assets.
        /// </summary>
        public void DeactivateButRemainChild()
        {
            for (int i = _children.Count - 1; i >= 0; i--)
            {
                var child = _children[i];

                if (child != null)
                    child.DeactivateButRemainChild();
            }

            CancelTweens();
            CancelTimers();
            _ClearSubscriberList();
            IsTouchable = false;
        }


        /// <summary>
        /// Jumps the tween to its end state, then detaches this sprite's handlers, destroys the
        /// tween and clears the field. Removing a handler with a new delegate works because
        /// delegates compare equal by target and method.
        /// </summary>
        protected void MoveToEndAndDestroyTween()
        {
            tween?.Pause();
            tween?.ToFinalPosition();

            if (tween != null)
            {
                tween.TweenComplete -= new Tween.TweenEventHandler(_OnTweenComplete);
                tween.TweenChanged -= new Tween.TweenEventHandler(_OnTweenChanged);
            }

            tween?.Destroy();
            tween = null;
        }


        protected void MoveToEndAndDestroyTimer()
        {
            timer?.Pause();
            timer?.ToFinalPosition();

            if (timer != null)
            {
                timer.TimerComplete -= new FrameTimer.FrameTimerEventHandler(_OnTimerComplete);
                timer.TimerStarted -= new FrameTimer.FrameTimerEventHandler(_OnTimerStarted);
                timer.TimerFired -= new FrameTimer.FrameTimerEventHandler(_OnTimerFired);
            }

            timer?.Destroy();
            timer = null;
        }


        /// <summary>
        /// The timer is destroyed and the field cleared before the event is raised, so a handler
        /// may call CreateTimer without its new timer being torn down afterwards.
        /// </summary>
        protected void _OnTimerComplete(FrameTimerEventArgs timerArgs)
        {
            if (timer != null)
            {
                timer.TimerComplete -= new FrameTimer.FrameTimerEventHandler(_OnTimerComplete);
                timer.TimerStarted -= new FrameTimer.FrameTimerEventHandler(_OnTimerStarted);
                timer.TimerFired -= new FrameTimer.FrameTimerEventHandler(_OnTimerFired);
                timer.Destroy();
                timer = null;
            }

            SPRITE_SEQUENCE_COMPLETE?.Invoke(this, new SpriteSequenceEventEventArgs { ID = timerArgs.ID });
        }


        protected void _OnTimerFired(FrameTimerEventArgs timerArgs)
        {
            TIMER_FIRED?.Invoke(this, new SpriteSequenceEventEventArgs { ID = timerArgs.ID });
        }


        /// <summary>
        /// Unsubscribes itself so that TIMER_STARTED is raised at most once for each timer.
        /// </summary>
        protected void _OnTimerStarted(FrameTimerEventArgs timerArgs)
        {
            if (timer != null)
                timer.TimerStarted -= new FrameTimer.FrameTimerEventHandler(_OnTimerStarted);

            TIMER_STARTED?.Invoke(this, new SpriteSequenceEventEventArgs { ID = timerArgs.ID });
        }


        /// <summary>
        /// Replaces any existing timer: its handlers are detached and it is destroyed first, so
        /// only the new timer's events reach this sprite. The new timer is started before it is
        /// returned.
        /// </summary>
        public FrameTimer CreateTimer(FrameTimerArgs timerArgs)
        {
            if (timer != null)
            {
                timer.TimerComplete -= _OnTimerComplete;
                timer.TimerFired -= _OnTimerFired;
                timer.TimerStarted -= _OnTimerStarted;
                timer.Destroy();
            }

            timer = new FrameTimer(timerArgs);
            timer.TimerComplete += _OnTimerComplete;
            timer.TimerFired += _OnTimerFired;
            timer.TimerStarted += _OnTimerStarted;
            timer.Start();
            return timer;
        }


        /// <summary>
        /// Applies the interpolated values to the tween's Target, which may be another sprite; this
        /// sprite is used when no tween is held.
        /// </summary>
        protected void _OnTweenChanged(TweenEventArgs tweenArgs)
        {
            if (tweenArgs.tweenValues != null)
                tweenArgs.tweenValues.ApplyChanges(tween?.Target ?? this);
        }


        /// <summary>
        /// Follows the same order as _OnTimerComplete: the tween is released before
        /// SPRITE_SEQUENCE_COMPLETE is raised, so a handler can start a new tween on this sprite.
        /// </summary>
        protected virtual void _OnTweenComplete(TweenEventArgs tweenArgs)
        {
            if (tween != null)
            {
                tween.TweenComplete -= new Tween.TweenEventHandler(_OnTweenComplete);
                tween.TweenChanged -= new Tween.TweenEventHandler(_OnTweenChanged);
                tween.Destroy();
                tween = null;
            }

            SPRITE_SEQUENCE_COMPLETE?.Invoke(this, new SpriteSequenceEventEventArgs { ID = tweenArgs.ID });
        }


        /// <summary>
        /// Lets subclasses raise completion themselves; the event args carry the default ID.
        /// </summary>
        protected void InvokeSpriteSequenceComplete()
        {
            SPRITE_SEQUENCE_COMPLETE?.Invoke(this, new SpriteSequenceEventEventArgs());
        }


        /// <summary>
        /// When this sprite already holds a tween, CancelTweens runs, and it also cancels the
        /// tweens of every descendant; when it holds none, the children keep animating. The new
        /// tween starts immediately.
        /// </summary>
        public Tween CreateTween(TweenArgs tweenArgs)
        {
            // The caller's args object is modified in place.
            if (tweenArgs.Target == null) //you can also specify a target yourself using another sprite for example 
                tweenArgs.Target = this;

            if (tween != null)
                CancelTweens();
            tween = new Tween(tweenArgs);
            tween.TweenComplete += new Tween.TweenEventHandler(_OnTweenComplete);
            tween.TweenChanged += new Tween.TweenEventHandler(_OnTweenChanged);
            tween.Start();

            return tween;
        }


        /// <summary>
        /// Cancels only this sprite's timer; unlike CancelTweens, it does not recurse into the
        /// children.
        /// </summary>
        public virtual void CancelTimers()
        {
            if (timer != null)
            {
                timer.TimerComplete -= _OnTimerComplete;
                timer.TimerFired -= _OnTimerFired;
                timer.TimerStarted -= _OnTimerStarted;
                timer.Destroy();
                timer = null;
            }
        }


        /// <summary>
        /// Passing true pauses the timer and false resumes it; nothing happens when no timer
        /// exists.
        /// </summary>
        public void PauseTimers(bool yn)
        {
            if (yn == true)
            {
                timer?.Pause();
            }
            else
            {
                timer?.Resume();
            }
        }


        /// <summary>
        /// Recurses into the children first, then releases this sprite's tween with its handlers
        /// detached, so _OnTweenComplete does not run for it.
        /// </summary>
        public virtual void CancelTweens()
        {
            for (int i = 0; i < _children.Count; i++)
            {
                var child = _children[i];

                if (child != null)
                    child.CancelTweens();
            }

            if (tween != null)
            {
                _ClearTweenSubscribers();
                tween.Destroy();
                tween = null;
            }
        }


        /// <summary>
        /// Detaches only the two handlers that CreateTween adds; the tween object itself is left
        /// for the caller to destroy.
        /// </summary>
        protected virtual void _ClearTweenSubscribers()
        {
            if (tween != null)
            {
                tween.TweenComplete -= new Tween.TweenEventHandler(_OnTweenComplete);
                tween.TweenChanged -= new Tween.TweenEventHandler(_OnTweenChanged);
            }
        }


        public void PauseTweens(bool yn)
        {
            if (yn == true)
            {
                tween?.Pause();
            }
            else
            {
                tween?.Resume();
            }
        }


        /// <summary>
        /// Pauses this sprite's tween and timer, then the whole subtree; OnResume mirrors it.
        /// </summary>
        public virtual void OnPause()
        {
            PauseTweens(true);
            PauseTimers(true);

            for (int i = 0; i < _children.Count; i++)
            {
                var child = _children[i];

                if (child != null)
                    child.OnPause();
            }
        }


        public virtual void OnResume()
        {
            PauseTweens(false);
            PauseTimers(false);

            for (int i = 0; i < _children.Count; i++)
            {
                var child = _children[i];

                if (child != null)
                    child.OnResume();
            }
        }


        /// <summary>
        /// Finishes only this sprite's tween at its end state; the children's tweens are left
        /// running.
        /// </summary>
        public void SkipThroughTweens()
        {
            if (tween != null)
            {
                MoveToEndAndDestroyTween();
            }
        }

        /// <summary>
        /// Maps this sprite's top-left into global space using the parent's global scale and
        /// origin, recursing up to the root. With parent global Left 100 and Scale 2, and a child
        /// with Left 10, W 30 and Scale 1, the child's global Left is 120, its scale 2 and its
        /// Right 180. The anchor enters through Left and Top, but ScaleAnchor and the per-axis
        /// scales do not.
        /// </summary>
        private SpriteBounds _GetGlobalBounds()
        {
            float globalXLeft = this.Left;
            float globalYTop = this.Top;

            var parent = Parent;
            float globalScale;
            if (parent != null)
            {
                var parentGlobalBounds = parent.GlobalBounds;
                globalXLeft = globalXLeft * parentGlobalBounds.Scale + parentGlobalBounds.Left;
                globalYTop = globalYTop * parentGlobalBounds.Scale + parentGlobalBounds.Top;
                globalScale = parentGlobalBounds.Scale * Scale;
            }
            else
            {
                globalScale = Scale;
            }

            float globalXRight = globalXLeft + this.W * globalScale;
            float globalYBottom = globalYTop + this.H * globalScale;

            if (_globalBounds != null)
            {
                _globalBounds.Left = globalXLeft;
                _globalBounds.Top = globalYTop;
                _globalBounds.Right = globalXRight;
                _globalBounds.Bottom = globalYBottom;
                _globalBounds.Scale = globalScale;
                return _globalBounds;
            }
            else
            {
                _globalBounds = new SpriteBounds(globalXLeft, globalYTop, globalXRight, globalYBottom, globalScale);
                return _globalBounds;
            }
        }

        /// <summary>
        /// Inverts the parent's part of GlobalBounds, giving coordinates in the parent's space:
        /// with parent global Left 100 and Scale 2, global x 140 becomes local 20. Without a
        /// parent, global and local coordinates are the same.
        /// </summary>
        public void LocationLocal(out float localX, out float localY, float globX, float globY)
        {
            var parent = Parent;
            if (parent != null)
            {
                var parentGlobalBounds = parent.GlobalBounds;

                localX = (globX - parentGlobalBounds.Left) / parentGlobalBounds.Scale;
                localY = (globY - parentGlobalBounds.Top) / parentGlobalBounds.Scale;
            }
            else
            {
                localX = globX;
                localY = globY;
            }
        }

        /// <summary>
        /// True when this sprite's global center lies strictly inside the other bounds; a center
        /// exactly on an edge counts as a miss, and this sprite's own size plays no part.
        /// </summary>
        public bool ObjectHitTest(SpriteBounds otherObjectBounds)
        {
            var thisSpriteBounds = GlobalBounds;
            float thisX = thisSpriteBounds.MidX;
            float thisY = thisSpriteBounds.MidY;
            if (thisX > otherObjectBounds.Left &&
                thisX < otherObjectBounds.Right &&
                thisY > otherObjectBounds.Top &&
                thisY < otherObjectBounds.Bottom)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Like ObjectHitTest, but only the vertical position of the center is compared.
        /// </summary>
        public bool ObjectHitTestVerticalOnly(SpriteBounds otherObjectBounds)
        {
            var thisSpriteBounds = GlobalBounds;
            float thisY = thisSpriteBounds.MidY;
            if (thisY > otherObjectBounds.Top &&
                thisY < otherObjectBounds.Bottom)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses strict comparisons, so a touch exactly on an edge misses; the bounds follow the
        /// uniform Scale only.
        /// </summary>
        public virtual bool TouchHitTest(SpriteTouchedEventArgs touchArgs)
        {
            var globBounds = GlobalBounds;
            if (touchArgs.X > globBounds.Left &&
                touchArgs.X < globBounds.Right &&
                touchArgs.Y > globBounds.Top &&
                touchArgs.Y < globBounds.Bottom)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Places the anchor point at the given global position, converting it through the parent
        /// first.
        /// </summary>
        public void SetPositionGlobal(float globalX, float globalY)
        {
            LocationLocal(out float localX, out float localY, globalX, globalY);

            X = localX;
            Y = localY;
        }


        public void SetPosition(float x, float y)
        {
            X = x;
            Y = y;
        }


        /// <summary>
        /// Clamps the sprite's unscaled box, not its anchor point, into the range in parent-local
        /// units. With W 20, AnchorX 0.5, target x 5 and range 0 to 100, tryLeft is -5, it is
        /// clamped to 0, and X becomes 10.
        /// </summary>
        public void SetPositionGlobalLimited(float globalX, float globalY, float minLocalX, float maxLocalX, float minLocalY, float maxLocalY)
        {
            LocationLocal(out float localX, out float localY, globalX, globalY);

            float tryLeft = localX - (_w * _anchorX);
            float tryTop = localY - (_h * _anchorY);

            Left = Shared.Helpers.MathHelper.Clamp(tryLeft, minLocalX, maxLocalX - _w);
            Top = Shared.Helpers.MathHelper.Clamp(tryTop, minLocalY, maxLocalY - _h);
        }

        /// <summary>
        /// Applies the same clamping as SetPositionGlobalLimited, with the position already given
        /// in parent-local units.
        /// </summary>
        public void SetPositionLimited(float x, float y, float minX, float maxX, float minY, float maxY)
        {
            float tryLeft = x - (_w * _anchorX);
            float tryTop = y - (_h * _anchorY);

            Left = Shared.Helpers.MathHelper.Clamp(tryLeft, minX, maxX - _w);
            Top = Shared.Helpers.MathHelper.Clamp(tryTop, minY, maxY - _h);
        }


        /// <summary>
        /// Passing true subscribes the handler to all three touch events and makes the sprite
        /// touchable. Passing false unsubscribes it and turns touch off even if other handlers
        /// remain, and a null handler is ignored only on removal.
        /// </summary>
        public virtual void AddTouchEventListener(SpriteTouchedEventHandler touchMethod, bool add)
        {
            if (add == true)
            {
                IsTouchable = true;
                this.TOUCH_DOWN += touchMethod;
                this.TOUCH_MOVED += touchMethod;
                this.TOUCH_UP += touchMethod;
            }
            else
            {
                if (touchMethod != null)
                {
                    IsTouchable = false;
                    this.TOUCH_DOWN -= touchMethod;
                    this.TOUCH_MOVED -= touchMethod;
                    this.TOUCH_UP -= touchMethod;
                }
            }
        }


        /// <summary>
        /// A sprite belongs to at most one parent, so it is detached first; re-adding a child that
        /// is already here moves it to the end, which ToFront relies on. A null child is ignored.
        /// </summary>
        public void AddChild(ISprite child)
        {
            if (child == null)
                return;

            child.RemoveFromParent();
            _children.Add(child);
            child.Parent = this;
        }


        /// <summary>
        /// The child is detached before the insert, so if it was already in this list the later
        /// indices have shifted by one. An index above Count throws ArgumentOutOfRangeException.
        /// </summary>
        public void AddChildAt(int ind, ISprite child)
        {
            if (child == null)
                return;

            child.RemoveFromParent();

            _children.Insert(ind, child);
            child.Parent = this;
        }


        /// <summary>
        /// Matches by UID rather than by reference and removes every entry with that UID; Parent is
        /// cleared even when nothing was removed.
        /// </summary>
        public void RemoveChild(ISprite child)
        {
            if (child == null)
                return;

            Children.RemoveAll(delegate (ISprite x)
                              {
                                  return x?.UID == child.UID;
                              });

            child.Parent = null;
        }


        public void AddToParent(ISprite parent)
        {
            RemoveFromParent();

            if (parent != null)
                parent.AddChild(this);
        }


        /// <summary>
        /// Does nothing for a sprite without a parent.
        /// </summary>
        public void RemoveFromParent()
        {
            var parent = Parent;

            if (parent != null)
            {
                parent.RemoveChild(this);
                Parent = null;
            }
        }


        /// <summary>
        /// Moves this sprite to the end of its parent's list, so it is drawn last and appears on
        /// top.
        /// </summary>
        public void ToFront()
        {
            var parent = Parent;

            if (parent != null)
                AddToParent(parent);
        }


        /// <summary>
        /// Reinserts the sprite at index 0 so it is drawn first, behind its siblings.
        /// </summary>
        public void ToBack()
        {
            var parent = Parent;

            if (parent != null)
            {
                RemoveFromParent();
                parent.AddChildAt(0, this);
            }
        }


        /// <summary>
        /// Counts all descendants but not this sprite: two children, one of which has three
        /// children of its own, give 2 + 3 = 5.
        /// </summary>
        public int GetTotalChildren()
        {
            int total = 0;

            if (this.Children.Count > 0)
            {
                for (var k = this.Children.Count - 1; k >= 0; k--)
                {
                    total++;

                    var child = Children[k];
                    total += (child != null) ? child.GetTotalChildren() : 0;

                }
            }

            return total;
        }


        protected void _ClearSubscribers(SpriteTouchedEventHandler tw)
        {
            if (tw != null)
                foreach (Delegate d in tw.GetInvocationList())
                    tw -= d as SpriteTouchedEventHandler;
        }


        protected void _ClearSubscribers(SpriteSequenceEventHandler tw)
        {
            if (tw != null)
                foreach (Delegate d in tw.GetInvocationList())
                    tw -= d as SpriteSequenceEventHandler;
        }


        protected void ClearSubscribers<T>(System.EventHandler<T> e) where T : System.EventArgs
        {
            if (e != null)
                foreach (Delegate d in e.GetInvocationList())
                    e -= d as System.EventHandler<T>;
        }


        protected virtual void _ClearSubscriberList()
        {
            _ClearSubscribers(TOUCH_DOWN);
            _ClearSubscribers(TOUCH_MOVED);
            _ClearSubscribers(TOUCH_UP);

            _ClearSubscribers(TIMER_FIRED);
            _ClearSubscribers(TIMER_STARTED);
            _ClearSubscribers(SPRITE_SEQUENCE_COMPLETE);
        }
    }
}
