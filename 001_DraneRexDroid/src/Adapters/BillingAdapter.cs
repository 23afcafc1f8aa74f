/*
 * Feeds a list of billable products to a RecyclerView, inflating one billingrow layout per row and
 * filling in its name, description, localized price and state texts. Each view holder is given
 * OnClick and OnLongClick, which re-raise ItemClick and ItemLongClick with the adapter as sender.
 * With no subscribers, nothing happens. The adapter keeps the caller's list reference, so
 * ItemCount and binding follow that list.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using DraneRex.Shared.Models;

namespace DraneRex.Droid.Adapters
{
    class BillingAdapter : RecyclerView.Adapter
    {
        public event EventHandler<BillingAdapterClickEventArgs> ItemClick;
        public event EventHandler<BillingAdapterClickEventArgs> ItemLongClick;

        List<BillableProduct> _billableProducts;

        public BillingAdapter (List<Shared.Models.BillableProduct> data)
        {
            _billableProducts = data;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            View itemView = null;
            itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.billingrow, parent, false);
            var vh = new BillingAdapterViewHolder(itemView, OnClick, OnLongClick);
            return vh;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            var item = _billableProducts[position];

            // A null entry leaves the recycled holder showing whatever row it last displayed.
            if (item != null)
            {
                var holder = viewHolder as BillingAdapterViewHolder;
                string name = item.Name;
                // Drops everything from the first '(' on, e.g. "Pro pack (app)" shows as "Pro pack
                // " with its trailing space. Names without '(' show whole.
                var firstParenthesisIndex = name.IndexOf("(");
                holder.txtProduct.Text = firstParenthesisIndex > -1 ? name.Substring(0, firstParenthesisIndex) : name;
                holder.txtDescription.Text = item.Description;
                holder.txtPrice.Text = item.LocalizedPrice;
                holder.txtState.Text = item.State;
            }
        }

        public override int ItemCount => _billableProducts.Count;

        void OnClick (BillingAdapterClickEventArgs args) => ItemClick?.Invoke(this, args);
        void OnLongClick (BillingAdapterClickEventArgs args) => ItemLongClick?.Invoke(this, args);
    }
}
