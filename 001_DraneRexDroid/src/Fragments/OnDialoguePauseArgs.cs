/*
 * Event data holding one settable flag, given through the constructor, for whether a dialog choice
 * was confirmed.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;

using DraneRex.Droid.Helpers;
using DraneRex.Shared;
using DraneRex.Shared.Config;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Droid.Fragments
{
    public class OnDialoguePauseArgs : EventArgs
    {
        public bool IsConfirmed { get; set; }

        public OnDialoguePauseArgs(bool isConfirmed)
        {
            IsConfirmed = isConfirmed;
        }
    }
}
