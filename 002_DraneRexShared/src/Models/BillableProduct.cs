/*
 * Plain in-memory description of a store product and its purchase status. It carries no SQLite
 * attributes, and MicrosPrice is nullable, so a price can be absent.
 */
using Plugin.InAppBilling;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Shared.Models
{
    public class BillableProduct
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
        public string CurrencyCode { get; set; }
        public long? MicrosPrice { get; set; }
        public string State { get; set; }
        public bool IsPurchasedInStore { get; set; }
    }
}
