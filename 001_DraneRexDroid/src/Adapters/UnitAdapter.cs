/*
 * Turns a list of Unit items into rows. Each row gets an optional translated body, three stars
 * picked from the score, a choice of play, replay, guide and current-arrow icons, a numbered title
 * that breaks before its '(' when too wide, and a text-to-speech warning on listening units.
 * Because holders are recycled, every bind sets each icon's visibility again. OnClick,
 * OnGuideClick and OnRewardClick re-raise ItemClick, GuideClick and RewardClick when invoked. The
 * title width is computed once and kept in static fields shared by all instances.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using DraneRex.Droid.Helpers;
using DraneRex.Droid.Views;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Enums;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.TextToSpeech;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Droid.Adapters
{
    class UnitAdapter : RecyclerView.Adapter
    {
        public event EventHandler<UnitAdapterClickEventArgs> ItemClick;
        public event EventHandler<UnitAdapterClickEventArgs> GuideClick;
        public event EventHandler<UnitAdapterClickEventArgs> RewardClick;

        private List<Unit> unitList;
        /// <summary>
        /// These hold the pixel widths of the title area without and with the current-arrow column.
        /// Both are null until GetTextAreaWidth first runs, then set together and kept, so the
        /// screen width from that first call is reused.
        /// </summary>
        private static float? _textWidthValue;
        private static float? _textWidthWithCurrentArrowValue;

        public UnitAdapter(List<Unit> data)
        {
            unitList = data;
        }

        /// <summary>
        /// Only swaps the list reference and raises no change notification itself. ItemCount and
        /// binding read the new list from then on.
        /// </summary>
        public void UpdateDataSource(List<Unit> data)
        {
            unitList = data;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = null;

            itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.unitrow, parent, false);

            var vh = new UnitAdapterViewHolder(itemView, OnClick, OnGuideClick, OnRewardClick);
            return vh;
        }

        /// <summary>
        /// Text width is the screen width less both row margins and both paddings, and the arrow
        /// variant also subtracts the image width and its end margin. E.g. a 1080 px screen with 16
        /// px margins, 12 px padding, a 48 px image and an 8 px margin gives 1080 - 32 - 24 = 1024
        /// px, or 1024 - 56 = 968 px with the arrow.
        /// </summary>
        private static float GetTextAreaWidth (bool hasCurrentArrow)
        {
            if (hasCurrentArrow && _textWidthWithCurrentArrowValue != null)
                return (float)_textWidthWithCurrentArrowValue;
            else if (!hasCurrentArrow && _textWidthValue != null)
                return (float)_textWidthValue;
            else
            {
                float rowMargin = ResourceHelper.GetDimensionInPixels(Resource.Dimension.unitrow_margin_horizontal);
                float rowPadding = ResourceHelper.GetDimensionInPixels(Resource.Dimension.unit_padding);
                float imageWidth = ResourceHelper.GetDimensionInPixels(Resource.Dimension.unitrow_image_width);
                float imageMargin = ResourceHelper.GetDimensionInPixels(Resource.Dimension.unitrow_image_margin_end);

                float screenWidth = ThisDevice.Screen.WidthPx;
                float rowMarginWidth = 2 * rowMargin;
                float rowPaddingWidth = 2 * rowPadding;
                float rowImageWidth = imageWidth + imageMargin;

                _textWidthValue = screenWidth - rowMarginWidth - rowPaddingWidth;
                _textWidthWithCurrentArrowValue = _textWidthValue - rowImageWidth;

                return hasCurrentArrow ? (float)_textWidthWithCurrentArrowValue : (float)_textWidthValue;
            }
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            int starGold = Resource.Drawable.icon_star_gold;
            int starHalf = Resource.Drawable.icon_star_half;
            int starEmpty = Resource.Drawable.icon_star_empty;

            var item = unitList[position];
            var holder = viewHolder as UnitAdapterViewHolder;

            // Text
            if (item.TitleTrans != null && AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUseTranslations))
            {
                // The body appears only when the unit has a translated title and the translations
                // setting is on. Its pseudo-HTML is converted to a spannable with symbols
                // replaced.
                holder.txtUnitBody.Visibility = ViewStates.Visible;
                holder.txtUnitBody.SetText(PseudoHtmlToSpanConverter.StringToSpanWithSymbolsReplaced(item.TitleTrans), TextView.BufferType.Spannable);
            }
            else
                holder.txtUnitBody.Visibility = ViewStates.Gone;

            // Stars
            if (item.IsPlayable || (!item.IsPlayable && item.IsCompleted))
            {
                // Reached for any unit that is playable or completed. Invisible, not Gone, keeps
                // the overlay's space in the layout.
                SetStarVisibility(holder, ViewStates.Visible, ViewStates.Visible, ViewStates.Visible);

                holder.vwOverlay.Visibility = ViewStates.Invisible;

                // A positive score shows replay in place of play, the arrow and the guide, and the
                // stars come from the score.
                if (item.Score > 0)
                {
                    holder.imgCurrentArrow.Visibility = ViewStates.Gone;
                    holder.imgPlay.Visibility = ViewStates.Gone;
                    holder.imgReplay.Visibility = ViewStates.Visible;
                    holder.imgGuide.Visibility = ViewStates.Gone;

                    var score = (float)item.Score;
                    // Star index 6 gives three gold stars, 5 two and a half, 4 two, 3 one and a
                    // half and 2 one. Any other index, including 0 or 1, gives a single half star.
                    switch (ValueCalculations.GetStarIndexForScore(score))
                    {
                        case 6:
                            // Gold
                            ShowStars(holder, starGold, starGold, starGold);
                            break;
                        case 5:
                            // Gold and half star
                            ShowStars(holder, starGold, starGold, starHalf);
                            break;
                        case 4:
                            // Gold
                            ShowStars(holder, starGold, starGold, starEmpty);
                            break;
                        case 3:
                            // Gold and half star
                            ShowStars(holder, starGold, starHalf, starEmpty);
                            break;
                        case 2:
                            // One gold
                            ShowStars(holder, starGold, starEmpty, starEmpty);
                            break;
                        default:
                            // Empty and half star
                            ShowStars(holder, starHalf, starEmpty, starEmpty);
                            break;
                    }
                }
                else
                {
                    // For a playable unit with a score of zero or less, the current arrow (tinted
                    // forwardArrow over its own pixels with SrcAtop) and the play icon show, with
                    // three empty stars.
                    holder.imgCurrentArrow.Visibility = ViewStates.Visible;
                    holder.imgCurrentArrow.Drawable?.SetColorFilter(new PorterDuffColorFilter(ResourceHelper.GetColor(Resource.Color.forwardArrow), PorterDuff.Mode.SrcAtop));
                    holder.imgPlay.Visibility = ViewStates.Visible;
                    holder.imgReplay.Visibility = ViewStates.Gone;
                    holder.imgGuide.Visibility = ViewStates.Gone;
                    ShowStars(holder, starEmpty, starEmpty, starEmpty);
                }
            }
            else
            {
                // For a unit that is neither playable nor completed, the overlay is shown and the
                // guide is the only action icon. The stars are hidden but keep their space.
                holder.imgPlay.Visibility = ViewStates.Gone;
                holder.imgReplay.Visibility = ViewStates.Gone;
                holder.imgGuide.Visibility = ViewStates.Visible;
                holder.imgCurrentArrow.Visibility = ViewStates.Gone;
                holder.vwOverlay.Visibility = ViewStates.Visible;

                SetStarVisibility(holder, ViewStates.Invisible, ViewStates.Invisible, ViewStates.Invisible);
            }

            // Check to see if next line is needed and break if needed
            string title = MenuManager.AddOrderNumberToTitle(ContentHelper.CleanEnglishDialectMarkers(item.UnitTitle), item.UnitOrder);
            if (MainConfig.Debug.IsEmulator)
                title += " (" + item.UnitKey + ")";

            // This runs after the icons are set, because the arrow's visibility picks the width.
            // Only the first '(' is used: e.g. a title measuring 1000 px against a 968 px area
            // gets a newline inserted before its '('. Titles that fit, or a missing Paint, stay on
            // one line.
            var indexOfParentheses = title.IndexOf('(');
            if (indexOfParentheses > -1 && holder.txtUnitTitle.Paint != null)
            {
                var titleMeasuredWidth = holder.txtUnitTitle.Paint.MeasureText(title);
                if (titleMeasuredWidth > GetTextAreaWidth(holder.imgCurrentArrow.Visibility == ViewStates.Visible))
                {
                    title = title.Insert(indexOfParentheses, "\n");
                }
            }

            // Warnings
            holder.txtUnitTitle.Text = title;
            // Listening units get the warning when text-to-speech is not installed or is turned
            // off in settings. The guide then replaces play and the arrow, and the warning is
            // tinted red. A positive score still shows replay instead of the guide. Non-listening
            // rows hide the warning explicitly, because a recycled holder may still carry it from
            // a listening row.
            if (item.IsListening)
            {
                if (!TextToSpeechPlayer.IsInstalled || !AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled))
                {
                    holder.imgTTSWarning.Visibility = ViewStates.Visible;
                    holder.imgGuide.Visibility = ViewStates.Visible;
                    holder.imgCurrentArrow.Visibility = ViewStates.Gone;
                    holder.imgPlay.Visibility = ViewStates.Gone;
                    holder.imgTTSWarning.Drawable?.SetColorFilter(new PorterDuffColorFilter(ResourceHelper.GetColor(Resource.Color.warningRed), PorterDuff.Mode.SrcAtop));
                }
                else
                    holder.imgTTSWarning.Visibility = ViewStates.Gone;

                if (item.Score > 0)
                {
                    holder.imgReplay.Visibility = ViewStates.Visible;
                    holder.imgGuide.Visibility = ViewStates.Gone;
                }
            }
            else
                holder.imgTTSWarning.Visibility = ViewStates.Gone;
        }

        public override int ItemCount => unitList.Count;

        void OnClick(UnitAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
        void OnGuideClick(UnitAdapterClickEventArgs args) => GuideClick?.Invoke(this, args);
        void OnRewardClick(UnitAdapterClickEventArgs args) => RewardClick?.Invoke(this, args);

        internal static void SetStarVisibility(UnitAdapterViewHolder holder, ViewStates star1, ViewStates star2, ViewStates star3)
        {
            holder.imgStar1.Visibility = star1;
            holder.imgStar2.Visibility = star2;
            holder.imgStar3.Visibility = star3;
        }

        internal static void ShowStars(UnitAdapterViewHolder holder, int res1, int res2, int res3)
        {
            holder.imgStar1.SetImageResource(res1);
            holder.imgStar2.SetImageResource(res2);
            holder.imgStar3.SetImageResource(res3);
        }
    }
}
