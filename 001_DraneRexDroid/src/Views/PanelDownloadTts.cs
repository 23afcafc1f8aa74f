using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using DraneRex.Droid.Helpers;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.TextToSpeech;
using System;

namespace DraneRex.Droid.Views
{
    class PanelDownloadTts : LinearLayout
    {
        /// <summary>
        /// This field is set once by whichever constructor runs, from the button found in the
        /// inflated layout.
        /// </summary>
        readonly Button btnDownload;

        public PanelDownloadTts(Context context)
            : base(context)
        {
            btnDownload = Init();
        }

        public PanelDownloadTts(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            btnDownload = Init();
        }

        public PanelDownloadTts(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            btnDownload = Init();
        }

        public PanelDownloadTts(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
            btnDownload = Init();
        }

        /// <summary>
        /// The layout must contain the download button id, or a null reference leads to errors in
        /// ActivateIfRequired.
        /// </summary>
        public Button Init()
        {
            Inflate(this.Context, Resource.Layout.panel_download_tts, this);
            Orientation = Orientation.Vertical;
            return FindViewById<Button>(Resource.Id.btnDownloadTts);
        }

        /// <summary>
        /// The panel is only shown when the preferred TTS voice is not in use.
        /// </summary>
        public void ActivateIfRequired()
        {
            if (!TextToSpeechPlayer.IsUsingPreferredVoice)
            {
                // Any earlier subscription is removed first, so one tap starts the download once
                // even when this is called again while the voice is still missing.
                btnDownload.Click -= ButtonDownloadTts_Click;
                btnDownload.Click += ButtonDownloadTts_Click;
                Visibility = ViewStates.Visible;
            }
            else
            {
                Visibility = ViewStates.Gone;
            }
        }

        // No need update or install the missing voice as Android handle this
        // via 'Manage Voice Data ...' native user prompt upon user dictionary
        // entry saving when a new language is used.
        private void ButtonDownloadTts_Click(object sender, EventArgs e)
        {
            LinkHelper.DownloadTTS(Context);
        }

        protected override void OnDetachedFromWindow()
        {
            // The handler is detached here, and it is only reattached through another
            // ActivateIfRequired call.
            btnDownload.Click -= ButtonDownloadTts_Click;
            base.OnDetachedFromWindow();
        }
    }
}
