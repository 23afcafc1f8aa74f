/*
 * SkiaSharp GL texture view that is made enabled, focusable and clickable at construction. A touch
 * listener turns presses shorter than the long-press timeout into a Click event. Timing runs only
 * while Click has subscribers, and touches are never consumed.
 */
using System;
using System.Diagnostics;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using SkiaSharp.Views.Android;

namespace DraneRex.Droid.Views
{
    class FocusableSKGLTextureView : SKGLTextureView
    {
        public event EventHandler Click;
        private long lastTime = 0;

        public FocusableSKGLTextureView(Context context) : base(context)
        {
            SetClickableProperties();
        }

        public FocusableSKGLTextureView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetClickableProperties();
        }

        public void SetClickableProperties()
        {
            Enabled = true;
            Focusable = true;
            Clickable = true;
            FocusableInTouchMode = true;

            // Subscribed on each call; each constructor calls this once.
            Touch += ClickOverrideListener;
        }

        private void ClickOverrideListener(object sender, TouchEventArgs e)
        {
            // Nothing is timed while no one listens to Click.
            if (Click != null)
            {
                switch (e.Event.Action & MotionEventActions.Mask)
                {
                    case MotionEventActions.Down:
                        lastTime = Stopwatch.GetTimestamp();
                        break;
                    case MotionEventActions.Move:
                        break;
                    case MotionEventActions.Up:
                        // Converts elapsed ticks to milliseconds; for example, 4,000,000 ticks at
                        // 10,000,000 Hz is 400 ms.
                        var deltaTime = ((Stopwatch.GetTimestamp() - lastTime) * 1000) / Stopwatch.Frequency;

                        if (deltaTime < ViewConfiguration.LongPressTimeout)
                        {
                            Click?.Invoke(this, new EventArgs());
                        }

                        break;
                }
            }

            // Leaving the event unhandled lets the base view keep receiving the touch.
            e.Handled = false;
        }
    }
}
