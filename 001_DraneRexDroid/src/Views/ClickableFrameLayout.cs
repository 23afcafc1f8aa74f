/*
 * Frame layout that, while OverrideChildTouchEvents is set, takes every gesture away from its
 * children and turns a short press into its own Click event. A Down records a timestamp, and the
 * following Up raises Click only if the press was shorter than the system long-press timeout. With
 * the flag off, interception follows the default and this layout leaves touches unhandled.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.Diagnostics;

namespace DraneRex.Droid.Views
{
    public class ClickableFrameLayout : FrameLayout
    {
        public bool OverrideChildTouchEvents { get; set; } = false;
        public event System.EventHandler Click;
        /// <summary>
        /// Stopwatch timestamp, in ticks, of the last Down.
        /// </summary>
        private long lastTime = 0;

        public ClickableFrameLayout(Context context)
            : base(context)
        {
        }

        public ClickableFrameLayout(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        public ClickableFrameLayout(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        /// <summary>
        /// When children are overridden this layout intercepts every gesture, so its own touch
        /// handler receives the touches instead of the children.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            if (OverrideChildTouchEvents)
            {
                return true;
            }

            return base.OnInterceptTouchEvent(ev);
        }

        public override bool OnTouchEvent(MotionEvent me)
        {
            if (OverrideChildTouchEvents)
            {
                switch (me.Action)
                {
                    case MotionEventActions.Down:
                        lastTime = Stopwatch.GetTimestamp();
                        break;
                    case MotionEventActions.Move:
                        break;
                    case MotionEventActions.Up:
                        // Converts ticks to milliseconds by multiplying before the integer
                        // division, which keeps precision. For example, 2,000,000 ticks at
                        // 10,000,000 Hz gives 200 ms.
                        var deltaTime = ((Stopwatch.GetTimestamp() - lastTime) * 1000) / Stopwatch.Frequency;

                        if (deltaTime < ViewConfiguration.LongPressTimeout)
                        {
                            Click?.Invoke(this, new System.EventArgs());
                        }

                        break;
                }

                // Consuming every event keeps the rest of the gesture, including the Up, coming to
                // this view.
                return true;
            }
            else
            {
                // Left unhandled so the touch passes on to the parent.
                return false;
            }
        }
    }
}
