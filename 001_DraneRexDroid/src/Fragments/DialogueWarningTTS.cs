/*
 * Warns the user about spoken text-to-speech audio and lets them turn the feature on, skip,
 * continue or just close. OnCreateView binds the views once loading is finished, reads the stored
 * speech setting and chooses which parts show. The opt-in panel shows only while speech is off,
 * and the written message and Skip show only when speech is off or its engine is not installed.
 * SetNextButtonStyle runs from OnCreateView, from OnResume and on each checkbox change; it
 * recolours the Next button and attaches its click handler only when speech is both enabled and
 * installed. Skip raises SkipUnit and Next raises NextButton. Every close, whichever button caused
 * it, raises OnDialogueComplete with true.
 */
using System;
using System.Text;

using Android;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;

using DraneRex.Droid.Helpers;
using DraneRex.Shared;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Config;
using DraneRex.Shared.ViewModels;
using DraneRex.Shared.TextToSpeech;
using DraneRex.Droid.SetupScripts;
using DraneRex.Droid.Views;

using DialogFragment = AndroidX.Fragment.App.DialogFragment;

namespace DraneRex.Droid.Fragments
{
    public class DialogueWarningTTS : AppCompatDialogFragment
    {
        public event EventHandler SkipUnit;
        public event EventHandler NextButton;
        public event EventHandler<OnDialogueAlertArgs> OnDialogueComplete;
        /// <summary>
        /// Mirrors the stored IsTextToSpeechEnabled setting; the checkbox handler updates both
        /// together.
        /// </summary>
        public bool TtsEnabled = false;
        CheckBox chkTTS;
        TextView txtTTS;
        ImageView imgAudioWarning;

        Button btnOKInAudioWarning;

        Button btnSkip;
        Button btnNextInAudioWarning;

        /// <summary>
        /// Created once by SetNextButtonStyle and afterwards only recoloured.
        /// </summary>
        Android.Graphics.Drawables.Drawable nextDrawable = null;

        RelativeLayout panelTTS;
        SelectableTextView txtWarningDialogueMessage;

        /// <summary>
        /// Tracks whether OnNextClicked is attached, so enabling twice does not subscribe it twice.
        /// </summary>
        bool _isClickEnabled = false;
        bool _isGameStarted = false;

        /// <summary>
        /// After the parameterless constructor this keeps the enum default, GAME_INTRO.
        /// </summary>
        CurrentActivity currentActivity;

        public DialogueWarningTTS()
        {
        }

        public DialogueWarningTTS(CurrentActivity currentActivity, bool isGameStarted = false)
        {
            _isGameStarted = isGameStarted;
            this.currentActivity = currentActivity;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.dialogue_tts_warning_fragment, container, false);

            if (LoadingSetup.FinishedLoading)
            {


                if (this.Dialog != null)
                {
                    var window = this.Dialog.Window;

                    if (window != null && window.Attributes != null)
                    {
                        window.Attributes.WindowAnimations = Resource.Style.DialogAnimation;
                    }

                    window?.SetBackgroundDrawableResource(Resource.Drawable.gradient_dialogue_warning);

                    window?.SetDimAmount(ResourceHelper.GetFloat(Resource.Dimension.CoreDialogDimAmount));
                }

                txtWarningDialogueMessage = view.FindViewById<SelectableTextView>(Resource.Id.txtWarningDialogueMessage);

                panelTTS = view.FindViewById<RelativeLayout>(Resource.Id.panelTTS);
                chkTTS = view.FindViewById<CheckBox>(Resource.Id.chkTTS);
                txtTTS = view.FindViewById<TextView>(Resource.Id.txtTTS);
                imgAudioWarning = view.FindViewById<ImageView>(Resource.Id.imgAudioWarning);
                // Tints the warning icon red; a missing drawable is left untinted.
                var drawable = imgAudioWarning.Drawable;
                if (drawable != null)
                {
                    drawable.SetColorFilter(new PorterDuffColorFilter(ResourceHelper.GetColor(Resource.Color.speedyRed), PorterDuff.Mode.SrcAtop));
                }
                btnSkip = view.FindViewById<Button>(Resource.Id.btnSkip);
                btnOKInAudioWarning = view.FindViewById<Button>(Resource.Id.btnOKInAudioWarning);
                btnNextInAudioWarning = view.FindViewById<Button>(Resource.Id.btnNextInAudioWarning);
                btnOKInAudioWarning.Click += BtnOK_Click;

                // The lookup returns null if the layout has no PanelDownloadTts with this id, and
                // the type test then skips the call.
                View normalisePanel = view.FindViewById<PanelDownloadTts>(Resource.Id.panelNormalise);
                if (normalisePanel is PanelDownloadTts)
                {
                    ((PanelDownloadTts)normalisePanel).ActivateIfRequired();
                }

                TtsEnabled = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled);

                // When speech is already on, the opt-in panel is hidden and the checkbox is never
                // wired, so speech cannot be turned off from here.
                if (TtsEnabled)
                {
                    panelTTS.Visibility = ViewStates.Gone;
                }
                else
                {
                    chkTTS.Checked = TtsEnabled;
                    chkTTS.CheckedChange += ChkTTS_CheckedChange;
                }

