/*
 * Finds a unit row's title, body, overlay, three star images and five icon images, and sends row
 * clicks to the click callback. Taps on the row, the title or the body all send the row view with
 * its AbsoluteAdapterPosition read at the time of the tap. The title and body taps also set the
 * row Pressed, so the whole row shows its pressed state.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using DraneRex.Droid.Views;

namespace DraneRex.Droid.Adapters
{
    public class UnitAdapterViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        public ClickableSelectableTextView txtUnitTitle;
        public ClickableSelectableTextView txtUnitBody;
        public View vwOverlay;
        public ImageView imgStar1;
        public ImageView imgStar2;
        public ImageView imgStar3;
        public ImageView imgCurrentArrow;
        public ImageView imgPlay;
        public ImageView imgGuide;
        public ImageView imgTTSWarning;
        public ImageView imgReplay;

        public UnitAdapterViewHolder(View itemView, Action<UnitAdapterClickEventArgs> clickListener,
            Action<UnitAdapterClickEventArgs> guideClickListener, Action<UnitAdapterClickEventArgs> rewardClickListener) : base(itemView)
        {
            txtUnitTitle = (ClickableSelectableTextView)itemView.FindViewById(Resource.Id.txtUnit);
            txtUnitBody = (ClickableSelectableTextView)itemView.FindViewById(Resource.Id.txtUnitBody);
            imgStar1 = (ImageView)itemView.FindViewById(Resource.Id.imgUnitStar1);
            imgStar2 = (ImageView)itemView.FindViewById(Resource.Id.imgUnitStar2);
            imgStar3 = (ImageView)itemView.FindViewById(Resource.Id.imgUnitStar3);
            imgCurrentArrow = (ImageView)itemView.FindViewById(Resource.Id.imgCurrentArrow);
            imgPlay = (ImageView)itemView.FindViewById(Resource.Id.imgPlay);
            imgReplay = (ImageView)itemView.FindViewById(Resource.Id.imgReplay);
            imgGuide = (ImageView)itemView.FindViewById(Resource.Id.imgUnitGuide);
            imgTTSWarning = (ImageView)itemView.FindViewById(Resource.Id.imgTTSWarning);

            // Position is read when the click happens, so it follows any moves made after the
            // holder was created.
            itemView.Click += (sender, e) => clickListener(new UnitAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });

            vwOverlay = itemView.FindViewById(Resource.Id.vwOverlay);
            // An empty handler still makes the overlay clickable, so taps that land on it are
            // consumed and trigger nothing.
            vwOverlay.Click += (sender, e) => { };
            txtUnitTitle.Click += (sender, e) => { itemView.Pressed = true; clickListener(new UnitAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition }); };
            txtUnitBody.Click += (sender, e) => { itemView.Pressed = true; clickListener(new UnitAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition }); };
        }
    }
}
