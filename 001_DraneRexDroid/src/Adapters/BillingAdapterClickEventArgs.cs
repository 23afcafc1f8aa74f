/*
 * Carries the clicked row's view and its adapter position at click time.
 */
using System;
using Android.Views;

namespace DraneRex.Droid.Adapters
{
    public class BillingAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
