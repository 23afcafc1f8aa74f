/*
 * Binds a list of Chapter items into RecyclerView rows and re-raises row taps as adapter events.
 * OnCreateViewHolder inflates one row layout and gives the holder three callbacks that forward to
 * ItemClick, ItemLongClick and PurchaseClick. OnBindViewHolder then sets the current-chapter
 * arrow, title, trial label, purchase button, translated subtitle and progress views from the
 * chapter at that position. A title wider than the text area gets a line break before its first
 * '('. GetTextAreaWidth derives that area from the screen width and dimension resources and caches
 * it in static fields shared by every instance of the adapter.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;
using DraneRex.Shared.Config;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using Color = Android.Graphics.Color;
using Object = Java.Lang.Object;
using DraneRex.Droid.Helpers;
using DraneRex.Shared.ContentData;

namespace DraneRex.Droid.Adapters
{
    /// <summary>
    /// Row adapter for chapters; the current chapter is the one whose ChapterId equals
    /// MenuManager.ChapterId.
    /// </summary>
    internal class ChapterAdapter : RecyclerView.Adapter
    {
        private List<Chapter> chapterList;
        /// <summary>
        /// Cached text-area widths in pixels, one without and one with the current arrow; null
        /// means not yet computed, and both are filled together on the first GetTextAreaWidth call
        /// and then reused for the life of the process.
        /// </summary>
        private static float? _textWidthValue;
        private static float? _textWidthWithCurrentArrowValue;

        public event EventHandler<ChapterAdapterClickEventArgs> ItemClick;
        public event EventHandler<ChapterAdapterClickEventArgs> ItemLongClick;
        public event EventHandler<ChapterAdapterClickEventArgs> PurchaseClick;

        public ChapterAdapter(List<Chapter> data)
        {
            chapterList = data;
        }

        /// <summary>
        /// Only swaps the list reference; nothing here tells the RecyclerView that rows changed, so
        /// ItemCount and later binds simply read the new list.
        /// </summary>
        public void UpdateDataSource(List<Chapter> data)
        {
            chapterList = data;
        }

        /// <summary>
        /// Every row uses the same layout, so viewType is ignored.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = null;

            itemView = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.c_item_chapter, parent, false);

            ChapterAdapterViewHolder viewHolder = new ChapterAdapterViewHolder(itemView, OnClick, OnLongClick, OnPurchaseClick);
            return viewHolder;
        }

        /// <summary>
        /// Calculates the available space for title and subtitle text and optionally current arrow to calculate how to cut the title into 2 lines.
        /// </summary>
        /// <param name="hasCurrentArrow"></param>
        /// <returns></returns>
        static float GetTextAreaWidth(Boolean hasCurrentArrow)
        {
            if (hasCurrentArrow && _textWidthWithCurrentArrowValue.HasValue)
            {
                return (float) _textWidthWithCurrentArrowValue;
            }

            if (!hasCurrentArrow && _textWidthValue.HasValue)
            {
                return (float) _textWidthValue;
            }

            // Both cache fields are filled at once, so after the first call either kind of request
            // returns from cache. Example: a 1080px screen with 48px margins and 32px padding
            // gives 1080 - 96 - 64 = 920px; with a 40px arrow and a 16px arrow margin the arrow
            // variant is 920 - 56 = 864px.
            _textWidthValue = ThisDevice.Screen.WidthPx //total screen width
                              - 2 * ResourceHelper.GetDimensionInPixels(Resource.Dimension.activity_horizontal_margin) //cardviewmargin
                              - 2 * ResourceHelper.GetDimensionInPixels(Resource.Dimension.item_rounded_padding_side); //surrounding layout padding

            _textWidthWithCurrentArrowValue = _textWidthValue 
                                              - ResourceHelper.GetDimensionInPixels(Resource.Dimension.chapter_item_current_indicator_width) //arrow width
                                              - ResourceHelper.GetDimensionInPixels(Resource.Dimension.chapter_item_current_indicator_margin); //arrow margin

            return hasCurrentArrow ? (float) _textWidthWithCurrentArrowValue : (float) _textWidthValue;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = chapterList[position];
            var holder = viewHolder as ChapterAdapterViewHolder;

            

            //Set white arrow icons as current
            if (MenuManager.ChapterId == item.ChapterId)
            {
                // The arrow's drawable is tinted with a source-atop colour filter so it draws in
                // the white colour resource; other rows hide it with Gone, which has to be set
                // because a recycled holder may last have shown the current chapter.
                holder.imgCurrentChapter.Visibility = ViewStates.Visible;
                Drawable d = holder.imgCurrentChapter.Drawable;
                if (d != null)
                {
                    d.SetColorFilter(new PorterDuffColorFilter(ResourceHelper.GetColor(Resource.Color.white_analytics), PorterDuff.Mode.SrcAtop));
                }
            }
            else
            {
                holder.imgCurrentChapter.Visibility = ViewStates.Gone;
            }
            
            //Format title
            string title = MenuManager.AddOrderNumberToTitle(ContentHelper.CleanEnglishDialectMarkers(item.ChapterTitle), item.ChapterOrder);
            //Check if extra break is needed
            var numberEnd = title.IndexOf('(');

            // numberEnd is the index of the first '(' in the numbered title; without one the title
            // always stays on a single line.
            if (numberEnd > -1)
            {
                //Measure if extra break is needed
                if (holder.txtChapterTitle.Paint != null)
                {
                    // Reads the arrow visibility set earlier in this method, so the arrow step
                    // must stay before this measurement; a visible arrow narrows the available
                    // width.
                    Boolean hasCurrentIndicator = holder.imgCurrentChapter.Visibility == ViewStates.Visible;
                    // MeasureText gives the width of the whole title as one line in the view's
                    // current paint. Example: a 950px title against a 920px area is too wide, so
                    // '\n' goes in right before '(' and the parenthesised part moves to the second
                    // line.
                    var width = holder.txtChapterTitle.Paint.MeasureText(title);

                    if (width > GetTextAreaWidth(hasCurrentIndicator))
                    {
                        title = title.Insert(numberEnd, "\n");
                    }
                }
            }

            holder.txtChapterTitle.Text = title;

            //Set try before buy
            if (item.IsTryBeforeBuy)
            {
                // Trial chapters show only the trial label; the guide icon and purchase button are
                // hidden.
                holder.txtChapterTrial.Visibility = ViewStates.Visible;
                holder.imgGuide.Visibility = ViewStates.Gone; 
                holder.btnPurchase.Visibility = ViewStates.Gone;
            }
            else
            {
                //Set if content is playable
                if (item.IsPlayable)
                {
                    holder.imgGuide.Visibility = ViewStates.Gone;
                    holder.btnPurchase.Visibility = ViewStates.Gone; 
                }
                else
                {
                    // A non-playable chapter shows the purchase button, while the guide icon
                    // becomes Invisible, which keeps its layout space, rather than Gone.
                    holder.imgGuide.Visibility = ViewStates.Invisible; 
                    holder.btnPurchase.Visibility = ViewStates.Visible;
                }
                holder.txtChapterTrial.Visibility = ViewStates.Gone;
            }

            //Translated sub title
            if (item.TitleTrans != null
                && AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUseTranslations))
            {
                // The subtitle shows only when a translation exists and the translations setting
                // is on; its pseudo-HTML is turned into a spannable with symbols replaced.
                holder.txtChapterBody.Visibility = ViewStates.Visible;
                holder.txtChapterBody.SetText(PseudoHtmlToSpanConverter.StringToSpanWithSymbolsReplaced(item.TitleTrans), TextView.BufferType.Spannable);
            }
            else
            {
                holder.txtChapterBody.Visibility = ViewStates.Gone; 
            }
            
            //Progress
            if (item.Progress >= 100)
            {
                // At 100 or more the bar turns Invisible, keeping its space, and the completion
                // tick shows; below that the bar shows item.Progress and the tick is Gone.
                holder.chapterProgressBar.Visibility = ViewStates.Invisible;
                holder.imgChapterCompleteTick.Visibility = ViewStates.Visible;
            }
            else
            {
                holder.imgChapterCompleteTick.Visibility = ViewStates.Gone;
                holder.chapterProgressBar.Visibility = ViewStates.Visible;
                holder.chapterProgressBar.Progress = item.Progress;
            }
        }
        
        public override int ItemCount => chapterList.Count;

        /// <summary>
        /// Each forwarder raises its event only when a handler is attached.
        /// </summary>
        void OnClick(ChapterAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
        void OnLongClick(ChapterAdapterClickEventArgs args) => ItemLongClick?.Invoke(this, args);
        void OnPurchaseClick(ChapterAdapterClickEventArgs args) => PurchaseClick?.Invoke(this, args);
    }

    /// <summary>
    /// Looks up the row's views once and wires them to the adapter callbacks passed in.
    /// </summary>
    public class ChapterAdapterViewHolder : RecyclerView.ViewHolder
    {
        public Views.ClickableSelectableTextView txtChapterTitle;
        public Views.ClickableSelectableTextView txtChapterBody;
        public ImageView imgChapterCompleteTick;
        public ImageView imgCurrentChapter;
        public ImageView imgGuide;
        public TextView txtChapterTrial;
        public ProgressBar chapterProgressBar;
        public Button btnPurchase;

        public ChapterAdapterViewHolder(View itemView, Action<ChapterAdapterClickEventArgs> clickListener,
            Action<ChapterAdapterClickEventArgs> longClickListener, Action<ChapterAdapterClickEventArgs> purchaseClickListener) : base(itemView)
        {
            txtChapterTitle = (Views.ClickableSelectableTextView)itemView.FindViewById(Resource.Id.txtChapterTitle);
            txtChapterBody = (Views.ClickableSelectableTextView)itemView.FindViewById(Resource.Id.txtChapterBody);
            txtChapterTrial = (TextView) itemView.FindViewById(Resource.Id.txtChapterTrial);
            chapterProgressBar = (ProgressBar)itemView.FindViewById(Resource.Id.chapterProgressBar);
            imgChapterCompleteTick = (ImageView)itemView.FindViewById(Resource.Id.imgChapterCompleteTick);
            imgCurrentChapter = (ImageView)itemView.FindViewById(Resource.Id.imgCurrentChapter);
            imgGuide = (ImageView) itemView.FindViewById(Resource.Id.imgGuide);
            btnPurchase = (Button) ItemView.FindViewById(Resource.Id.btnPurchase);

            // Each handler reads AbsoluteAdapterPosition when the tap happens, not when the holder
            // is built, so the reported position follows whatever item the recycled holder
            // currently shows.
            btnPurchase.Click += (sender, e) => purchaseClickListener(new ChapterAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            itemView.Click += (sender, e) => clickListener(new ChapterAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new ChapterAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            // Taps on the title and subtitle text views mark the row pressed and report a normal
            // item click; they do not forward long clicks.
            txtChapterTitle.Click += (sender, e) => {
                itemView.Pressed = true;
                clickListener(new ChapterAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            };
            txtChapterBody.Click += (sender, e) => {
                itemView.Pressed = true;
                clickListener(new ChapterAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            };
        }
    }

    public class ChapterAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
