// Stand-in for Android.Widget: text views, buttons, compound buttons (check box, radio button,
// switch), images, seek and progress bars, and the linear (with weights), relative (with its rules),
// frame and scroll layouts. Each reads its own android: attributes from a layout, as the real
// constructors do.
using System;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
    public enum Orientation
    {
        Horizontal = 0, Vertical = 1,
    }

    public class TextView : View
    {
        string text = "";

        public TextView(Context context) : base(context) { }

        public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            text = (attrs as Attrs)?.String("text") ?? "";
        }


        public string Text
        {
            get => text;
            set
            {
                text = value ?? "";
                TextFormatted = null;
                RequestLayout();
            }
        }

        /// <summary>The spanned text last given to SetText, or null after Text was set.</summary>
        public ICharSequence TextFormatted { get; private set; }

        /// <summary>14sp until set.</summary>
        public Paint Paint { get; } = new Paint { TextSize = 14 * AndroidHost.Density };

        /// <summary>No text is ever selected.</summary>
        public int SelectionStart => -1;
        public int SelectionEnd => -1;

        public ActionMode.ICallback CustomSelectionActionModeCallback { get; set; }

        public void SetText(ICharSequence text, BufferType type)
        {
            Text = text?.ToString();
            TextFormatted = text;
        }

        public void SetTextColor(Color color) => Paint.Color = color;

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            // Every unit except Px is multiplied by AndroidHost.Density in this stub, so with a
            // density of 2, SetTextSize(Sp, 14) gives 28px. On Android, Sp also follows the user's
            // font scale, and Pt, In and Mm are converted by the screen's dpi instead.
            Paint.TextSize = unit == ComplexUnitType.Px ? size : size * AndroidHost.Density;
            RequestLayout();
        }

        /// <summary>
        /// This does nothing in this stub, so the measured line height stays 1.2 times the text
        /// size. Android's SetLineSpacing adds the extra amount and multiplies by the factor.
        /// </summary>
        public void SetLineSpacing(float add, float mult) { }

        /// <summary>
        /// This setter and the two after it do nothing in this stub. On Android they make the text
        /// selectable, select all of it on focus, and draw the four drawables around the text at
        /// their intrinsic sizes.
        /// </summary>
        public void SetTextIsSelectable(bool selectable) { }

        public void SetSelectAllOnFocus(bool selectAllOnFocus) { }

        public void SetCompoundDrawablesWithIntrinsicBounds(Drawable left, Drawable top, Drawable right, Drawable bottom) { }

        /// <summary>Each line as wide as its text, broken where it meets the room's width.</summary>
        internal override (int Width, int Height) MeasureContent(int width, int height)
        {
            int lineHeight = (int)System.Math.Ceiling(Paint.TextSize * 1.2f);
            if (text.Length == 0)
            {
                return (0, lineHeight);
            }
            var widths = text.Split('\n').Select(line => (int)System.Math.Ceiling(Paint.MeasureText(line))).ToList();
            int lines = widths.Sum(w => width > 0 ? System.Math.Max(1, (w + width - 1) / width) : 1);
            return (widths.Max(), lines * lineHeight);
        }

        public enum BufferType
        {
            Spannable = 1,
        }
    }

    public class Button : TextView
    {
        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
            Focusable = true;
        }
    }

    public class CompoundButton : Button
    {
        bool isChecked;


        public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            isChecked = (attrs as Attrs)?.Bool("checked") ?? false;
        }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        public virtual void Toggle() => Checked = !Checked;

        /// <summary>The button (32dp square) before the text.</summary>
        internal override (int Width, int Height) MeasureContent(int width, int height)
        {
            int button = (int)(32 * AndroidHost.Density);
            var (w, h) = base.MeasureContent(System.Math.Max(0, width - button), height);
            return (w + button, System.Math.Max(h, button));
        }

        /// <summary>A click toggles first, then clicks.</summary>
        public override bool PerformClick()
        {
            Toggle();
            return base.PerformClick();
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }

            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        /// <summary>A checked radio button stays checked when tapped.</summary>
        public override void Toggle()
        {
            if (!Checked)
            {
                Checked = true;
            }
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // Only an @drawable/ reference is read here, and anything else leaves Drawable null.
            // On Android, src also accepts other references, such as @mipmap/ or a colour.
            if ((attrs as Attrs)?.Raw("src") is string src && src.StartsWith("@drawable/"))
            {
                SetImageResource(AndroidHost.Resources.Table.IdOf("drawable", src.Substring(10)));
            }
        }

        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public ImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

        public Drawable Drawable { get; private set; }

        public void SetImageResource(int resId) => Drawable = resId == 0 ? null : Context.GetDrawable(resId);
    }

    public class ImageButton : ImageView
    {
        /// <summary>
        /// Only Clickable is set in this stub. Android's ImageButton also makes itself focusable.
        /// </summary>
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
    }

    public class ProgressBar : View
    {
        int progress;


        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Max = (int)((attrs as Attrs)?.Number("max") ?? 100);
        }

        public int Max { get; set; } = 100;

        public int Progress
        {
            get => progress;
            set => ChangeProgress(value, false);
        }

        internal virtual void ChangeProgress(int value, bool fromUser) => progress = System.Math.Clamp(value, 0, Max);
    }

    public class SeekBar : ProgressBar
    {
        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>The thumb (32dp high) that a finger moves along the bar.</summary>
        internal override (int Width, int Height) MeasureContent(int width, int height) => (0, (int)(32 * AndroidHost.Density));

        internal override void ChangeProgress(int value, bool fromUser)
        {
            int old = Progress;
            base.ChangeProgress(value, fromUser);
            if (Progress != old)
            {
                ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, Progress, fromUser));
            }
        }

        /// <summary>A touch moves the thumb to where it falls along the bar.</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            // A disabled bar still consumes the touch and returns true here, while Android's seek
            // bar returns false. The position here is taken across the full width, so on a 200px
            // bar with Max 100 a touch at x 50 gives 25; Android first takes off the padding and
            // thumb offset and reports tracking start and stop.
            if (Enabled && Width > 0)
            {
                ChangeProgress((int)System.Math.Round(e.GetX() / Width * Max), true);
            }
            return true;
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }
            public int Progress { get; }
            public bool FromUser { get; }
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);

        internal override ViewGroup.LayoutParams ConvertLayoutParams(ViewGroup.LayoutParams lp) => lp as LayoutParams ?? new LayoutParams(lp);

        internal override ViewGroup.LayoutParams GenerateLayoutParams(Attrs attrs) => new LayoutParams(attrs);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            internal LayoutParams(Attrs attrs) : base(attrs) { }

            public GravityFlags Gravity { get; set; }
        }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool FullScroll(FocusSearchDirection direction)
        {
            // The scroll jumps at once and the method always returns true in this stub. Android's
            // FullScroll scrolls smoothly, moves focus to the edge view, and reports whether it
            // handled the move.
            ScrollY = direction == FocusSearchDirection.Up ? 0 : System.Math.Max(0, (GetChildAt(0)?.Height ?? 0) - Height);
            return true;
        }

        /// <summary>
        /// The x argument is ignored, and y is stored without clamping, so a negative y or one past
        /// the child's height stays as given. Android's ScrollView clamps the position to the
        /// child's bounds.
        /// </summary>
        public void ScrollTo(int x, int y) => ScrollY = y;

        /// <summary>The child may be as tall as it likes.</summary>
        internal override (int Width, int Height) MeasureContent(int width, int height)
        {
            var (w, h) = base.MeasureContent(width, Unbounded);
            return (w, System.Math.Min(h, height));
        }
    }

    /// <summary>Each child is placed by its rules: against the parent's edges or centre, or beside a
    /// sibling (a gone sibling stands in with its own rule of the same kind); without rules, top left.
    /// Where the layout's size comes from its content, its end and centre rules follow that size.</summary>
    public class RelativeLayout : ViewGroup
    {
        /// <summary>
        /// Only these four sibling rules and the six parent rules read in LayoutParams exist in
        /// this stub. Android's RelativeLayout also has rules for aligning to a sibling's edges or
        /// baseline, for centreInParent, and left/right forms of the start/end rules; here those
        /// are not read, so such a child falls back to the top left.
        /// </summary>
        static readonly string[] ruleNames = { "toStartOf", "toEndOf", "above", "below" };

        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }

        internal override ViewGroup.LayoutParams ConvertLayoutParams(ViewGroup.LayoutParams lp) => lp as LayoutParams ?? new LayoutParams(lp);

        internal override ViewGroup.LayoutParams GenerateLayoutParams(Attrs attrs) => new LayoutParams(attrs);

        internal override (int Width, int Height) MeasureContent(int width, int height)
        {
            var placed = new System.Collections.Generic.HashSet<View>();
            int w = 0, h = 0;
            // Anchors first: a child waits for the siblings it is placed beside.
            while (placed.Count < ChildCount)
            {
                var child = Children.FirstOrDefault(c => !placed.Contains(c) && ruleNames.All(r => Anchor(c, r) is not View a || placed.Contains(a)))
                    ?? Children.First(c => !placed.Contains(c));
                var lp = (LayoutParams)child.LayoutParameters;
                var m = Margins(child);
                int? left = Edge(child, "toEndOf", (a, p) => p.X + a.MeasuredWidth + Margins(a).Right + m.Left);
                int? right = Edge(child, "toStartOf", (a, p) => p.X - Margins(a).Left - m.Right);
                int? top = Edge(child, "below", (a, p) => p.Y + a.MeasuredHeight + Margins(a).Bottom + m.Top);
                int? bottom = Edge(child, "above", (a, p) => p.Y - Margins(a).Top - m.Bottom);
                left = lp.Is("alignParentStart") ? PaddingLeft + m.Left : left;
                right = lp.Is("alignParentEnd") && ExactWidth ? PaddingLeft + width - m.Right : right;
                top = lp.Is("alignParentTop") ? PaddingTop + m.Top : top;
                bottom = lp.Is("alignParentBottom") && ExactHeight ? PaddingTop + height - m.Bottom : bottom;
                int roomWidth = Math.Max(0, (right ?? PaddingLeft + width - m.Right) - (left ?? PaddingLeft + m.Left));
                int roomHeight = Math.Max(0, (bottom ?? PaddingTop + height - m.Bottom) - (top ?? PaddingTop + m.Top));
                child.Measure(roomWidth, roomHeight, ExactWidth, ExactHeight, left != null && right != null ? roomWidth : null, top != null && bottom != null ? roomHeight : null);
                bool centerH = lp.Is("centerHorizontal"), centerV = lp.Is("centerVertical");
                lp.X = left ?? (right - child.MeasuredWidth) ?? (centerH && ExactWidth ? PaddingLeft + (width - child.MeasuredWidth) / 2 : PaddingLeft + m.Left);
                lp.Y = top ?? (bottom - child.MeasuredHeight) ?? (centerV && ExactHeight ? PaddingTop + (height - child.MeasuredHeight) / 2 : PaddingTop + m.Top);
                placed.Add(child);
                w = Math.Max(w, lp.X + child.MeasuredWidth + m.Right - PaddingLeft);
                h = Math.Max(h, lp.Y + child.MeasuredHeight + m.Bottom - PaddingTop);
            }
            foreach (var child in Children)
            {
                var lp = (LayoutParams)child.LayoutParameters;
                var m = Margins(child);
                if (!ExactWidth && lp.Is("alignParentEnd"))
                {
                    lp.X = PaddingLeft + w - m.Right - child.MeasuredWidth;
                }
                else if (!ExactWidth && lp.Is("centerHorizontal") && Anchor(child, "toEndOf") == null && Anchor(child, "toStartOf") == null)
                {
                    lp.X = PaddingLeft + (w - child.MeasuredWidth) / 2;
                }
                if (!ExactHeight && lp.Is("alignParentBottom"))
                {
                    lp.Y = PaddingTop + h - m.Bottom - child.MeasuredHeight;
                }
                else if (!ExactHeight && lp.Is("centerVertical") && Anchor(child, "below") == null && Anchor(child, "above") == null)
                {
                    lp.Y = PaddingTop + (h - child.MeasuredHeight) / 2;
                }
            }
            return (w, h);
        }

        internal override void LayoutChildren()
        {
            foreach (var child in Children.ToList())
            {
                var lp = (LayoutParams)child.LayoutParameters;
                child.Layout(lp.X, lp.Y, lp.X + child.MeasuredWidth, lp.Y + child.MeasuredHeight);
            }
        }

        /// <summary>The sibling that a rule names; for a gone one, the sibling its own rule names.</summary>
        View Anchor(View child, string rule)
        {
            var anchor = child;
            do
            {
                int id = ((LayoutParams)anchor.LayoutParameters).Rules.TryGetValue(rule, out int i) ? i : 0;
                anchor = id == 0 ? null : Children.FirstOrDefault(c => c.Id == id && c != child);
            }
            while (anchor != null && anchor.Visibility == ViewStates.Gone);
            return anchor;
        }

        /// <summary>An edge beside the rule's sibling, as placed in this pass.</summary>
        int? Edge(View child, string rule, Func<View, LayoutParams, int> edge)
        {
            return Anchor(child, rule) is View a ? edge(a, (LayoutParams)a.LayoutParameters) : null;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

            internal LayoutParams(Attrs attrs) : base(attrs)
            {
                foreach (string rule in ruleNames.Concat(new[] { "alignParentStart", "alignParentEnd", "alignParentTop", "alignParentBottom", "centerHorizontal", "centerVertical" }))
                {
                    string value = attrs.Raw("layout_" + rule);
                    if (value != null && value.Contains('/'))
                    {
                        Rules[rule] = AndroidHost.Resources.Table.IdOf("id", value.Substring(value.IndexOf('/') + 1));
                    }
                    else if (attrs.Bool("layout_" + rule) == true)
                    {
                        Rules[rule] = -1;
                    }
                }
            }

            /// <summary>The rules from the layout: a sibling's id, or -1 for those that are true or false.</summary>
            internal System.Collections.Generic.Dictionary<string, int> Rules { get; } = new System.Collections.Generic.Dictionary<string, int>();

            /// <summary>Where the last measure placed the child.</summary>
            internal int X { get; set; }
            internal int Y { get; set; }

            internal bool Is(string rule) => Rules.ContainsKey(rule);
        }
    }

    /// <summary>Children one after another, down (vertical) or across (horizontal).</summary>
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = (attrs as Attrs)?["orientation"] == "vertical" ? Orientation.Vertical : Orientation.Horizontal;
        }

        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

        public Orientation Orientation { get; set; }

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams() => Orientation == Orientation.Vertical
            ? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
            : new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);

        internal override ViewGroup.LayoutParams ConvertLayoutParams(ViewGroup.LayoutParams lp) => lp as LayoutParams ?? new LayoutParams(lp);

        internal override ViewGroup.LayoutParams GenerateLayoutParams(Attrs attrs) => new LayoutParams(attrs);

        internal override (int Width, int Height) MeasureContent(int width, int height) => MeasureLine(width, height, Orientation == Orientation.Vertical);

        internal override void LayoutChildren() => LayoutLine(Orientation == Orientation.Vertical);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

            internal LayoutParams(Attrs attrs) : base(attrs)
            {
                Weight = attrs.Number("layout_weight") ?? 0;
            }

            public GravityFlags Gravity { get; set; }

            /// <summary>The child's share of the room its siblings leave.</summary>
            public float Weight { get; set; }
        }
    }
}
