/*
 * Shows sentence history rows in a RecyclerView, each bound to a single text view, and re-raises
 * row taps as adapter events. HistoryAdapter binds the plain sentence text.
 * SentenceHistoryAdapterInGame reuses its holder creation and list, but for the row at position 0
 * it applies a WMMaskSpan over the sentence's mask range before showing it.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using DraneRex.Shared.Models;
using DraneRex.Droid.Views;
using System;
using System.Collections.Generic;
using Android.Text;
using DraneRex.Droid.Helpers;
using Object = Java.Lang.Object;

namespace DraneRex.Droid.Adapters
{
    internal class HistoryAdapter : RecyclerView.Adapter
    {
        public event EventHandler<HistoryAdapterClickEventArgs> ItemClick;
        public event EventHandler<HistoryAdapterClickEventArgs> ItemLongClick;
        public event EventHandler<HistoryAdapterClickEventArgs> ListenClick;
        /// <summary>
        /// Protected so the in-game subclass binds from the same list; the reference is kept as
        /// given, so changes the caller makes to that list are what ItemCount and binding see.
        /// </summary>
        protected readonly List<History> sentenceList;

        public HistoryAdapter(List<History> data)
        {
            sentenceList = data;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = null;

            itemView = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.c_item_history, parent, false);
            // Besides click and long click, the holder gets a listen callback that forwards to
            // ListenClick.
            HistoryAdapterViewHolder viewHolder =
                new HistoryAdapterViewHolder(itemView, OnClick, OnLongClick, OnListenClick);
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = sentenceList[position];
            var holder = viewHolder as HistoryAdapterViewHolder;

            holder.txtSentence.Text = item.Sentence;
        }

        public override int ItemCount => sentenceList.Count;

        void OnClick(HistoryAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
        void OnLongClick(HistoryAdapterClickEventArgs args) => ItemLongClick?.Invoke(this, args);
        void OnListenClick(HistoryAdapterClickEventArgs args) => ListenClick?.Invoke(this, args);
    }
    
    /// <summary>
    /// Custom HistoryAdapter used only in Game Layout
    /// </summary>
    internal class SentenceHistoryAdapterInGame : HistoryAdapter
    {
        public SentenceHistoryAdapterInGame(List<History> data) : base(data)
        {
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = sentenceList[position];
            var holder = viewHolder as HistoryAdapterViewHolder;

            //In every sentence except of the first one (which is the activeSentence) we show the whole sentence text
            if (position == 0 && item.MaskEnd > 0)
            {
                //Mask sub sentence text
                Android.Text.SpannableString sentence = new Android.Text.SpannableString(item.Sentence);

                // Only position 0 with MaskEnd above 0 gets this span; it covers characters from
                // MaskStart up to but not including MaskEnd and is built from three precise pixel
                // dimensions and the accent colour.
                sentence.SetSpan(
                    new WMMaskSpan(ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.left_layout_wordmeaning_nonsticky_margin_space),
                        ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.left_layout_wordmeaning_nonsticky_margin),
                        ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.left_layout_wordmeaning_nonteaching_margin),
                        ResourceHelper.GetColor(Resource.Color.colorAccent)),
                    item.MaskStart,
                    item.MaskEnd,
                    SpanTypes.ExclusiveExclusive);
                holder.txtSentence.SetText(sentence, TextView.BufferType.Spannable);
            }
            else
            {
                // Setting plain text also drops any span left from an earlier bind, since holders
                // are recycled.
                holder.txtSentence.Text = item.Sentence;
            }
        }
    }
}
