/*
 * Action-mode callback used before API M. It only raises static start and end events around a text
 * selection and leaves the menu unchanged, with no trimming and no analytics.
 */
using Android.Views;
using System;

namespace DraneRex.Droid.Views
{
    public class CallbackTextSelectionLegacy : Java.Lang.Object, ActionMode.ICallback
    {
        public static event EventHandler TextSelectionStart;
        public static event EventHandler TextSelectionEnd;

        public bool OnCreateActionMode(ActionMode mode, IMenu menu)
        {
            TextSelectionStart?.Invoke(this, new EventArgs());
            return true;
        }

        public bool OnPrepareActionMode(ActionMode mode, IMenu menu)
        {
            // Reports that the menu was not changed.
            return false;
        }

        public bool OnActionItemClicked(ActionMode mode, IMenuItem item)
        {
            return false;
        }

        public void OnDestroyActionMode(ActionMode mode)
        {
            TextSelectionEnd?.Invoke(this, new EventArgs());
        }
    }
}
