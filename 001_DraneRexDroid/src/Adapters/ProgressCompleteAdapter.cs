/*
 * Lists progress entries, each with a numbered title, a completion tick and three star images.
 * OnBindViewHolder numbers each title from its position. Stars show only once the IsShowStars flag
 * is on, which happens when the row at position 0 is bound with a score above zero. When stars
 * show, ValueCalculations.GetStarIndexForScore turns the score into an index, and SetStar maps
 * that index to full, half and empty star drawables. ShowEmptyStars only sets the visibility of
 * the three stars.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using DraneRex.Shared.Config;
using DraneRex.Shared.Models;
using DraneRex.Droid.Helpers;
using DraneRex.Shared.ContentData;

namespace DraneRex.Droid.Adapters
{
    internal class ProgressCompleteAdapter : RecyclerView.Adapter
    {
        List<ProgressCompleteData> list;

        /// <summary>
        /// Once set true it is never cleared, so from then on every bind on this adapter shows
        /// stars.
        /// </summary>
        bool IsShowStars = false;

        public ProgressCompleteAdapter(List<ProgressCompleteData> data)
        {
            list = data;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = null;

            itemView = LayoutInflater.From(parent.Context)
                .Inflate(Resource.Layout.c_item_progress_complete, parent, false);

            ProgressCompleteAdapterViewHolder viewHolder = new ProgressCompleteAdapterViewHolder(itemView);
            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            ProgressCompleteData item = list[position];
            var holder = viewHolder as ProgressCompleteAdapterViewHolder;
            const int starFull = Resource.Drawable.ic_star_full_24dp;
            const int starHalf = Resource.Drawable.ic_star_half_24dp;
            const int starEmpty = Resource.Drawable.ic_star_empty_24dp;

            string title = ContentHelper.CleanEnglishDialectMarkers(item.Title);

            // Dialect markers are stripped first, and titles are numbered from 1 by passing
            // position + 1 along with the numbers colour.
            holder.TitleText.SetText(Helpers.PseudoHtmlToSpanConverter.StringToSpanWithPrecedingColoredNumber(title,
                    Resource.Color.numbers_primary, position + 1, 2), TextView.BufferType.Spannable);

            //Logic for showing stars after completing the first unit
            if (position == 0 && item.Score > 0)
            {
                IsShowStars = true;
            }
            if (IsShowStars)
            {
                //Show the stars for all items
                ShowEmptyStars(holder, ViewStates.Visible, ViewStates.Visible, ViewStates.Visible);
                // Index to stars: 6 gives three full, 5 two full and a half, 4 two full, 3 one
                // full and a half, 2 one full; 0 gives three empty stars and hides the tick, and
                // any other index, such as 1, gives three empty stars with the tick still visible.
                int starIdx = ValueCalculations.GetStarIndexForScore(item.Score);
                holder.Tick.Visibility = ViewStates.Visible;
                switch (starIdx)
                {
                    case 6:
                        SetStar(holder, starFull, starFull, starFull);
                        break;
                    case 5:
                        SetStar(holder, starFull, starFull, starHalf);
                        break;
                    case 4:
                        SetStar(holder, starFull, starFull, starEmpty);
                        break;
                    case 3:
                        SetStar(holder, starFull, starHalf, starEmpty);
                        break;
                    case 2:
                        SetStar(holder, starFull, starEmpty, starEmpty);
                        break;
                    case 0:
                        holder.Tick.Visibility = ViewStates.Gone;
                        SetStar(holder, starEmpty, starEmpty, starEmpty);
                        break;
                    default:
                        SetStar(holder, starEmpty, starEmpty, starEmpty);
                        break;
                }
            }
            else
            {
                // Without the flag all three stars are Gone; the tick's visibility is not touched
                // on this path.
                ShowEmptyStars(holder, ViewStates.Gone, ViewStates.Gone, ViewStates.Gone);
            }
        }

        public override int ItemCount => list.Count;

        /// <summary>
        /// Sets only the visibility of the three star views; their images come from SetStar.
        /// </summary>
        internal static void ShowEmptyStars(ProgressCompleteAdapterViewHolder holder, ViewStates star1, ViewStates star2, ViewStates star3)
        {
            holder.imgStar1.Visibility = star1;
            holder.imgStar2.Visibility = star2;
            holder.imgStar3.Visibility = star3;
        }

        /// <summary>
        /// Applies the three drawable resources in the order imgStar1, imgStar2, imgStar3.
        /// </summary>
        internal static void SetStar(ProgressCompleteAdapterViewHolder holder, int res1, int res2, int res3)
        {
            holder.imgStar1.SetImageResource(res1);
            holder.imgStar2.SetImageResource(res2);
            holder.imgStar3.SetImageResource(res3);
        }
    }

    public class ProgressCompleteAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView TitleText;
        public ImageView Tick;
        public ImageView imgStar1;
        public ImageView imgStar2;
        public ImageView imgStar3;

        public ProgressCompleteAdapterViewHolder(View itemView) : base(itemView)
        {
            TitleText = itemView.FindViewById<TextView>(Resource.Id.txtProgressTitle);
            Tick = itemView.FindViewById<ImageView>(Resource.Id.imgCompleteTick);
            imgStar1 = (ImageView)itemView.FindViewById(Resource.Id.imgStar1);
            imgStar2 = (ImageView)itemView.FindViewById(Resource.Id.imgStar2);
            imgStar3 = (ImageView)itemView.FindViewById(Resource.Id.imgStar3);
        }
    }

    public class ChapterCompleteAdapterClickEventArgs : System.EventArgs
    {
        public int Position { get; set; }
    }
}
