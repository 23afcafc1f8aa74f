// Stand-in for Android.Views: View and ViewGroup (a view tree with ids, visibility, layout params,
// touch and click, attach and detach, and a plain measure and layout pass that fires LayoutChange),
// MotionEvent, Window, ActionMode, menus and the enums the app uses. A ViewGroup hands a touch to
// the top child under it, which then gets the rest of the gesture, as Android's does.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0, Invisible = 4, Gone = 8,
    }

    [Flags]
    public enum GravityFlags
    {
        CenterVertical = 16, Center = 17,
    }

    public enum MotionEventActions
    {
        Down = 0, Up = 1, Move = 2, Cancel = 3, Mask = 255,
    }

    public enum FocusSearchDirection
    {
        Up = 33,
    }

    public enum ViewFocusability
    {
        NotFocusable = 0, FocusableAuto = 16,
    }

    public static class ViewConfiguration
    {
        /// <summary>Milliseconds, as on Android 10.</summary>
        public static int LongPressTimeout => 400;
    }

    public class MotionEvent : Java.Lang.Object
    {
        float x, y;

        public MotionEventActions Action { get; private set; }

        public float GetX() => x;

        public float GetY() => y;

        /// <summary>
        /// Only the action, x and y are kept; the times and meta state that Android's event carries
        /// are dropped.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent { Action = action, x = x, y = y };
        }
    }

    public class View : Java.Lang.Object
    {
        internal const int Unbounded = int.MaxValue / 4;

        ViewGroup.LayoutParams layoutParameters;
        ViewStates visibility = ViewStates.Visible;
        EventHandler click;
        EventHandler<LongClickEventArgs> longClick;
        float translationY;
        bool layoutRequested = true;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
            if (attrs is Attrs a)
            {
                Id = a.Raw("id") is string id && id.Contains('/') ? AndroidHost.Resources.Table.IdOf("id", id.Substring(id.IndexOf('/') + 1)) : -1;
                Visibility = a["visibility"] switch { "invisible" => ViewStates.Invisible, "gone" => ViewStates.Gone, _ => ViewStates.Visible };
                MinimumHeight = a.Size("minHeight") ?? 0;
                int padding = a.Size("padding") ?? 0;
                // Only padding, paddingStart, paddingTop, paddingEnd and paddingBottom are read,
                // and start and end always map to left and right. Android also reads paddingLeft,
                // paddingRight, paddingHorizontal and paddingVertical, and it swaps start and end
                // in right-to-left layouts.
                SetPadding(a.Size("paddingStart") ?? padding, a.Size("paddingTop") ?? padding, a.Size("paddingEnd") ?? padding, a.Size("paddingBottom") ?? padding);
                // Only a @drawable/ background is taken, so a color such as #FFFFFF or an @color/
                // value leaves Background null, where Android makes a ColorDrawable.
                if (a.Raw("background") is string background && background.StartsWith("@drawable/"))
                {
                    SetBackgroundResource(AndroidHost.Resources.Table.IdOf("drawable", background.Substring(10)));
                }
            }
        }



        protected View(IntPtr javaReference, JniHandleOwnership transfer) : this(AndroidHost.Application) { }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public ViewGroup Parent { get; internal set; }
        public bool IsAttachedToWindow { get; private set; }

        public ViewStates Visibility
        {
            get => visibility;
            set
            {
                // Any change here asks for layout, so the next pass fires LayoutChange on this
                // view. Android requests layout only when Gone is entered or left.
                if (visibility != value)
                {
                    visibility = value;
                    RequestLayout();
                }
            }
        }

        public bool Enabled { get; set; } = true;
        public bool Pressed { get; set; }
        public float Alpha { get; set; } = 1;
        public bool Focusable { get; set; }
        public bool Clickable { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool LongClickable { get; set; }
        public bool Selected { get; set; }
        public bool HasFocus { get; private set; }
        public bool ClipToOutline { get; set; }
        public bool DrawingCacheEnabled { get; set; }
        public Drawable Background { get; private set; }
        public Animation Animation { get; internal set; }

        public ViewGroup.LayoutParams LayoutParameters
        {
            get => layoutParameters;
            set
            {
                layoutParameters = value;
                RequestLayout();
            }
        }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        /// <summary>The least height that the content may give the view.</summary>
        internal int MinimumHeight { get; set; }

        /// <summary>How far the content is scrolled up (ScrollView, RecyclerView).</summary>
        public int ScrollY { get; internal set; }

        /// <summary>Subscribing makes the view clickable, as setOnClickListener does.</summary>
        public event EventHandler Click
        {
            add { Clickable = true; click += value; }
            remove { click -= value; }
        }

        public event EventHandler<LongClickEventArgs> LongClick
        {
            add { LongClickable = true; longClick += value; }
            remove { longClick -= value; }
        }

        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root, root != null);

        public View FindViewById(int id) => FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        internal virtual View FindViewTraversal(int id) => Id == id ? this : null;

        public void SetFocusable(ViewFocusability focusable) => Focusable = focusable != ViewFocusability.NotFocusable;

        public void ClearFocus()
        {
            if (HasFocus)
            {
                HasFocus = false;
                FocusChange?.Invoke(this, new FocusChangeEventArgs(false));
            }
        }

        public virtual bool PerformClick()
        {
            if (click == null)
            {
                return false;
            }
            click(this, EventArgs.Empty);
            return true;
        }

        public bool PerformLongClick()
        {
            var args = new LongClickEventArgs(true);
            longClick?.Invoke(this, args);
            return longClick != null && args.Handled;
        }

        /// <summary>The Touch handlers first (an unhandled event goes on), then OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            if (Enabled && Touch != null)
            {
                var args = new TouchEventArgs(true, e);
                Touch(this, args);
                if (args.Handled)
                {
                    return true;
                }
            }
            return OnTouchEvent(e);
        }

        /// <summary>A clickable view takes the gesture and clicks on Up.</summary>
        public virtual bool OnTouchEvent(MotionEvent e)
        {
            if (!Clickable && !LongClickable)
            {
                return false;
            }
            // A Move also clears Pressed here, so a finger that moves shows the view unpressed,
            // while Android keeps it pressed while the finger stays within the view.
            Pressed = Enabled && (e.Action & MotionEventActions.Mask) == MotionEventActions.Down;
            // An Up clicks even when the finger has left the view, and holding never long-clicks
            // here. Android checks the bounds, and it posts a long press after LongPressTimeout.
            if (Enabled && Clickable && (e.Action & MotionEventActions.Mask) == MotionEventActions.Up)
            {
                PerformClick();
            }
            return true;
        }

        public void SetBackgroundResource(int resid) => Background = resid == 0 ? null : Context.GetDrawable(resid);

        /// <summary>
        /// The color is not kept here, while Android sets a ColorDrawable of that color.
        /// </summary>
        public void SetBackgroundColor(Color color) => Background = new Drawable(0);

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
            RequestLayout();
        }

        /// <summary>Views are not rendered: there is nothing to draw.</summary>
        public virtual void Draw(Canvas canvas) { }

        public float GetY() => Top + translationY;

        public void SetY(float y) => translationY = y - Top;

        public void BringToFront() => Parent?.MoveToFront(this);

        /// <summary>
        /// This frame never shrinks for an on-screen keyboard, as Android's does.
        /// </summary>
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            outRect.Left = 0;
            outRect.Top = AndroidHost.StatusBarHeightPixels;
            outRect.Right = AndroidHost.ScreenWidthPixels;
            outRect.Bottom = AndroidHost.ScreenHeightPixels;
        }

        /// <summary>Visible, as are its parents, in a window that is on screen.</summary>
        internal bool IsShown
        {
            get
            {
                var view = this;
                for (; view.Parent != null; view = view.Parent)
                {
                    if (view.Visibility != ViewStates.Visible)
                    {
                        return false;
                    }
                }
                return view.Visibility == ViewStates.Visible && AndroidHost.Windows.Any(w => w.DecorView == view && w.IsShown);
            }
        }

        /// <summary>Marks this view and its parents for the next layout pass, and posts that pass.</summary>
        public void RequestLayout()
        {
            for (var view = this; view != null; view = view.Parent)
            {
                view.layoutRequested = true;
            }
            AndroidHost.ScheduleTraversal();
        }

        public void Invalidate() { }

        public void StartAnimation(Animation animation)
        {
            ClearAnimation();
            Animation = animation;
            animation.Start(this);
        }

        /// <summary>A running animation's end is posted to the main thread, as Android does.</summary>
        public void ClearAnimation()
        {
            var cleared = Animation;
            Animation = null;
            if (cleared != null)
            {
                AndroidHost.Post(() => cleared.End(this));
            }
        }

        protected virtual void OnAttachedToWindow() { }

        protected virtual void OnDetachedFromWindow() { }

        internal virtual void DispatchAttachedToWindow()
        {
            IsAttachedToWindow = true;
            OnAttachedToWindow();
        }

        internal virtual void DispatchDetachedFromWindow()
        {
            ClearAnimation();
            OnDetachedFromWindow();
            IsAttachedToWindow = false;
        }

        /// <summary>Sizes this view within the room its parent gives: a fixed size; the room itself for
        /// match_parent when the parent's size is known (exact); otherwise its content, capped by the room.
        /// A parent may set the size in place of the layout params' (a weight's share, match_parent
        /// once its own size is known).</summary>
        internal void Measure(int maxWidth, int maxHeight, bool exactWidth = true, bool exactHeight = true, int? setWidth = null, int? setHeight = null)
        {
            if (visibility == ViewStates.Gone)
            {
                MeasuredWidth = MeasuredHeight = 0;
                return;
            }
            int lw = setWidth ?? layoutParameters?.Width ?? ViewGroup.LayoutParams.MatchParent;
            int lh = setHeight ?? layoutParameters?.Height ?? ViewGroup.LayoutParams.MatchParent;
            ExactWidth = lw >= 0 || (lw == ViewGroup.LayoutParams.MatchParent && exactWidth);
            ExactHeight = lh >= 0 || (lh == ViewGroup.LayoutParams.MatchParent && exactHeight && maxHeight < Unbounded / 2);
            int width = lw >= 0 ? lw : maxWidth, height = lh >= 0 ? lh : maxHeight;
            var (cw, ch) = MeasureContent(Math.Max(0, width - PaddingLeft - PaddingRight), Math.Max(0, height - PaddingTop - PaddingBottom));
            MeasuredWidth = ExactWidth ? width : Math.Min(cw + PaddingLeft + PaddingRight, maxWidth);
            MeasuredHeight = ExactHeight ? height : Math.Min(Math.Max(ch + PaddingTop + PaddingBottom, MinimumHeight), maxHeight);
        }

        /// <summary>Whether this view's size was known before its content was measured, as its
        /// match_parent children need.</summary>
        internal bool ExactWidth { get; private set; }
        internal bool ExactHeight { get; private set; }

        /// <summary>The content's size within the given room, padding excluded.</summary>
        internal virtual (int Width, int Height) MeasureContent(int width, int height) => (0, 0);

        /// <summary>Places the view; LayoutChange fires when its bounds change or it asked for layout.</summary>
        internal void Layout(int left, int top, int right, int bottom)
        {
            int oldLeft = Left, oldTop = Top, oldRight = Right, oldBottom = Bottom;
            bool changed = left != oldLeft || top != oldTop || right != oldRight || bottom != oldBottom;
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            if (changed || layoutRequested)
            {
                layoutRequested = false;
                LayoutChildren();
                LayoutChange?.Invoke(this, new LayoutChangeEventArgs(this, left, top, right, bottom, oldLeft, oldTop, oldRight, oldBottom));
            }
        }

        internal virtual void LayoutChildren() { }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public MotionEvent Event { get; }
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }

            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus) { HasFocus = hasFocus; }

            public bool HasFocus { get; }
        }

        public class LayoutChangeEventArgs : EventArgs
        {
            public LayoutChangeEventArgs(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom)
            {
                V = v;
                Left = left;
                Top = top;
                Right = right;
                Bottom = bottom;
                OldLeft = oldLeft;
                OldTop = oldTop;
                OldRight = oldRight;
                OldBottom = oldBottom;
            }

            public View V { get; }
            public int Left { get; }
            public int Top { get; }
            public int Right { get; }
            public int Bottom { get; }
            public int OldLeft { get; }
            public int OldTop { get; }
            public int OldRight { get; }
            public int OldBottom { get; }
        }
    }

    /// <summary>
    /// Android's ViewGroup is abstract and lays out nothing itself. This one can be made directly
    /// and acts as a frame through MeasureContent and LayoutChildren.
    /// </summary>
    public class ViewGroup : View
    {
        readonly List<View> children = new List<View>();
        View touchTarget;

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public void AddView(View child) => AddView(child, child.LayoutParameters ?? GenerateDefaultLayoutParams());

        /// <summary>Params of another group's type are converted to this group's type, as Android does.</summary>
        public void AddView(View child, LayoutParams lp)
        {
            if (child.Parent != null)
            {
                // Android throws Java.Lang.IllegalStateException with this message, whereas this
                // stub throws InvalidOperationException.
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.LayoutParameters = ConvertLayoutParams(lp);
            child.Parent = this;
            children.Add(child);
            if (IsAttachedToWindow)
            {
                child.DispatchAttachedToWindow();
            }
            RequestLayout();
        }

        public void RemoveView(View view)
        {
            if (children.Remove(view))
            {
                if (view.IsAttachedToWindow)
                {
                    view.DispatchDetachedFromWindow();
                }
                view.Parent = null;
                RequestLayout();
            }
        }

        public void RemoveAllViews()
        {
            foreach (var child in children.ToList())
            {
                RemoveView(child);
            }
        }

        public void SetClipChildren(bool clipChildren) { }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        /// <summary>A Down goes to the top visible child under it that takes it, unless this group
        /// intercepts it; the rest of the gesture follows the Down. What no child takes, this group gets.</summary>
        public override bool DispatchTouchEvent(MotionEvent e)
        {
            var action = e.Action & MotionEventActions.Mask;
            if (action == MotionEventActions.Down)
            {
                touchTarget = null;
                // OnInterceptTouchEvent is asked only on Down here. Android also asks on each
                // later event that a child holds, and on true it sends the child Cancel and takes
                // the rest of the gesture.
                if (!OnInterceptTouchEvent(e))
                {
                    foreach (var child in Enumerable.Reverse(children.ToList()))
                    {
                        float x = e.GetX() - child.Left, y = e.GetY() + ScrollY - child.GetY();
                        if (child.Visibility == ViewStates.Visible && x >= 0 && y >= 0 && x < child.Width && y < child.Height && DispatchToChild(child, e))
                        {
                            touchTarget = child;
                            return true;
                        }
                    }
                }
            }
            else if (touchTarget != null)
            {
                var target = touchTarget;
                if (action == MotionEventActions.Up || action == MotionEventActions.Cancel)
                {
                    touchTarget = null;
                }
                return DispatchToChild(target, e);
            }
            return base.DispatchTouchEvent(e);
        }

        bool DispatchToChild(View child, MotionEvent e)
        {
            return child.DispatchTouchEvent(MotionEvent.Obtain(0, 0, e.Action, e.GetX() - child.Left, e.GetY() + ScrollY - child.GetY(), 0));
        }

        internal void MoveToFront(View child)
        {
            children.Remove(child);
            children.Add(child);
            RequestLayout();
        }

        internal override View FindViewTraversal(int id)
        {
            if (Id == id)
            {
                return this;
            }
            foreach (var child in children)
            {
                var found = child.FindViewTraversal(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        internal override void DispatchAttachedToWindow()
        {
            base.DispatchAttachedToWindow();
            foreach (var child in children.ToList())
            {
                child.DispatchAttachedToWindow();
            }
        }

        internal override void DispatchDetachedFromWindow()
        {
            foreach (var child in children.ToList())
            {
                child.DispatchDetachedFromWindow();
            }
            base.DispatchDetachedFromWindow();
        }

        internal virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        internal virtual LayoutParams ConvertLayoutParams(LayoutParams lp) => lp;

        internal virtual LayoutParams GenerateLayoutParams(Attrs attrs) => new LayoutParams(attrs);

        /// <summary>Children are stacked on one another (a frame), each at its margins; when the frame's
        /// size comes from its content, its match_parent children then take that size.</summary>
        internal override (int Width, int Height) MeasureContent(int width, int height)
        {
            int w = 0, h = 0;
            foreach (var child in children)
            {
                var m = Margins(child);
                child.Measure(Math.Max(0, width - m.Left - m.Right), Math.Max(0, height - m.Top - m.Bottom), ExactWidth, ExactHeight);
                w = Math.Max(w, child.MeasuredWidth + m.Left + m.Right);
                h = Math.Max(h, child.MeasuredHeight + m.Top + m.Bottom);
            }
            foreach (var child in children)
            {
                var m = Margins(child);
                bool matchWidth = !ExactWidth && child.LayoutParameters?.Width == LayoutParams.MatchParent;
                bool matchHeight = !ExactHeight && child.LayoutParameters?.Height == LayoutParams.MatchParent;
                if (matchWidth || matchHeight)
                {
                    child.Measure(Math.Max(0, width - m.Left - m.Right), Math.Max(0, height - m.Top - m.Bottom), ExactWidth, ExactHeight,
                        matchWidth ? Math.Max(0, w - m.Left - m.Right) : null, matchHeight ? Math.Max(0, h - m.Top - m.Bottom) : null);
                }
            }
            return (w, h);
        }

        /// <summary>
        /// Each child sits at the top left plus its margins, and no layout_gravity is applied, as
        /// Android's FrameLayout would apply it.
        /// </summary>
        internal override void LayoutChildren()
        {
            foreach (var child in children.ToList())
            {
                var m = Margins(child);
                child.Layout(PaddingLeft + m.Left, PaddingTop + m.Top, PaddingLeft + m.Left + child.MeasuredWidth, PaddingTop + m.Top + child.MeasuredHeight);
            }
        }

        /// <summary>Children one after another, down or across (LinearLayout, RecyclerView). When the
        /// line's length is known, the room the others leave is shared among the weighted children by
        /// weight; otherwise a weighted child wraps its content.</summary>
        internal (int Width, int Height) MeasureLine(int width, int height, bool vertical)
        {
            int along = 0, across = 0, room = vertical ? height : width;
            bool exact = vertical ? ExactHeight : ExactWidth;
            float weights = children.Sum(Weight);
            foreach (var child in children.Where(c => !exact || Weight(c) == 0).Concat(children.Where(c => exact && Weight(c) > 0)))
            {
                var m = Margins(child);
                // Each weighted child gets its weight's part of what is left, as in Android: with
                // room 300, a fixed child of 100 and weights 1 and 2, the shares are 200*1/3=66,
                // then 134*2/2=134. Unlike Android, the child's own size is dropped rather than
                // added to its share, and weightSum is not read.
                int? size = Weight(child) == 0 ? null : exact ? (int)((room - along) * Weight(child) / weights) : LayoutParams.WrapContent;
                if (Weight(child) > 0 && exact)
                {
                    weights -= Weight(child);
                    size = Math.Max(0, size.Value - (vertical ? m.Top + m.Bottom : m.Left + m.Right));
                }
                child.Measure(Math.Max(0, width - m.Left - m.Right - (vertical ? 0 : along)), Math.Max(0, height - m.Top - m.Bottom - (vertical ? along : 0)), ExactWidth, ExactHeight,
                    vertical ? null : size, vertical ? size : null);
                along += vertical ? child.MeasuredHeight + m.Top + m.Bottom : child.MeasuredWidth + m.Left + m.Right;
                across = Math.Max(across, vertical ? child.MeasuredWidth + m.Left + m.Right : child.MeasuredHeight + m.Top + m.Bottom);
            }
            return vertical ? (across, along) : (along, across);
        }

        static float Weight(View child) => child.Visibility == ViewStates.Gone ? 0 : (child.LayoutParameters as Android.Widget.LinearLayout.LayoutParams)?.Weight ?? 0;

        internal void LayoutLine(bool vertical)
        {
            int x = PaddingLeft, y = PaddingTop;
            foreach (var child in children.ToList())
            {
                var m = Margins(child);
                child.Layout(x + m.Left, y + m.Top, x + m.Left + child.MeasuredWidth, y + m.Top + child.MeasuredHeight);
                if (vertical)
                {
                    y += child.MeasuredHeight + m.Top + m.Bottom;
                }
                else
                {
                    x += child.MeasuredWidth + m.Left + m.Right;
                }
            }
        }

        internal IEnumerable<View> Children => children;

        internal static (int Left, int Top, int Right, int Bottom) Margins(View child)
        {
            return child.LayoutParameters is MarginLayoutParams m && child.Visibility != ViewStates.Gone
                ? (m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin)
                : (0, 0, 0, 0);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }

            /// <summary>
            /// A missing layout_width or layout_height gives wrap_content here, where Android
            /// throws and asks for the attribute.
            /// </summary>
            internal LayoutParams(Attrs attrs) : this(attrs.Size("layout_width") ?? WrapContent, attrs.Size("layout_height") ?? WrapContent) { }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }

            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m)
                {
                    SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
                }
            }

            internal MarginLayoutParams(Attrs attrs) : base(attrs)
            {
                // Only layout_marginStart, Top, End and Bottom are read, with start and end mapped
                // to left and right. Android also reads layout_margin, layout_marginLeft, Right,
                // Horizontal and Vertical, which are ignored here.
                SetMargins(attrs.Size("layout_marginStart") ?? 0, attrs.Size("layout_marginTop") ?? 0, attrs.Size("layout_marginEnd") ?? 0, attrs.Size("layout_marginBottom") ?? 0);
            }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }

    public class TextureView : View
    {
        public TextureView(Context context) : base(context) { }
        public TextureView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>The surface exists once the view is on screen with a size.</summary>
        public bool IsAvailable => IsAttachedToWindow && Width > 0 && Height > 0;
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }

        public int WindowAnimations { get; set; }
    }

    /// <summary>A window: a decor frame holding the content frame. An activity's fills the screen below
    /// the status bar; a dialog's wraps its content unless SetLayout sizes it.</summary>
    public class Window : Java.Lang.Object
    {
        readonly ViewGroup decor;
        readonly Context context;

        internal Window(Context context, bool isDialog)
        {
            this.context = context;
            decor = new Android.Widget.FrameLayout(context);
            int size = isDialog ? ViewGroup.LayoutParams.WrapContent : ViewGroup.LayoutParams.MatchParent;
            DecorView.LayoutParameters = new ViewGroup.LayoutParams(size, size);
            if (!isDialog)
            {
                DecorView.SetPadding(0, AndroidHost.StatusBarHeightPixels, 0, 0);
            }
            Content = new Android.Widget.FrameLayout(context) { Id = 0x01020002 };
            decor.AddView(Content, new ViewGroup.LayoutParams(size, size));
        }

        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();

        public View DecorView => decor;

        internal ViewGroup Content { get; }

        /// <summary>An activity's window, and its dialogs' windows, are on screen while it is started.</summary>
        internal bool IsShown => !(context is Android.App.Activity activity) || activity.IsVisible;

        public void SetBackgroundDrawableResource(int resId) { }

        public void SetBackgroundDrawable(Drawable drawable) { }

        public void SetDimAmount(float amount) { }

        /// <summary>
        /// The gravity is not kept, so a dialog's decor is laid out at the top left by LayOut,
        /// where Android centers a dialog window by default.
        /// </summary>
        public void SetGravity(GravityFlags gravity) { }

        public void SetStatusBarColor(Color color) { }

        public void SetLayout(int width, int height)
        {
            DecorView.LayoutParameters = new ViewGroup.LayoutParams(width, height);
        }

        internal void Attach()
        {
            if (!DecorView.IsAttachedToWindow)
            {
                AndroidHost.Windows.Add(this);
                DecorView.DispatchAttachedToWindow();
                DecorView.RequestLayout();
            }
        }

        internal void Detach()
        {
            if (DecorView.IsAttachedToWindow)
            {
                AndroidHost.Windows.Remove(this);
                DecorView.DispatchDetachedFromWindow();
            }
        }

        internal void LayOut()
        {
            DecorView.Measure(AndroidHost.ScreenWidthPixels, AndroidHost.ScreenHeightPixels);
            DecorView.Layout(0, 0, DecorView.MeasuredWidth, DecorView.MeasuredHeight);
        }
    }

    public interface IMenuItem
    {
        Intent Intent { get; }
        int ItemId { get; }
    }

    public interface IMenu
    {
        int Size();
        IMenuItem GetItem(int index);
        void RemoveItem(int id);
    }

    public abstract class ActionMode : Java.Lang.Object
    {
        public interface ICallback
        {
            bool OnCreateActionMode(ActionMode mode, IMenu menu);
            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            void OnDestroyActionMode(ActionMode mode);
        }

        /// <summary>
        /// Android's Callback2 also has OnGetContentRect, which is absent here, so an override of
        /// it fails to compile.
        /// </summary>
        public abstract class Callback2 : Java.Lang.Object, ICallback
        {
            public abstract bool OnCreateActionMode(ActionMode mode, IMenu menu);
            public abstract bool OnPrepareActionMode(ActionMode mode, IMenu menu);
            public abstract bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            public abstract void OnDestroyActionMode(ActionMode mode);
        }
    }
}
