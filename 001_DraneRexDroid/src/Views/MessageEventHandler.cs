/*
 * Declares a tutorial-use enum and delegate types for view-tween and message event callbacks.
 */
using Android.Views;
using Android.Widget;
using System;

namespace DraneRex.Droid.Views
{
    public enum TutorialUse
    {
        HINTS, TUTORIAL
    }

    public delegate void ViewTweenEventHandler(View view, ViewTween tween);
    public delegate void MessageEventHandler(object sender, EventArgs args);
}
