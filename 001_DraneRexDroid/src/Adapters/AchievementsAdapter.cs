/*
 * Feeds a RecyclerView with a mixed list of AchievementData rows and draws each row as either a
 * statistics summary card or an achievement entry. GetItemViewType turns each row's DataType into
 * one of two view-type constants from AchievementsViewModel. OnCreateViewHolder inflates the
 * layout and holder for that constant, and OnBindViewHolder copies the row's fields into the
 * holder's views. A tap on a stats card goes from the holder's click lambda through the adapter's
 * OnClick to the public ItemClick event, carrying the tapped view and its adapter position.
 */
using System;
using Android.Graphics;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using System.Collections.Generic;
using Android.Views;
using AndroidX.Core.Content;
using DraneRex.Droid.Helpers;
using DraneRex.Shared.Config;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using DraneRex.Droid.Views;

namespace DraneRex.Droid.Adapters
{
    class AchievementsAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The caller's list itself, not a copy; positions from RecyclerView index straight into
        /// it, so changes to it appear only after the caller notifies the adapter.
        /// </summary>
        private readonly List<AchievementData> dataset;

        /// <summary>
        /// Raised for taps on stats cards; achievement holders get no click callback, so taps on
        /// them never raise it.
        /// </summary>
        public event EventHandler<AchievementAdapterClickEventArgs> ItemClick;

        public AchievementsAdapter(List<AchievementData> data)
        {
            dataset = data;
        }

        /// <summary>
        /// viewType is the value GetItemViewType returned for the position; stats holders receive
        /// OnClick as their click callback.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView;

            switch (viewType)
            {
                case AchievementsViewModel.TYPE_STATS:
                    itemView = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.item_achievement_stats, parent, false);
                    return new AchievementStatsTypeViewHolder(itemView, OnClick);
                case AchievementsViewModel.TYPE_ACHIEVEMENT:
                    itemView = LayoutInflater.From(parent.Context)
                        .Inflate(Resource.Layout.item_achievement, parent, false);
                    return new AchievementTypeViewHolder(itemView);
                default:
                    // fail
                    return null;
            }
        }

        /// <summary>
        /// A row whose DataType is TYPE_ACHIEVEMENT yields TYPE_ACHIEVEMENT; any unrecognised
        /// DataType falls back to TYPE_STATS, and OnBindViewHolder then leaves that stats holder
        /// unfilled because its switch has no matching case.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var item = dataset[position];

            switch (item.DataType)
            {
                case AchievementsViewModel.TYPE_STATS:
                    return AchievementsViewModel.TYPE_STATS;
                case AchievementsViewModel.TYPE_ACHIEVEMENT:
                    return AchievementsViewModel.TYPE_ACHIEVEMENT;
                default:
                    // fail
                    return AchievementsViewModel.TYPE_STATS;
            }
        }

        /// <summary>
        /// Switches on the row's DataType rather than the holder's type, relying on GetItemViewType
        /// having paired the two; the as-casts depend on that pairing.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = dataset[position];
            if (item != null)
            {
                switch (item.DataType)
                {
                    case AchievementsViewModel.TYPE_STATS:
                        var statsTypeViewHolder = viewHolder as AchievementStatsTypeViewHolder;

                        // The stats values are assigned directly as Text, so the model supplies
                        // them as ready-formatted strings.
                        statsTypeViewHolder.txtStatsChaptersCompleted.Text = item.Stats.ChaptersCompleted;
                        statsTypeViewHolder.txtStatsChallengesCompleted.Text = item.Stats.ChallengesCompleted;
                        statsTypeViewHolder.txtStatsTotalTime.Text = item.Stats.TotalAppTime;
                        statsTypeViewHolder.txtStatsUnitsCompleted.Text = item.Stats.TotalUnitsCompleted;
                        break;

                    case AchievementsViewModel.TYPE_ACHIEVEMENT:
                        var viewHolderType = viewHolder as AchievementTypeViewHolder;

                        viewHolderType.txtAchievement.Text = item.Row.Title;

                        // The award image is looked up by filename as a resource id each time a
                        // row is bound.
                        int resId = ResourceHelper.GetResourceIdFromFilename(item.Row.ImageFilename);
                        viewHolderType.imgAward.SetImageResource(resId);

                        // Both branches set alpha and date visibility, so a recycled holder does
                        // not keep the previous row's state; unawarded rows are dimmed to 20%
                        // opacity and hide the date with Invisible, which keeps the space the date
                        // occupies.
                        if (item.Row.IsAwarded)
                        {
                            viewHolderType.imgAward.Alpha = 1.0f;
                            viewHolderType.txtAchievementDate.Text = item.Row.Date;
                            viewHolderType.txtAchievementDate.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            viewHolderType.imgAward.Alpha = 0.2f;
                            viewHolderType.txtAchievementDate.Visibility = ViewStates.Invisible;
                        }

                        break;
                }
            }
        }

        public override int ItemCount => dataset.Count;

        /// <summary>
        /// Forwards holder clicks to ItemClick; with no subscriber the tap is ignored.
        /// </summary>
        void OnClick(AchievementAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
    }

    public class AchievementStatsTypeViewHolder : RecyclerView.ViewHolder
    {
        public TextView txtStatsTotalTime;
        public TextView txtStatsUnitsCompleted;
        public TextView txtStatsChallengesCompleted;
        public TextView txtStatsChaptersCompleted;
        public ImageView imgAward;

        public AchievementStatsTypeViewHolder(View itemView, Action<AchievementAdapterClickEventArgs> clickListener) : base(itemView)
        {
            txtStatsTotalTime = (TextView)itemView.FindViewById(Resource.Id.txtStatsTotalTime);
            txtStatsUnitsCompleted = (TextView)itemView.FindViewById(Resource.Id.txtStatsUnitsCompleted);
            txtStatsChallengesCompleted = (TextView)itemView.FindViewById(Resource.Id.txtStatsChallengesCompleted);
            txtStatsChaptersCompleted = (TextView)itemView.FindViewById(Resource.Id.txtStatsChaptersCompleted);

            // AbsoluteAdapterPosition is read when the tap happens, not at construction, so the
            // reported position is wherever this recycled holder is currently bound.
            itemView.Click += (sender, e) => clickListener(new AchievementAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
        }
    }

    public class AchievementTypeViewHolder : RecyclerView.ViewHolder
    {
        public TextView txtAchievement;
        public TextView txtAchievementDate;
        public ImageView imgAward;
        public ImageView imgShield;
        public ImageView imgOctagon;

        /// <summary>
        /// The title view is cast to ClickableSelectableTextView but stored as a plain TextView.
        /// </summary>
        public AchievementTypeViewHolder(View itemView) : base(itemView)
        {
            txtAchievement = (ClickableSelectableTextView)itemView.FindViewById(Resource.Id.txtAchievement);
            txtAchievementDate = (TextView)itemView.FindViewById(Resource.Id.txtAchievementDate);
            imgAward = (ImageView)itemView.FindViewById(Resource.Id.imgAward);
        }
    }

    /// <summary>
    /// Payload of ItemClick: the tapped item view and its adapter position at tap time.
    /// </summary>
    public class AchievementAdapterClickEventArgs : EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
