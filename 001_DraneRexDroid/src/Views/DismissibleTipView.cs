/*
 * Relative layout that inflates a tip layout and exposes its message, checkbox and dismiss row as
 * Text, Checked and CheckVisibility. Tapping the clickable text toggles the checkbox. Every
 * checkbox change is re-raised as this view's CheckedChange, with the view as sender. SetMessage
 * builds the message for a given app option from string resources behind a shared header; for word
 * wrap it replaces a ">>" marker with an inline line-break icon. Initialize must find the
 * clickable text and the checkbox, because handlers are attached to them without null checks.
 */
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using DraneRex.Droid.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.ViewModels;
using System;
using Application = Android.App.Application;

namespace DraneRex.Droid.Views
{
    public class DismissibleTipView : RelativeLayout
    {
        /// <summary>
        /// Backing text. SetMessage writes it directly, and the word-wrap branch shows a spannable
        /// copy rather than passing this through the Text setter.
        /// </summary>
        private string _text = string.Empty;

        private CheckBox checkBox;
        private ClickableSelectableTextView clickableTextView;
        private SelectableTextView txtTipMessage;
        private RelativeLayout viewDismissCheckInGame;

        public event EventHandler<CompoundButton.CheckedChangeEventArgs> CheckedChange;

        public string Text
        {
            get
            {
                return _text;
            }

            set
            {
                _text = value;
                // Writes straight into the message view with no null check, so Initialize must
                // have found txtTipMessage.
                txtTipMessage.Text = _text;
            }
        }

        public bool Checked
        {
            get
            {
                // Reads return false when the checkbox was not found.
                if (checkBox != null)
                {
                    return checkBox.Checked;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if (checkBox != null)
                {
                    checkBox.Checked = value;
                }
            }
        }

        public ViewStates CheckVisibility
        {
            get
            {
                // Returns Gone unless both the row and the checkbox exist, though only the row's
                // visibility is reported.
                if (viewDismissCheckInGame != null && checkBox != null)
                {
                    return viewDismissCheckInGame.Visibility;
                }
                else
                {
                    return ViewStates.Gone;
                }
            }

            set
            {
                if (viewDismissCheckInGame != null)
                {
                    viewDismissCheckInGame.Visibility = value;
                }
            }
        }

        public DismissibleTipView(Context context)
            : base(context)
        {
            Initialize(context);
        }

        public DismissibleTipView(Context context, Android.Util.IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public DismissibleTipView(Context context, Android.Util.IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(context, attrs);
        }

        private void Initialize(Context context, Android.Util.IAttributeSet attrs = null)
        {
            // Inflates into this view, so the lookups below search its own descendants.
            Inflate(context, Resource.Layout.dismissible_tip_view, this);
            checkBox = FindViewById<CheckBox>(Resource.Id.checkBox);
            txtTipMessage = FindViewById<SelectableTextView>(Resource.Id.txtTipMessage);
            clickableTextView = FindViewById<ClickableSelectableTextView>(Resource.Id.clickableTextView);
            viewDismissCheckInGame = FindViewById<RelativeLayout>(Resource.Id.viewDismissCheckInGame);
            // The text acts as a second tap target for the same checkbox.
            clickableTextView.Click += ClickableTextView_Click;
            checkBox.CheckedChange += CheckBox_CheckedChange;
        }

        private void CheckBox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // Forwards the checkbox's own arguments, with this view as sender.
            CheckedChange?.Invoke(this, e);
        }

        private void ClickableTextView_Click(object sender, System.EventArgs e)
        {
            // Flips the box; assigning Checked fires the checkbox's change event, so CheckedChange
            // is raised as well.
            if (Checked)
            {
                Checked = false;
            }
            else
            {
                Checked = true;
            }
        }

        public void SetMessage(AppOptionEnum appOption)
        {
            if (appOption == AppOptionEnum.IsLineBreakInFullScreenEnabled)
            {
                var tempText = ResourceHelper.GetString(Resource.String.settings_option_description_linebreak);
                // The header and the description are joined with a single space.
                _text = string.Format("{0} {1}", ResourceHelper.GetString(Resource.String.settings_tip_linebreak_header), tempText);
                Text = _text;
            }
            else if (appOption == AppOptionEnum.IsWordWrapEnabled)
            {
                var headerText = ResourceHelper.GetString(Resource.String.settings_tip_linebreak_header);
                var tempText = ResourceHelper.GetString(Resource.String.settings_option_description_word_wrap);
                _text = string.Format("{0} {1}", headerText, tempText);
                // A spannable copy lets the marker be drawn as an icon while _text keeps the plain
                // characters.
                var ss = new SpannableString(_text);
                var replaceBitmap = ResourceHelper.GetBitmapFromId(Resource.Drawable.ic_line_break);
                // Index of the two-character marker, or -1 when the text has none.
                int placeholerOrigin = _text.IndexOf(">>");

                if (replaceBitmap != null && placeholerOrigin > -1)
                {
                    // The span covers exactly the two marker characters, from placeholerOrigin to
                    // placeholerOrigin + 2.
                    ss.SetSpan(new WMImageTextReplacementSpan(replaceBitmap, 0, 1f), placeholerOrigin, placeholerOrigin + 2, SpanTypes.ExclusiveExclusive);
                    // Set only when both the icon and the marker exist; otherwise the message view
                    // keeps its previous text.
                    txtTipMessage?.SetText(ss, TextView.BufferType.Spannable);
                }
            }
            else if (appOption == AppOptionEnum.IsShowTipHighlightToTranslate || appOption == AppOptionEnum.IsShowTipSkipLevel)
            {
                // Both tips share the header, and only the body string depends on the option.
                // Options not handled here leave the text unchanged.
                var tipText = ResourceHelper.GetString(appOption == AppOptionEnum.IsShowTipSkipLevel ? Resource.String.settings_tip_skip_level : Resource.String.settings_tip_highlight_to_translate);
                _text = string.Format("{0} {1}", ResourceHelper.GetString(Resource.String.settings_tip_linebreak_header), tipText);
                Text = _text;
            }
        }
    }
}