                // With speech on and installed, the audio replaces the written warning and Skip is
                // hidden. Otherwise Skip is wired and the text stays.
                if (TtsEnabled && DraneRex.Shared.TextToSpeech.TextToSpeechPlayer.IsInstalled)
                {
                    txtWarningDialogueMessage.Visibility = ViewStates.Gone;
                    btnSkip.Visibility = ViewStates.Gone;
                }
                else
                {
                    btnSkip.Click += BtnSkip_Click;
                }

                SetNextButtonStyle();
            }

            return view;
        }

        private void SetNextButtonStyle()
        {
            // Mutate gives this button its own drawable state, so the colour filters below do not
            // tint other users of the same icon.
            if (nextDrawable == null)
            {
                nextDrawable = ResourceHelper.GetDrawable(currentActivity == CurrentActivity.GAME_INTRO ? Resource.Drawable.ic_play_light : Resource.Drawable.ic_check_light_royal).Mutate();

                btnNextInAudioWarning.SetCompoundDrawablesWithIntrinsicBounds(nextDrawable, null, null, null);
                // The label reads Next only on the game intro before the game has started; in
                // every other case it reads OK.
                btnNextInAudioWarning.Text = (currentActivity == CurrentActivity.GAME_INTRO && !_isGameStarted) ? ResourceHelper.GetString(Resource.String.Next) : ResourceHelper.GetString(Resource.String.OKUppercase);
            }

            // When speech is off or not installed, the button is drawn in the light style and its
            // click handler is removed, so pressing it does nothing.
            if (!DraneRex.Shared.TextToSpeech.TextToSpeechPlayer.IsInstalled || !(TtsEnabled))
            {
                btnNextInAudioWarning.SetBackgroundResource(Resource.Drawable.button_flat_white_light);
                btnNextInAudioWarning.SetTextColor(ResourceHelper.GetColor(Resource.Color.royalDark));

                nextDrawable.SetColorFilter(new PorterDuffColorFilter(ResourceHelper.GetColor(Resource.Color.royalDark), PorterDuff.Mode.SrcAtop));

                EnableNextClickListener(false);
            }
            else
            {
                btnNextInAudioWarning.SetBackgroundResource(Resource.Drawable.button_flat_royal_red);
                btnNextInAudioWarning.SetTextColor(ResourceHelper.GetColor(Resource.Color.cream));
                nextDrawable.ClearColorFilter();
                EnableNextClickListener(true);
            }
        }
        /// <summary>
        /// Saves the new choice at once, so it persists even if the dialog is then skipped or
        /// closed.
        /// </summary>
        private void ChkTTS_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled, chkTTS.Checked);

            TtsEnabled = chkTTS.Checked;

            SetNextButtonStyle();
        }

        public override void OnResume()
        {
            base.OnResume();

            // btnSkip is set only when OnCreateView bound the views, so it marks that binding
            // happened. Without it, the width and the button style are left alone.
            if (LoadingSetup.FinishedLoading && btnSkip != null)
            {
                int width;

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

                // Runs again on each resume, so the button reflects IsInstalled at that moment.
                SetNextButtonStyle();
            }

        }

        /// <summary>
        /// Any dismissal, including one after Skip or Next, reports IsConfirmed true, and it fires
        /// after those buttons' own events.
        /// </summary>
        public override void OnDismiss(IDialogInterface dialog)
        {
            OnDialogueComplete?.Invoke(this, new OnDialogueAlertArgs(true));
            base.OnDismiss(dialog);
        }

        public override void OnDestroy()
        {
            // Handlers are removed only if the views were bound; removing the Next handler also
            // clears _isClickEnabled.
            if (btnSkip != null)
            {
                btnSkip.Click -= BtnSkip_Click;
                btnOKInAudioWarning.Click -= BtnOK_Click;
                EnableNextClickListener(false);
            }
            base.OnDetach();
        }

        private void BtnSkip_Click(object sender, EventArgs e)
        {
            SkipUnit?.Invoke(this, e);
            this.Dismiss();
        }

        private void EnableNextClickListener(bool enable)
        {
            // A handler is added only when not yet attached, which keeps a single subscription.
            // Removal always runs, and removing an unattached handler has no effect.
            if (enable && !_isClickEnabled)
            {
                btnNextInAudioWarning.Click += OnNextClicked;
                _isClickEnabled = true;
            }
            else if (!enable)
            {
                btnNextInAudioWarning.Click -= OnNextClicked;
                _isClickEnabled = false;
            }
        }

        private void OnNextClicked(object sender, EventArgs e)
        {
            NextButton?.Invoke(this, new EventArgs());
            this.Dismiss();
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            this.Dismiss();
        }

        /// <summary>
        /// Closes the dialog the same way as OK, so OnDialogueComplete still fires.
        /// </summary>
        public void Hide()
        {
            this.Dismiss();
        }

        public enum CurrentActivity
        {
            GAME_INTRO,
            UNIT_SELECT
        }

    }
}
