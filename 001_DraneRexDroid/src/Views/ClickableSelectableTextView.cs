/*
 * Selectable text view that also reports taps. While attached to a window it listens to its own
 * touches: it raises TouchDown on press, and TouchUp on release or on any other masked action. On
 * a release shorter than the long-press timeout with no text selected, it also raises Click.
 * Touches are always left unhandled so the base selection and long-click behaviour still run.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views.InputMethods;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using System.Diagnostics;
using static Android.Views.View;

namespace DraneRex.Droid.Views
{
    public class ClickableSelectableTextView : SelectableTextView
    {
        /// <summary>
        /// Records whether the touch handler is subscribed, so enabling twice subscribes only once.
        /// </summary>
        bool isSetAsClickable = false;
        private long lastTime = 0;

        public event System.EventHandler Click;
        public event System.EventHandler TouchDown;
        public event System.EventHandler TouchUp;

        public ClickableSelectableTextView(Context context) : base(context) { }
        public ClickableSelectableTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ClickableSelectableTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public void SetClickable(bool clickable)
        {
            // Touch Watchers
            if (clickable && !isSetAsClickable)
            {
                Touch += ClickableSelectableTextView_Touch;
                isSetAsClickable = true;
            }
            else if (!clickable)
            {
                Touch -= ClickableSelectableTextView_Touch;
                isSetAsClickable = false;
            }
        }

        private void ClickableSelectableTextView_Touch(object sender, TouchEventArgs e)
        {
            // Masking removes the pointer-index bits; secondary-pointer actions and Cancel fall to
            // the default branch and raise TouchUp.
            switch (e.Event.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    lastTime = Stopwatch.GetTimestamp();
                    TouchDown?.Invoke(this, new System.EventArgs());
                    break;
                case MotionEventActions.Move:
                    break;
                case MotionEventActions.Up:
                    var deltaTime = ((Stopwatch.GetTimestamp() - lastTime) * 1000) / Stopwatch.Frequency;

                    // Equal selection start and end means nothing is selected, so a release that
                    // ends a text selection is not reported as a click.
                    if (deltaTime < ViewConfiguration.LongPressTimeout && SelectionStart == SelectionEnd)
                    {
                        Click?.Invoke(this, new System.EventArgs());
                    }

                    TouchUp?.Invoke(this, new System.EventArgs());
                    break;
                default:
                    TouchUp?.Invoke(this, new System.EventArgs());
                    break;
            }

            // Left unhandled so the TextView still processes the touch for selection.
            e.Handled = false;
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // The base attach runs first, and the base class sets up selection in it.
            SetClickable(true);
        }

        protected override void OnDetachedFromWindow()
        {
            // The handler is unsubscribed before the base detach runs.
            SetClickable(false);
            base.OnDetachedFromWindow();
        }
    }
}
