/*
 * Plain ImageView made to act like a focusable button. The constructors enable it, make it
 * focusable and clickable, and attach a touch listener that times each press. A release within the
 * long-press timeout raises this class's Click. SetClickable(false) reverses all of that and
 * removes the listener, and touches are never consumed.
 */
using System.Diagnostics;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace DraneRex.Droid.Views
{
    class FocusableImageViewButton : ImageView
    {
        private bool isSetClickable = false;
        private long lastTime = 0;
        /// <summary>
        /// Hides the inherited Click; only the touch handler raises it.
        /// </summary>
        public event System.EventHandler Click;

        public FocusableImageViewButton(Context context) : base(context)
        {
            SetClickable(true);
        }

        public FocusableImageViewButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetClickable(true);
        }

        public FocusableImageViewButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            SetClickable(true);
        }

        public FocusableImageViewButton(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            SetClickable(true);
        }

        /// <summary>
        /// Enabled, focusable, clickable and focusable-in-touch-mode all take the same value.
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
                // The flag keeps repeated enabling from stacking handlers.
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
            // The action code is masked, so pointer bits do not hide a Down or an Up.
            switch (e.Event.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    lastTime = Stopwatch.GetTimestamp();
                    break;
                case MotionEventActions.Move:
                    break;
                case MotionEventActions.Up:
                    // Milliseconds since the Down, for example 1,500,000 ticks at 10,000,000 Hz
                    // gives 150 ms, compared with the system long-press timeout.
                    var deltaTime = ((Stopwatch.GetTimestamp() - lastTime) * 1000) / Stopwatch.Frequency;

                    if (deltaTime < ViewConfiguration.LongPressTimeout)
                    {
                        Click?.Invoke(this, new System.EventArgs());
                    }
                    break;
            }
            // The event stays unhandled so the ImageView's own touch handling continues.
            e.Handled = false;
        }
    }
}
