/*
 * Shows a mixed list with two kinds of row, a statistics row and a course row, chosen by each
 * CourseData's Datatype. GetItemViewType maps Datatype 1 to the course layout and any other value
 * to the stats layout, and OnCreateViewHolder inflates the matching holder. OnBindViewHolder then
 * fills the stats row from AchievementStats or the course row from Course. Holders get callbacks
 * that re-raise taps as ItemStatClick for stats rows and as ItemClick, ItemLongClick or
 * PurchaseClick for course rows. The list is held by reference and can be replaced through
 * UpdateDataSource.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using System;
using System.Collections.Generic;
using DraneRex.Droid.Helpers;
using Activity = Android.App.Activity;
using Exception = System.Exception;
using Object = Java.Lang.Object;

namespace DraneRex.Droid.Adapters
{
    internal class CourseAndStatsAdapter : RecyclerView.Adapter
    {
        private List<CourseData> courseData;
        
        public event EventHandler<CourseAdapterClickEventArgs> ItemClick;
        public event EventHandler<CourseAdapterClickEventArgs> ItemStatClick;
        public event EventHandler<CourseAdapterClickEventArgs> ItemLongClick;
        public event EventHandler<CourseAdapterClickEventArgs> PurchaseClick;

        public CourseAndStatsAdapter(List<CourseData> data)
        {
            courseData = data;
        }

        /// <summary>
        /// Swaps only the list reference; the RecyclerView is not notified here.
        /// </summary>
        public void UpdateDataSource(List<CourseData> data)
        {
            courseData = data;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = null;

            // viewType comes from GetItemViewType, which only ever returns 0 or 1, so the null
            // default is not reached through it.
            switch (viewType)
            {
                case 0:
                    itemView = LayoutInflater.From(parent!.Context)
                        .Inflate(Resource.Layout.c_item_course_stats, parent, false);

                    // Stats rows get only the stat-click callback; they raise no long or purchase
                    // clicks.
                    var statsTypeViewHolder = new CourseStatsTypeViewHolder(itemView, OnStatClick);

                    return statsTypeViewHolder;

                case 1:
                    itemView = LayoutInflater.From(parent!.Context)
                        .Inflate(Resource.Layout.c_item_course, parent, false);

                    CourseTypeViewHolder viewHolder = new CourseTypeViewHolder(itemView, OnClick, OnLongClick, OnPurchaseClick);
                    return viewHolder;
                default:
                    return null;
            }
        }

        public override int GetItemViewType(int position)
        {
            // Datatype 0 and any unknown value give the stats layout (0); only 1 gives the course
            // layout.
            var d = courseData[position];
            switch (d.Datatype)
            {
                case 0:
                    return 0;
                case 1:
                    return 1;
                default:
                    return 0;
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            // A null entry is skipped, leaving the holder's views as they were.
            var item = courseData[position];
            
            if (item != null)
            {
                // Switches on the same Datatype as GetItemViewType, so the cast below matches the
                // holder created for this position; for a Datatype other than 0 or 1 the stats
                // holder made for it gets no new values.
                switch (item.Datatype)
                {
                    case 0:
                    {
                        var holder = viewHolder as CourseStatsTypeViewHolder;
                        
                        // The four stat values are assigned straight to Text with no formatting
                        // here.
                        holder.txtStatsUnitsCompleted.Text = item.AchievementStats.TotalUnitsCompleted;
                        holder.txtStatsChaptersCompleted.Text = item.AchievementStats.ChaptersCompleted;
                        holder.txtStatsChallengesCompleted.Text = item.AchievementStats.ChallengesCompleted;
                        holder.txtStatsTotalTime.Text = item.AchievementStats.TotalAppTime;
                        
                        break;
                    }
                    case 1:
                    {
                        var holder = viewHolder as CourseTypeViewHolder;
                        //Course item

                        //Set title text with the order number
                        var unitString = StringHelper.AddLeadingZeroesToString(item.Course.CourseOrder, 2);
                        // The title is the course order formatted by AddLeadingZeroesToString with
                        // width 2, then '. ' and the course title, e.g. order 5 gives '05. Intro';
                        // the string is also written to the view before the styled version
                        // replaces it.
                        var title = holder.txtCourseTitle.Text = $"{unitString}. {item.Course.CourseTitle}";
                        var spannable = new Android.Text.SpannableString(title);
                        //Color the order number
                        var foregroundColorSpan = new Android.Text.Style.ForegroundColorSpan(ResourceHelper.GetColor(Resource.Color.numbers_primary));
                        // The colour span covers characters 0 up to 3, exclusive at the end, which
                        // is the two-character number plus the dot; for '05. Intro' it colours
                        // '05.'.
                        spannable.SetSpan(foregroundColorSpan, 0, 3, Android.Text.SpanTypes.ExclusiveExclusive);
                        holder.txtCourseTitle.SetText(spannable, TextView.BufferType.Spannable);

                        var course = item.Course;
                        // The condition equals IsTryBeforeBuy || !IsPlayable, so the purchase
                        // button shows for trial or non-playable courses, and for every course
                        // when the debug flag is on; only a playable full course hides it.
                        if (!(!course.IsTryBeforeBuy && course.IsPlayable) || MainConfig.Debug.IsForceShowPurchaseButton)
                        {
                            holder.btnPurchase.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            holder.btnPurchase.Visibility = ViewStates.Gone;
                        }

                        // The translated title shows when present and translations are on;
                        // otherwise the short title is still written but the view is Gone.
                        if (course.TitleTrans != null
                            && AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUseTranslations))
                        {
                            holder.txtCourseBody.Text = course.TitleTrans;
                            holder.txtCourseBody.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            holder.txtCourseBody.Text = course.CourseTitleShort;
                            holder.txtCourseBody.Visibility = ViewStates.Gone;
                        }

                        // At 100 or more progress the bar is Gone and the tick shows; otherwise
                        // the bar shows the value and the tick is Gone. Both branches set both
                        // views because holders are reused across courses.
                        if (course.Progress >= 100)
                        {
                            holder.prgCourseProgress.Visibility = ViewStates.Gone;
                            holder.imgCourseCompleteTick.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            holder.prgCourseProgress.Progress = course.Progress;
                            holder.prgCourseProgress.Visibility = ViewStates.Visible;
                            holder.imgCourseCompleteTick.Visibility = ViewStates.Gone;
                        }

                        break;
                    }
                }
            }
        }
        
        public override int ItemCount => courseData.Count;

        void OnClick(CourseAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
        void OnStatClick(CourseAdapterClickEventArgs args) => ItemStatClick?.Invoke(this, args);
        void OnLongClick(CourseAdapterClickEventArgs args) => ItemLongClick?.Invoke(this, args);
        void OnPurchaseClick(CourseAdapterClickEventArgs args) => PurchaseClick?.Invoke(this, args);
    }

    public class CourseTypeViewHolder : RecyclerView.ViewHolder
    {
        public Views.ClickableSelectableTextView txtCourseTitle;
        public TextView txtCourseBody;
        public ProgressBar prgCourseProgress;
        public Button btnPurchase;
        public ImageView imgCourseCompleteTick;

        public CourseTypeViewHolder(View itemView, Action<CourseAdapterClickEventArgs> clickListener,
            Action<CourseAdapterClickEventArgs> longClickListener, Action<CourseAdapterClickEventArgs> purchaseClickListener) : base(itemView)
        {
            txtCourseTitle = (Views.ClickableSelectableTextView)itemView.FindViewById(Resource.Id.txtCourseTitle);
            txtCourseBody = (TextView)itemView.FindViewById(Resource.Id.txtCourseBody);
            btnPurchase = (Button)itemView.FindViewById(Resource.Id.btnPurchase);
            prgCourseProgress = (ProgressBar)itemView.FindViewById(Resource.Id.prgCourseProgress);
            imgCourseCompleteTick = (ImageView)itemView.FindViewById(Resource.Id.imgCourseCompleteTick);

            // Positions are read at tap time through AbsoluteAdapterPosition, so they track the
            // item currently bound to this recycled holder.
            btnPurchase.Click += (sender, e) => purchaseClickListener(new CourseAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            itemView.Click += (sender, e) => clickListener(new CourseAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new CourseAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            // The title text view handles its own taps, so it marks the row pressed and reports
            // the same item click; long clicks on it are not forwarded.
            txtCourseTitle.Click += (sender, e) =>
            {
                itemView.Pressed = true;
                clickListener(new CourseAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            };
        }
    }

    /// <summary>
    /// Holds the four stat values and their labels; each of these views, and the row itself,
    /// reports through the single stat-click callback passed in.
    /// </summary>
    public class CourseStatsTypeViewHolder : RecyclerView.ViewHolder
    {
        public TextView txtStatsTotalTime;
        public TextView txtStatsUnitsCompleted;
        public TextView txtStatsChallengesCompleted;
        public TextView txtStatsChaptersCompleted;
        public Views.ClickableSelectableTextView txtStatsTotalTimeLabel;
        public Views.ClickableSelectableTextView txtStatsUnitsCompletedLabel;
        public Views.ClickableSelectableTextView txtStatsChallengesCompletedLabel;
        public Views.ClickableSelectableTextView txtStatsChaptersCompletedLabel;

        public CourseStatsTypeViewHolder(View itemView, Action<CourseAdapterClickEventArgs> clickListener) : base(itemView)
        {
            txtStatsTotalTimeLabel = (Views.ClickableSelectableTextView) itemView.FindViewById(Resource.Id.txtStatsTotalTime);

            txtStatsTotalTime = (TextView)itemView.FindViewById(Resource.Id.txtStatsTotalTime);

            txtStatsTotalTimeLabel = (Views.ClickableSelectableTextView)itemView.FindViewById(Resource.Id.txtStatsTotalTimeLabel);
            txtStatsUnitsCompleted = (TextView)itemView.FindViewById(Resource.Id.txtStatsUnitsCompleted);
            txtStatsUnitsCompletedLabel = (Views.ClickableSelectableTextView)itemView.FindViewById(Resource.Id.txtStatsUnitsCompletedLabel);
            txtStatsChallengesCompleted = (TextView)itemView.FindViewById(Resource.Id.txtStatsChallengesCompleted);
            txtStatsChallengesCompletedLabel = (Views.ClickableSelectableTextView)itemView.FindViewById(Resource.Id.txtStatsChallengesCompletedLabel);
            txtStatsChaptersCompleted = (TextView)itemView.FindViewById(Resource.Id.txtStatsChaptersCompleted);
            txtStatsChaptersCompletedLabel = (Views.ClickableSelectableTextView)itemView.FindViewById(Resource.Id.txtStatsChaptersCompletedLabel);
            // Value and label views mark the row pressed before forwarding, so a tap anywhere on
            // the stats row raises ItemStatClick with this row's position.
            itemView.Click += (sender, e) => clickListener(new CourseAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            txtStatsTotalTime.Click += (sender, e) =>
            {
                itemView.Pressed = true;
                clickListener(new CourseAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            };
            txtStatsTotalTimeLabel.Click += (sender, e) =>
            {
                itemView.Pressed = true;
                clickListener(new CourseAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            };
            txtStatsUnitsCompleted.Click += (sender, e) =>
            {
                itemView.Pressed = true;
                clickListener(new CourseAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            };
            txtStatsUnitsCompletedLabel.Click += (sender, e) =>
            {
                itemView.Pressed = true;
                clickListener(new CourseAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            };
            txtStatsChallengesCompleted.Click += (sender, e) =>
            {
                itemView.Pressed = true;
                clickListener(new CourseAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            };
            txtStatsChallengesCompletedLabel.Click += (sender, e) =>
            {
                itemView.Pressed = true;
                clickListener(new CourseAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            };
            txtStatsChaptersCompleted.Click += (sender, e) =>
            {
                itemView.Pressed = true;
                clickListener(new CourseAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            };
            txtStatsChaptersCompletedLabel.Click += (sender, e) =>
            {
                itemView.Pressed = true;
                clickListener(new CourseAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            };
        }

        private void TxtStatsTotalTime_Click(object sender, EventArgs e)
        {
        }
    }

    public class CourseAdapterClickEventArgs : System.EventArgs
    {
        public View View { get; set; }
        public int Position { get; set; }
    }
}
