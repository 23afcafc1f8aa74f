/*
 * Shows a yes/no confirmation dialog whose layout resource is chosen by the caller, and reports
 * the answer through OnDialogueComplete. The layout id is kept in the argument Bundle and read
 * back in OnCreate, so a recreated fragment inflates the same layout. The layout must contain
 * views with the btnYes and btnNo ids, which are bound only once LoadingSetup reports loading
 * finished. Yes reports true, while No and cancelling report false. OnResume sizes the window the
 * same way as the other dialogs.
 */
using System;

using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.Fragment.App;

using DraneRex.Droid.Helpers;
using DraneRex.Shared;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Config;
using DraneRex.Shared.ViewModels;
using DraneRex.Droid.SetupScripts;

namespace DraneRex.Droid.Fragments
{
    public class DialogueConfirmPassLayout : DialogFragment
    {
        public event EventHandler<OnDialogueConfirmArgs> OnDialogueComplete;

        private Button btnYes;
        private Button btnNo;

        private int _layoutId;

        public DialogueConfirmPassLayout()
        {
        }

        public DialogueConfirmPassLayout(int layoutId)
        {
            _layoutId = layoutId;
            Arguments = new Bundle();
            Arguments.PutInt("layoutId", layoutId);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // GetInt falls back to the current field value when the key is missing.
            _layoutId = Arguments?.GetInt("layoutId", _layoutId) ?? _layoutId;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(_layoutId, container, false);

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

                btnYes = (Button)view.FindViewById(Resource.Id.btnYes);
                btnNo = (Button)view.FindViewById(Resource.Id.btnNo);

                btnYes.Click += BtnYes_Click;
                btnNo.Click += BtnNo_Click;
            }
            return view;
        }

        /// <summary>
        /// A back press or a touch outside lands here and counts as No. Dismiss from the buttons
        /// does not pass through OnCancel, so each path raises the event once.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            OnDialogueComplete?.Invoke(this, new OnDialogueConfirmArgs(false));
            base.OnCancel(dialog);
        }

        private void BtnNo_Click(object sender, EventArgs e)
        {
            OnDialogueComplete?.Invoke(this, new OnDialogueConfirmArgs(false));
            Dismiss();
        }

        private void BtnYes_Click(object sender, EventArgs e)
        {
            // The handler runs before Dismiss, so subscribers see the answer while the dialog is
            // still showing.
            OnDialogueComplete?.Invoke(this, new OnDialogueConfirmArgs(true));
            Dismiss();
        }

        public override void OnResume()
        {
            base.OnResume();

            if (LoadingSetup.FinishedLoading)
            {
                int width;

                // Uses the same width rule as DialogueAlert: the fixed maximum above the tablet
                // threshold, otherwise the full pixel width less two gaps.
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
