/*
 * Shows a one-button message dialog with a heading and a message, styled and sized like the app's
 * other dialogs. The two-argument constructor stores the texts both in fields and in the
 * fragment's argument Bundle. OnCreateView reads the Bundle first, so the texts survive when
 * Android recreates the fragment through the empty constructor. Views are bound and styled only
 * once LoadingSetup reports loading finished, and OnResume then sizes the window. Pressing OK
 * raises OnDialogueComplete with IsConfirmed true and closes the dialog.
 */
using System;

using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;

using DraneRex.Droid.Helpers;
using DraneRex.Shared;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Config;
using DraneRex.Shared.ViewModels;
using DraneRex.Droid.SetupScripts;

using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace DraneRex.Droid.Fragments
{
    /// <summary>
    /// Carries a dialog result; DialogueAlert and DialogueWarningTTS both always set it to true.
    /// </summary>
    public class OnDialogueAlertArgs : EventArgs
    {
        public bool IsConfirmed { get; set; }

        public OnDialogueAlertArgs(bool isConfirmed)
        {
            IsConfirmed = isConfirmed;
        }
    }

    public class DialogueAlert : AppCompatDialogFragment
    {
        public event EventHandler<OnDialogueAlertArgs> OnDialogueComplete;

        TextView headingText;
        TextView messageText;

        Button btnOK;

        readonly string _headingText = "";
        readonly string _messageText = "";

        /// <summary>
        /// Android uses this constructor to recreate the fragment, and the texts then come only
        /// from the restored Arguments.
        /// </summary>
        public DialogueAlert()
        {
        }

        public DialogueAlert(string heading, string message)
        {
            _headingText = heading;
            _messageText = message;

            var args = new Bundle();
            args.PutString("heading", heading);
            args.PutString("message", message);
            Arguments = args;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.dialogue_alert_fragment, container, false);

            // Before loading has finished, the layout is returned unbound, so its texts stay as
            // laid out and OK has no handler.
            if (LoadingSetup.FinishedLoading)
            {
                if (this.Dialog != null)
                {
                    var window = this.Dialog.Window;

                    if (window != null && window.Attributes != null)
                    {
                        window.Attributes.WindowAnimations = Resource.Style.DialogAnimation;
                    }

                    window?.SetBackgroundDrawableResource(Resource.Drawable.gradient_background_fill);

                    window?.SetDimAmount(ResourceHelper.GetFloat(Resource.Dimension.CoreDialogDimAmount));
                }

                headingText = (TextView)view.FindViewById(Resource.Id.txtDialogHeading);
                messageText = (TextView)view.FindViewById(Resource.Id.txtDialogMessage);

                btnOK = (Button)view.FindViewById(Resource.Id.btnOK);

                // A null Bundle or a missing key falls back to the field, which is empty after the
                // parameterless constructor.
                headingText.Text = Arguments?.GetString("heading") ?? _headingText;
                messageText.Text = Arguments?.GetString("message") ?? _messageText;

                btnOK.Click += BtnOK_Click;
            }
            return view;
        }

        /// <summary>
        /// Only this button raises the event; closing the dialog any other way raises nothing.
        /// </summary>
        private void BtnOK_Click(object sender, EventArgs e)
        {
            OnDialogueComplete?.Invoke(this, new OnDialogueAlertArgs(true));
            this.Dismiss();
        }

        public override void OnResume()
        {
            base.OnResume();

            if (LoadingSetup.FinishedLoading)
            {
                int width;

                // Wide screens get a fixed maximum width. Narrower ones span the screen minus a
                // gap on each side, so a 1080 px screen with a 16 px gap gives 1048 px.
                if ((int)ThisDevice.Screen.WidthDp > MainConfig.TabletWidthDpThreshold)
                {
                    width = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.CoreDialogMaxWidth);
                }
                else
                {
                    width = (int)ThisDevice.Screen.WidthPx - 2 * ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.MiscGap);
                }

                if (this.Dialog != null)
                {
                    var window = this.Dialog.Window;
                    window?.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
                    window?.SetGravity(GravityFlags.Center);
                }

            }

        }
    }
}
