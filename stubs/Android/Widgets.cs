// Stand-in for Android.Widget: text views, buttons, compound buttons (check box, radio button,
// switch), images, seek and progress bars, and the linear, relative, frame and scroll layouts. Each
// reads its own android: attributes from a layout, as the real constructors do.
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
            if (attrs is Attrs a)
            {
                text = a.String("text") ?? "";
                if (a["textSize"] is string size)
                {
                    Paint.TextSize = AndroidHost.Resources.Table.DimensionOf(size);
                }
            }
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }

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
            Paint.TextSize = unit == ComplexUnitType.Px ? size : size * AndroidHost.Density;
            RequestLayout();
        }

        public void SetLineSpacing(float add, float mult) { }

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
            Normal = 0, Spannable = 1, Editable = 2,
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
            Clickable = true;
            Focusable = true;
        }

        public Button(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = (attrs as Attrs)?.Bool("clickable") ?? true;
            Focusable = true;
        }
    }

    public class CompoundButton : Button
    {
        bool isChecked;

        public CompoundButton(Context context) : base(context) { }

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
                    if (value && this is RadioButton && Parent is RadioGroup group)
                    {
                        foreach (var other in group.Children.OfType<RadioButton>().Where(r => r != this))
                        {
                            other.Checked = false;
                        }
                    }
                    CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
                }
            }
        }

        public virtual void Toggle() => Checked = !Checked;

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
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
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
        public ImageButton(Context context) : base(context)
        {
            Clickable = true;
        }

        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = (attrs as Attrs)?.Bool("clickable") ?? true;
        }

        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        public ImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context, attrs) { }
    }

    public class ProgressBar : View
    {
        int progress;

        public ProgressBar(Context context) : base(context) { }

        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs is Attrs a)
            {
                Max = (int)(a.Number("max") ?? 100);
                progress = (int)(a.Number("progress") ?? 0);
            }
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
        public SeekBar(Context context) : base(context)
        {
            Clickable = true;
        }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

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
        public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }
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
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ScrollY { get; private set; }

        public bool FullScroll(FocusSearchDirection direction)
        {
            ScrollY = direction == FocusSearchDirection.Up ? 0 : System.Math.Max(0, (GetChildAt(0)?.Height ?? 0) - Height);
            return true;
        }

        public void ScrollTo(int x, int y) => ScrollY = y;

        /// <summary>The child may be as tall as it likes.</summary>
        internal override (int Width, int Height) MeasureContent(int width, int height)
        {
            var (w, h) = base.MeasureContent(width, Unbounded);
            return (w, System.Math.Min(h, height));
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs) { }
        public RelativeLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs) { }

        internal override ViewGroup.LayoutParams ConvertLayoutParams(ViewGroup.LayoutParams lp) => lp as LayoutParams ?? new LayoutParams(lp);

        internal override ViewGroup.LayoutParams GenerateLayoutParams(Attrs attrs) => new LayoutParams(attrs);

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            internal LayoutParams(Attrs attrs) : base(attrs) { }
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
            internal LayoutParams(Attrs attrs) : base(attrs) { }

            public GravityFlags Gravity { get; set; }
        }
    }

    /// <summary>Checking one of its radio buttons unchecks the others.</summary>
    public class RadioGroup : LinearLayout
    {
        public RadioGroup(Context context) : base(context) { }

        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Orientation = (attrs as Attrs)?["orientation"] == "horizontal" ? Orientation.Horizontal : Orientation.Vertical;
        }
    }
}
