/*
 * Holds the app's modal dialogs as DialogFragment subclasses: a pause dialog listing history
 * entries that can be spoken aloud, a general confirm dialog with an optional body, rating stars
 * or progress bar, two consent dialogs about personal data and non-personalised ads, and a plain
 * progress dialog. Most share one pattern: OnCreateView inflates a layout and, only once
 * LoadingSetup.FinishedLoading is true, styles the dialog window, finds views and wires clicks;
 * OnResume then sizes and centres the window from screen metrics. Button clicks and cancellation
 * report the outcome through an event carrying a bool and then dismiss. Constructor arguments live
 * in fields rather than in Arguments.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using DraneRex.Droid.Adapters;
using DraneRex.Droid.Helpers;
using DraneRex.Droid.SetupScripts;
using DraneRex.Droid.Views;
using DraneRex.Shared.Config;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using AndroidX.Fragment.App;

namespace DraneRex.Droid.Fragments
{
    /// <summary>
    /// Shows a message above a list of history entries; tapping an entry or its listen control
    /// speaks it, and a tip view can be turned off for good through its checkbox.
    /// </summary>
    public class DialoguePause : AppCompatDialogFragment
    {
        private TextView txtMessage;
        private Button btnNo;
        private RecyclerView historyRecyclerView;
        private HistoryAdapter historyAdapter;
        private List<History> historyList;
        private DismissibleTipView dismissibleTip;
        private readonly string _messageText;
        /// <summary>
        /// Chooses the history adapter in OnCreateView: true selects SentenceHistoryAdapterInGame,
        /// false the plain HistoryAdapter.
        /// </summary>
        private bool _maskFirstHistoryItem;

        public event EventHandler<OnDialoguePauseArgs> OnDialogueComplete;

        /// <summary>
        /// Delegates with an empty message and an empty list, so a framework-created instance holds
        /// those rather than nulls.
        /// </summary>
        public DialoguePause() : this("", new List<History>())
        {
        }

        public DialoguePause(string message, List<History> historyList, bool maskMostRecentHistoryItem = false)
        {
            _messageText = message;
            this.historyList = historyList;
            _maskFirstHistoryItem = maskMostRecentHistoryItem;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_dialogue_pause, container, false);

            // Until loading has finished the layout is returned unconfigured and no view fields
            // are set; OnResume and OnPause check the same flag before touching them.
            if (LoadingSetup.FinishedLoading)
            {
                if (Dialog != null)
                {
                    // The pattern match both null-checks the window and binds it for the styling
                    // calls.
                    if (Dialog.Window is Window window)
                    {
                        if (window.Attributes != null)
                            window.Attributes.WindowAnimations = Resource.Style.DialogAnimation;
                        window.SetBackgroundDrawableResource(Resource.Drawable.round_dialog);
                        window.SetDimAmount(ResourceHelper.GetFloat(Resource.Dimension.background_dim_alpha));
                    }
                }

                txtMessage = (TextView)view.FindViewById(Resource.Id.txtMessage);
                txtMessage.Text = _messageText;

                btnNo = (Button)view.FindViewById(Resource.Id.btnNo);
                btnNo.Click += BtnNo_Click;

                historyRecyclerView = (RecyclerView)view.FindViewById(Resource.Id.historyRecyclerView);
                // A vertical LinearLayoutManager stacks the history entries in list order.
                historyRecyclerView.SetLayoutManager(new LinearLayoutManager(historyRecyclerView.Context));
                historyAdapter = _maskFirstHistoryItem
                    ? new SentenceHistoryAdapterInGame(historyList)
                    : new HistoryAdapter(historyList);
                historyRecyclerView.SetAdapter(historyAdapter);

                dismissibleTip = view.FindViewById<DismissibleTipView>(Resource.Id.dismissibleTip);
            }

            return view;
        }

        /// <summary>
        /// A checked box means the tip should stop showing, so the stored setting is the inverse of
        /// IsChecked.
        /// </summary>
        private void DismissibleTip_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipHighlightToTranslate, !e.IsChecked);
        }

        public override void OnResume()
        {
            base.OnResume();

            if (LoadingSetup.FinishedLoading)
            {
                // Width is the screen width minus a margin on each side, height a percentage of
                // screen height; e.g. a 1080 px wide screen with a 48 px margin gives 1080 - 96 =
                // 984, and a 2400 px tall screen with a percent value of 80 gives 2400 * 0.01 * 80
                // = 1920.
                var width = (int) ThisDevice.Screen.WidthPx - (2 * ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.dialogue_request_review_margin_edges));
                var height = (int) (ThisDevice.Screen.HeightPx * 0.01 * ResourceHelper.GetInteger(Resource.Integer.dialog_height_percent));
                if (Dialog != null)
                {
                    Dialog.Window?.SetLayout(width, height);
                    Dialog.Window?.SetGravity(GravityFlags.Center);
                }

                // The debug flag forces the tip visible whatever the stored setting says.
                if (AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsShowTipHighlightToTranslate) || MainConfig.Debug.ForceIsShowTipHighlightToTranslate)
                {
                    dismissibleTip.Visibility = ViewStates.Visible;
                    dismissibleTip.CheckedChange += DismissibleTip_CheckedChange;
                    dismissibleTip.SetMessage(AppOptionEnum.IsShowTipHighlightToTranslate);
                }
                else
                {
                    dismissibleTip.Visibility = ViewStates.Gone;
                }

                if (historyAdapter != null)
                {
                    // Subscribing here and unsubscribing in OnPause keeps one subscription per
                    // resume cycle; listen-button taps and whole-row taps both go to the same
                    // handler.
                    historyAdapter.ListenClick += HistoryAdapter_ListenClick;
                    historyAdapter.ItemClick += HistoryAdapter_ListenClick;
                }

                if (!MainConfig.Debug.IsDisabledOpportuneGC)
                {
                    // Forces a full collection of all generations as the dialog comes up, unless a
                    // debug flag turns it off.
                    System.GC.Collect(2);
                }
            }
        }

        public override void OnPause()
        {
            base.OnPause();

            if (LoadingSetup.FinishedLoading)
            {
                if (historyAdapter != null)
                {
                    historyAdapter.ListenClick -= HistoryAdapter_ListenClick;
                    historyAdapter.ItemClick -= HistoryAdapter_ListenClick;
                    dismissibleTip.CheckedChange -= DismissibleTip_CheckedChange;
                }
            }
        }

        private void HistoryAdapter_ListenClick(object sender, HistoryAdapterClickEventArgs e)
        {
            // e.Position indexes the fragment's own historyList, the same list the adapter was
            // built from, so adapter positions and list indices match.
            var history = historyList[e.Position];

            // Stopping first keeps a previous utterance from running on under the new one; the
            // locale comes from the click event, not the history entry.
            Shared.TextToSpeech.TextToSpeechPlayer.Stop();
            Shared.TextToSpeech.TextToSpeechPlayer.Speak(history.SpokenText, e.Locale);
        }

        /// <summary>
        /// Back press or touch outside counts as a false result, raised before the base cancel
        /// handling.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            OnDialogueComplete?.Invoke(this, new OnDialoguePauseArgs(false));
            base.OnCancel(dialog);
        }

        private void BtnNo_Click(object sender, EventArgs e)
        {
            OnDialogueComplete?.Invoke(this, new OnDialoguePauseArgs(false));
            Dismiss();
        }

        private void BtnYes_Click(object sender, EventArgs e)
        {
            OnDialogueComplete?.Invoke(this, new OnDialoguePauseArgs(true));
            Dismiss();
        }
    }

    /// <summary>
    /// Result of DialogueConfirm: true comes from the yes button, false from the no button or
    /// cancellation.
    /// </summary>
    public class OnDialogueConfirmArgs : EventArgs
    {
        public bool IsConfirmed { get; set; }

        public OnDialogueConfirmArgs(bool isConfirmed)
        {
            this.IsConfirmed = isConfirmed;
        }
    }

    /// <summary>
    /// Each constructor turns on at most one optional extra (progress bar, rating stars or body
    /// text), and OnCreateView shows or hides every section to match.
    /// </summary>
    public class DialogueConfirm : DialogFragment
    {
        private TextView txtMessage;
        private TextView txtMessageBody;
        private RelativeLayout stars;
        private Button btnYes;
        private Button btnNo;
        private ProgressBar prgBar;
        private readonly string _messageText;
        private readonly ImageView[] imgStar = new ImageView[5];
        private readonly string _messageTestBody = string.Empty;
        private readonly bool _showStars = false;
        /// <summary>
        /// Null means no progress bar; any value is shown as the bar's progress.
        /// </summary>
        private int? progressPercent = null;
        /// <summary>
        /// Starts true and can be overridden from the SHOW_OK_BUTTON entry in Arguments when the
        /// view is created.
        /// </summary>
        private bool _showOKButton = true;

        public event EventHandler<OnDialogueConfirmArgs> OnDialogueComplete;

        public DialogueConfirm() : this("")
        {
        }

        public DialogueConfirm(string message)
        {
            _messageText = message;
        }

        public DialogueConfirm(string message, int progress)
        {
            _messageText = message;
            this.progressPercent = progress;
        }

        public DialogueConfirm(string message, bool showRatingStars)
        {
            _messageText = message;
            _showStars = showRatingStars;
        }

        public DialogueConfirm(string message, string messageBody)
        {
            _messageText = message;
            _messageTestBody = messageBody;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            if (Arguments != null)
            {
                // A missing key or missing Arguments keeps the yes button visible.
                _showOKButton = Arguments.GetBoolean("SHOW_OK_BUTTON", true);
            }

            View view = inflater.Inflate(Resource.Layout.fragment_dialogue_confirm, container, false);

            if (LoadingSetup.FinishedLoading)
            {
                if (Dialog != null)
                {
                    if (Dialog.Window is Window window)
                    {
                        if (window.Attributes != null)
                            window.Attributes.WindowAnimations = Resource.Style.DialogAnimation;
                        window.SetBackgroundDrawableResource(Resource.Drawable.rounded_corners_dialog_background);
                        window.SetDimAmount(ResourceHelper.GetFloat(Resource.Dimension.background_dim_alpha));
                    }
                }

                txtMessage = (TextView)view.FindViewById(Resource.Id.txtMessage);
                txtMessageBody = (TextView)view.FindViewById(Resource.Id.txtMessageBody);
                btnYes = (Button)view.FindViewById(Resource.Id.btnYes);
                btnNo = (Button)view.FindViewById(Resource.Id.btnNo);

                // An empty body hides its view with Gone, so it takes no layout space.
                if (_messageTestBody.Length > 0)
                {
                    txtMessageBody.Text = _messageTestBody;
                    txtMessageBody.Visibility = ViewStates.Visible;
                }
                else
                {
                    txtMessageBody.Visibility = ViewStates.Gone;
                }

                stars = (RelativeLayout)view.FindViewById(Resource.Id.stars);
                if (_showStars)
                {
                    stars.Visibility = ViewStates.Visible;
                }
                else
                {
                    stars.Visibility = ViewStates.Gone;
                }

                txtMessage.Text = _messageText;

                prgBar = view.FindViewById<ProgressBar>(Resource.Id.prgBar);

                if (progressPercent != null)
                {
                    // Fix the width of the progress bar to be the same width as the button
                    if (prgBar.LayoutParameters is LinearLayout.LayoutParams layoutParams
                        && btnYes.LayoutParameters is LinearLayout.LayoutParams btnLayoutParams)
                    {
                        layoutParams.Width = btnLayoutParams.Width;
                        layoutParams.Gravity = GravityFlags.Center;
                        prgBar.LayoutParameters = layoutParams;
                    }

                    // The value goes to the bar unchanged; with ProgressBar's default maximum of
                    // 100, a value of 40 fills 40%.
                    prgBar.Progress = progressPercent.Value;
                    prgBar.Visibility = ViewStates.Visible;
                }
                else
                {
                    prgBar.Visibility = ViewStates.Gone;
                }

                // Without the yes button its handler is never attached, so the dialog can end only
                // with a false result from no or cancel.
                if (!_showOKButton)
                {
                    btnYes.Visibility = ViewStates.Gone;
                }
                else
                {
                    btnYes.Click += BtnYes_Click;
                }
                btnNo.Click += BtnNo_Click;
            }

            return view;
        }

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
            OnDialogueComplete?.Invoke(this, new OnDialogueConfirmArgs(true));
            Dismiss();
        }

        public override void OnResume()
        {
            base.OnResume();

            if (LoadingSetup.FinishedLoading)
            {
                int width;
                // Screens wider than the tablet threshold in dp get a fixed width; narrower ones
                // span the screen minus two edge margins, e.g. 1080 - 2 * 48 = 984 px. Height
                // wraps content, unlike the other dialogs here.
                if ((int)ThisDevice.Screen.WidthDp > MainConfig.TabletWidthDpThreshold)
                {
                    width = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.dialogue_confirm_fixed_width);
                }
                else
                {
                    width = (int)ThisDevice.Screen.WidthPx - (2 * ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.dialogue_request_review_margin_edges));
                }

                if (Dialog != null)
                {
                    Dialog.Window?.SetLayout(width, ViewGroup.LayoutParams.WrapContent);
                    Dialog.Window?.SetGravity(GravityFlags.Center);
                }
            }
        }
    }

    /// <summary>
    /// Result of DialogueGDPRConsent: true when the user agrees to personal data use.
    /// </summary>
    public class OnDialogueGDPRArgs : EventArgs
    {
        public bool IsConfirmed { get; set; }

        public OnDialogueGDPRArgs(bool isConfirmed)
        {
            this.IsConfirmed = isConfirmed;
        }
    }

    /// <summary>
    /// Asks whether personal data may be used; either button reports through OnDialogueComplete,
    /// while cancellation raises OnGDPRBackButton instead, so a back press yields no consent
    /// result.
    /// </summary>
    public class DialogueGDPRConsent : DialogFragment
    {
        private Button btnUsePersonalData;
        private Button btnNotUsePersonalData;
        private TextView txtPrivacyLink;

        public event EventHandler<OnDialogueGDPRArgs> OnDialogueComplete;

        /// <summary>
        /// Raised on cancel with empty EventArgs, separate from the consent outcome.
        /// </summary>
        public event EventHandler<EventArgs> OnGDPRBackButton;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_dialogue_consent, container, false);

            if (LoadingSetup.FinishedLoading)
            {
                if (Dialog != null)
                {
                    if (Dialog.Window is Window window)
                    {
                        if (window.Attributes != null)
                            window.Attributes.WindowAnimations = Resource.Style.DialogAnimation;
                        window.SetBackgroundDrawableResource(Resource.Drawable.rounded_corners_dialog_background);
                        window.SetDimAmount(ResourceHelper.GetFloat(Resource.Dimension.background_dim_alpha));
                    }
                }

                btnUsePersonalData = (Button)view.FindViewById(Resource.Id.btnUsePersonalData);
                btnNotUsePersonalData = (Button)view.FindViewById(Resource.Id.btnNotUsePersonalData);

                btnUsePersonalData.Click += BtnUsePersonalData_Click;
                btnNotUsePersonalData.Click += BtnNotUsePersonalData_Click;

                txtPrivacyLink = (TextView)view.FindViewById(Resource.Id.txtPrivacyLink);
                txtPrivacyLink.Click += TxtPrivacyLink_Click;
            }

            return view;
        }

        private void TxtPrivacyLink_Click(object sender, EventArgs e)
        {
            // Opens the privacy policy page with whatever app handles a view intent for that link;
            // the dialog stays open.
            var uriString = Android.Net.Uri.Parse("https://www.privacy-host.example/privacy-policy-mobile-apps.php");
            var intent = new Intent(Intent.ActionView, uriString);
            StartActivity(intent);
        }

        private void BtnNotUsePersonalData_Click(object sender, EventArgs e)
        {
            OnDialogueComplete?.Invoke(this, new OnDialogueGDPRArgs(false));
            Dismiss();
        }

        private void BtnUsePersonalData_Click(object sender, EventArgs e)
        {
            OnDialogueComplete?.Invoke(this, new OnDialogueGDPRArgs(true));
            Dismiss();
        }

        public override void OnResume()
        {
            base.OnResume();

            if (LoadingSetup.FinishedLoading)
            {
                // Same sizing as the pause dialog: screen width minus two margins, height a
                // percentage of screen height.
                var width = (int)ThisDevice.Screen.WidthPx - (2 * ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.dialogue_request_review_margin_edges));
                var height = (int)(ThisDevice.Screen.HeightPx * 0.01 * ResourceHelper.GetInteger(Resource.Integer.dialog_height_percent));
                if (Dialog != null)
                {
                    Dialog.Window?.SetLayout(width, height);
                    Dialog.Window?.SetGravity(GravityFlags.Center);
                }
            }
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            OnGDPRBackButton?.Invoke(this, new EventArgs());
            base.OnCancel(dialog);
        }
    }

    /// <summary>
    /// Result of DialogueGDPRNPAConsent: true only when non-personalised ads are accepted.
    /// </summary>
    public class OnDialogueGDPRNPAArgs : EventArgs
    {
        public bool IsConfirmed { get; set; }

        public OnDialogueGDPRNPAArgs(bool isConfirmed)
        {
            this.IsConfirmed = isConfirmed;
        }
    }

    /// <summary>
    /// Offers non-personalised ads; accepting reports true, while the back button, the back icon
    /// and cancellation all report false.
    /// </summary>
    public class DialogueGDPRNPAConsent : DialogFragment
    {
        private ClickableSelectableTextView txtLearnMoreLink;
        private Button btnUseNPAAds;
        private Button btnBackNPAAds;
        private FocusableImageViewButton btnIconBackToAdsPa;

        public event EventHandler<OnDialogueGDPRNPAArgs> OnDialogueAgreeNPAComplete;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_dialogue_gdpr_npa, container, false);

            if (LoadingSetup.FinishedLoading)
            {
                if (Dialog != null)
                {
                    if (Dialog.Window is Window window)
                    {
                        if (window.Attributes != null)
                            window.Attributes.WindowAnimations = Resource.Style.DialogAnimation;
                        window.SetBackgroundDrawableResource(Resource.Drawable.rounded_corners_dialog_background);
                        window.SetDimAmount(ResourceHelper.GetFloat(Resource.Dimension.background_dim_alpha));
                    }
                }

                btnUseNPAAds = (Button)view.FindViewById(Resource.Id.btnUseNPAAds);
                btnBackNPAAds = (Button)view.FindViewById(Resource.Id.btnBackNPAAds);
                btnIconBackToAdsPa = (FocusableImageViewButton)view.FindViewById(Resource.Id.btnIconBackToAdsPa);
                txtLearnMoreLink = view.FindViewById<ClickableSelectableTextView>(Resource.Id.txtLearnMoreLink);

                txtLearnMoreLink.Click += TxtLearnMoreLink_Click;
                btnUseNPAAds.Click += BtnUseNPAAds_Click;
                btnBackNPAAds.Click += BtnBackNPAAds_Click;
                // The icon and the back button share one handler, so both give the same false
                // result.
                btnIconBackToAdsPa.Click += BtnBackNPAAds_Click;
            }

            return view;
        }

        private void TxtLearnMoreLink_Click(object sender, EventArgs e)
        {
            // Opens the same privacy policy page as the consent dialog in an external viewer.
            var uriString = Android.Net.Uri.Parse("https://www.privacy-host.example/privacy-policy-mobile-apps.php");
            var intent = new Intent(Intent.ActionView, uriString);
            StartActivity(intent);
        }

        private void BtnBackNPAAds_Click(object sender, EventArgs e)
        {
            OnDialogueAgreeNPAComplete?.Invoke(this, new OnDialogueGDPRNPAArgs(false));
            Dismiss();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            OnDialogueAgreeNPAComplete?.Invoke(this, new OnDialogueGDPRNPAArgs(false));
            base.OnCancel(dialog);
        }

        private void BtnUseNPAAds_Click(object sender, EventArgs e)
        {
            OnDialogueAgreeNPAComplete?.Invoke(this, new OnDialogueGDPRNPAArgs(true));
            Dismiss();
        }

        public override void OnResume()
        {
            base.OnResume();

            if (LoadingSetup.FinishedLoading)
            {
                // Sized like the pause and consent dialogs: screen width minus two margins, a
                // percentage of screen height.
                var width = (int)ThisDevice.Screen.WidthPx - (2 * ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.dialogue_request_review_margin_edges));
                var height = (int)(ThisDevice.Screen.HeightPx * 0.01 * ResourceHelper.GetInteger(Resource.Integer.dialog_height_percent));
                if (Dialog != null)
                {
                    Dialog.Window?.SetLayout(width, height);
                    Dialog.Window?.SetGravity(GravityFlags.Center);
                }
            }
        }
    }

    /// <summary>
    /// Shows a status line; unlike the other dialogs it neither checks FinishedLoading nor styles
    /// or sizes its window.
    /// </summary>
    public class ProgressDialogueFragment : AppCompatDialogFragment
    {
        private string _progressStatus = string.Empty;

        public ProgressDialogueFragment()
        {
        }

        public ProgressDialogueFragment(string progressStatus)
        {
            _progressStatus = progressStatus;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.fragment_dialogue_progress, container, false);

            TextView txtProgressStatus = view.FindViewById<TextView>(Resource.Id.txtProgressStatus);
            // The status text is set once here from the value given at construction; the
            // parameterless constructor leaves it empty.
            txtProgressStatus.Text = _progressStatus;

            return view;
        }
    }
}
