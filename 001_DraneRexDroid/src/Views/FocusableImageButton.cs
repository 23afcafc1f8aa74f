/*
 * Image button that raises its own Click from a touch listener. A Down stores a timestamp, and an
 * Up within the long-press timeout raises Click. SetClickable switches the enabled, focus and
 * clickable states together and adds or removes the listener; every constructor turns it on.
 * Touches are left unhandled so the base button still processes them.
 */
using System.Diagnostics;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace DraneRex.Droid.Views
{
    class FocusableImageButton : ImageButton
    {
        private bool isSetClickable = false;
        private long lastTime = 0;

        /// <summary>
        /// Hides the base view's Click; it is raised only by the touch handler below.
        /// </summary>
        public event System.EventHandler Click;

        public FocusableImageButton(Context context) : base(context)
        {
            SetClickable(true);
        }

        public FocusableImageButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetClickable(true);
        }

        public FocusableImageButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            SetClickable(true);
        }

        public FocusableImageButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            SetClickable(true);
        }

        /// <summary>
        /// All four flags follow the argument, so the button is either fully interactive or fully
        /// inert.
        /// </summary>
        public void SetClickable(bool isClickable)
        {
            Enabled = isClickable;
            Focusable = isClickable;
            Clickable = isClickable;
            FocusableInTouchMode = isClickable;

            // Touch Watchers
            if (isClickable && !isSetClickable)
            {
                Touch += PropagatableImageViewButton_Touch;
                // The flag blocks a second subscription when the button is enabled again.
                isSetClickable = true;
            }
            else if (!isClickable)
            {
                Touch -= PropagatableImageViewButton_Touch;
                isSetClickable = false;
            }
        }

        private void PropagatableImageViewButton_Touch(object sender, View.TouchEventArgs e)
        {
            // Masking removes the pointer-index bits; actions other than Down and Up change
            // nothing.
            switch (e.Event.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    lastTime = Stopwatch.GetTimestamp();
                    break;
                case MotionEventActions.Move:
                    break;
                case MotionEventActions.Up:
                    // Elapsed ticks converted to milliseconds; for example, 3,000,000 ticks at
                    // 10,000,000 Hz is 300 ms.
                    var deltaTime = ((Stopwatch.GetTimestamp() - lastTime) * 1000) / Stopwatch.Frequency;

                    if (deltaTime < ViewConfiguration.LongPressTimeout)
                    {
                        Click?.Invoke(this, new System.EventArgs());
                    }

                    break;
            }
            // Left unhandled so the default press handling still runs.
            e.Handled = false;
        }
    }
}
