/*
 * Finds a billing row's four text views and turns clicks into BillingAdapterClickEventArgs for the
 * adapter's callbacks. A click or long click on the row, or a tap on either product text view,
 * reports the row view and its AbsoluteAdapterPosition read at the moment of the click. That
 * position is RecyclerView.NO_POSITION (-1) when RecyclerView cannot resolve one for the holder.
 * The text taps also set the row Pressed so it shows its pressed state.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using DraneRex.Droid.Views;

namespace DraneRex.Droid.Adapters
{
    public class BillingAdapterViewHolder : RecyclerView.ViewHolder
    {
        public TextView txtState;
        public TextView txtPrice;
        public ClickableSelectableTextView txtProduct;
        public ClickableSelectableTextView txtDescription;

        public BillingAdapterViewHolder(View itemView, Action<BillingAdapterClickEventArgs> clickListener,
            Action<BillingAdapterClickEventArgs> longClickListener) : base(itemView)
        {
            txtProduct = (ClickableSelectableTextView)itemView.FindViewById(Resource.Id.txtProductState);
            txtDescription = (ClickableSelectableTextView)itemView.FindViewById(Resource.Id.txtProduct);
            txtPrice = (TextView)itemView.FindViewById(Resource.Id.txtPrice);
            txtState = (TextView)itemView.FindViewById(Resource.Id.txtState);

            itemView.Click += (sender, e) => clickListener(new BillingAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            itemView.LongClick += (sender, e) => longClickListener(new BillingAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition });
            txtProduct.Click += (sender, e) => { itemView.Pressed = true; clickListener(new BillingAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition }); };
            txtDescription.Click += (sender, e) => { itemView.Pressed = true; clickListener(new BillingAdapterClickEventArgs { View = itemView, Position = AbsoluteAdapterPosition }); };
        }
    }
}
