/*
 * AppCompat text view that becomes selectable whenever it is attached to a window. Below API M it
 * uses the legacy callback, and from M on it uses the menu-trimming callback.
 * SetTextSelectionEnabled and SetFocusEnabled set the enabled, focusable, clickable,
 * long-clickable and touch-focus states together; only the first also toggles text selectability.
 * Both attach or detach a focus-change handler tracked by _isFocusEnabled. On detach, selection is
 * switched off and the callback is cleared.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using AndroidX.AppCompat.Widget;

namespace DraneRex.Droid.Views
{
    public class SelectableTextView : AppCompatTextView
    {
        /// <summary>
        /// Whether SelectableTextView_FocusChange is currently subscribed to FocusChange.
        /// </summary>
        bool _isFocusEnabled = false;

        public SelectableTextView(Context context) : base(context) { }
        public SelectableTextView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        public SelectableTextView(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected void SetSelectable()
        {
            SetTextSelectionEnabled(true);
            // The cast gives both branches of the conditional a common type.
            CustomSelectionActionModeCallback = Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.M ? new CallbackTextSelectionLegacy() as ActionMode.ICallback : new CallbackTextSelection();
        }

        public void SetTextSelectionEnabled(bool enabled)
        {
            // enable and/or disable selection
            Enabled = false;
            Enabled = enabled;
            SetTextIsSelectable(enabled);
            Focusable = enabled;

            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                // From API O this replaces the boolean focusability set above with automatic
                // focusability.
                SetFocusable(ViewFocusability.FocusableAuto);
            }

            Clickable = enabled;
            LongClickable = enabled;
            FocusableInTouchMode = enabled;

            // Touch Watchers
            if (enabled && !_isFocusEnabled)
            {
                // The handler is added only when it is not already subscribed.
                FocusChange += SelectableTextView_FocusChange;
                _isFocusEnabled = true;
            }
            else
            {
                FocusChange -= SelectableTextView_FocusChange;
                _isFocusEnabled = false;
            }
        }

        /// <summary>
        /// Sets the same state as SetTextSelectionEnabled but leaves text selectability as it is.
        /// </summary>
        public void SetFocusEnabled(bool enabled)
        {
            // enable and/or disable selection
            Enabled = false;
            Enabled = enabled;
            Focusable = enabled;

            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                SetFocusable(ViewFocusability.FocusableAuto);
            }

            Clickable = enabled;
            LongClickable = enabled;
            FocusableInTouchMode = enabled;

            // Touch Watchers
            if (enabled && !_isFocusEnabled)
            {
                FocusChange += SelectableTextView_FocusChange;
                _isFocusEnabled = true;
            }
            else
            {
                FocusChange -= SelectableTextView_FocusChange;
                _isFocusEnabled = false;
            }
        }

        public void SetAsAllSelected()
        {
            // Not really setting all Text as selected (not deselecting previous iteration)
            // Simply setting on the capacity to longclick on the text to select resulting
            // into part of the intent to provide the translation of the whole Text...
            SetSelectAllOnFocus(true);
            // A simulated long press starts the platform's selection handling on this view.
            PerformLongClick();
            Selected = true;
            Selection.SelectAll(new SpannableStringBuilder(base.Text));
        }

        private void SelectableTextView_FocusChange(object sender, View.FocusChangeEventArgs e)
        {
            // Acts only after focus has been lost, clearing any leftover focus state.
            if (!HasFocus)
            {
                ClearFocus();
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Runs after the base attach, so selection is set up again on every attach.
            SetSelectable();
        }

        protected override void OnDetachedFromWindow()
        {
            // Selection and the focus handler are turned off, and the callback is released, before
            // the base detach runs.
            SetTextSelectionEnabled(false);
            CustomSelectionActionModeCallback = null;
            base.OnDetachedFromWindow();
        }
    }
}
