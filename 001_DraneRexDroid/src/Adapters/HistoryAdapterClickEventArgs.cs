/*
 * Click data for a history row. Locale defaults to the US dialect's name, and SpeakButton stays
 * null unless set.
 */
using System;
using Android.Views;
using Android.Widget;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Droid.Adapters
{
    public class HistoryAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
        public Button SpeakButton { get; set; }
        public string Locale { get; set; } = EnglishDialect.US.ToString();
    }
}
