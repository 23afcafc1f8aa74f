/*
 * Connects a history row's sentence text, GB and US listen buttons and flag images to three
 * callbacks. Taps on the row or the sentence raise the click callback, and a long press raises the
 * long-click one. Each listen button or flag raises the listen callback with Locale set to that
 * dialect's enum name. Position is read from AbsoluteAdapterPosition when the tap happens, not
 * when the holder is built.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using DraneRex.Droid.Views;
using DraneRex.Shared.ViewModels;


namespace DraneRex.Droid.Adapters
{
    public class HistoryAdapterViewHolder : RecyclerView.ViewHolder
    {
        public ClickableSelectableTextView txtSentence;
        public ImageButton btnListenGB;
        public ImageButton btnListenFlagGB;
        public ImageButton btnListenUS;
        public ImageButton btnListenFlagUS;
        public ImageButton btnSpeak;
        public ImageView imgFlagGB;
        public ImageView imgFlagUS;


        public HistoryAdapterViewHolder(View itemView, Action<HistoryAdapterClickEventArgs> clickListener, Action<HistoryAdapterClickEventArgs> longClickListener,
            Action<HistoryAdapterClickEventArgs> listenClickListener) : base(itemView)
        {
            txtSentence = itemView.FindViewById<ClickableSelectableTextView>(Resource.Id.txtSentence);
            btnListenGB = itemView.FindViewById<ImageButton>(Resource.Id.btnListenGB);
            btnListenUS = itemView.FindViewById<ImageButton>(Resource.Id.btnListenUS);
            imgFlagGB = itemView.FindViewById<ImageView>(Resource.Id.imgFlagGB);
            imgFlagUS = itemView.FindViewById<ImageView>(Resource.Id.imgFlagUS);

            itemView.Click += (sender, e) => clickListener(new HistoryAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new HistoryAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });

            // Text-to-speech support for each dialect is checked once, when the holder is built.
            // If GB is supported, the button and the flag both raise the same listen event, so
            // either one requests GB. If not, both are removed from the layout with Gone rather
            // than only hidden.
            if (Shared.TextToSpeech.TextToSpeechPlayer.IsTTSLocaleSupported(EnglishDialect.GB.ToString()))
            {
                btnListenGB.Click += (sender, e) => listenClickListener(new HistoryAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition, Locale = EnglishDialect.GB.ToString() });
                imgFlagGB.Click += (sender, e) => listenClickListener(new HistoryAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition, Locale = EnglishDialect.GB.ToString() });
            }
            else
            {
                btnListenGB.Visibility = ViewStates.Gone;
                imgFlagGB.Visibility = ViewStates.Gone;
            }
            
            // The same rule applies to the US dialect, checked on its own, so a row can offer one
            // dialect, both or none.
            if (Shared.TextToSpeech.TextToSpeechPlayer.IsTTSLocaleSupported(EnglishDialect.US.ToString()))
            {
                btnListenUS.Click += (sender, e) => listenClickListener(new HistoryAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition, Locale = EnglishDialect.US.ToString() });
                imgFlagUS.Click += (sender, e) => listenClickListener(new HistoryAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition, Locale = EnglishDialect.US.ToString() });
            }
            else
            {
                btnListenUS.Visibility = ViewStates.Gone;
                imgFlagUS.Visibility = ViewStates.Gone;
            }

            // Sentence text taps raise the same click event as the row itself.
            txtSentence.Click += (sender, e) => clickListener(new HistoryAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
        }
    }
}
