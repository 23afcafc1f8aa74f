// Stand-in for the billing plug-in (Plugin.InAppBilling 7.x members that BillingViewModel calls).
// No store is rebuilt: it answers unpaid. PurchaseAsync fails as a store does when nothing is paid,
// and GetPurchasesAsync finds no purchase, unless a test's own call sets PaysForPurchases.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.InAppBilling
{
    /// <summary>
    /// Every instance shares one static purchase list, and Current builds a new instance on each
    /// call, where the plug-in hands out one lazily created instance.
    /// </summary>
    public enum ItemType { InAppPurchase }

    public enum PurchaseState { Purchased = 1 }

    public enum ConsumptionState { NoYetConsumed }

    public enum PurchaseError
    {
        BillingUnavailable, ItemUnavailable, GeneralError, AppStoreUnavailable, PaymentNotAllowed, PaymentInvalid, InvalidProduct
    }

    public interface IInAppBilling : IDisposable
    {
        Task<bool> ConnectAsync(bool enablePendingPurchases = true);
        Task DisconnectAsync();
        Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null);
        Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
    }

    public class InAppBillingProduct
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProductId { get; set; }
        public string LocalizedPrice { get; set; }
        public string CurrencyCode { get; set; }
        public long MicrosPrice { get; set; }
    }

    public class InAppBillingPurchase
    {
        public string ProductId { get; set; }
        public PurchaseState State { get; set; }
        public ConsumptionState ConsumptionState { get; set; }
        public bool AutoRenewing { get; set; }
        public string PurchaseToken { get; set; }
        public string TransactionIdentifier { get; set; }
    }

    public class InAppBillingPurchaseException : Exception
    {
        public InAppBillingPurchaseException(PurchaseError error, string message) : base(message)
        {
            PurchaseError = error;
        }

        public PurchaseError PurchaseError { get; }
    }

    public static class CrossInAppBilling
    {
        public static bool IsSupported => true;

        public static IInAppBilling Current => new StandInBilling();

        /// <summary>Whether the stand-in store takes payment. Only a test's own call sets it.</summary>
        public static bool PaysForPurchases { get; set; }
    }

    class StandInBilling : IInAppBilling
    {
        static readonly List<InAppBillingPurchase> purchases = new List<InAppBillingPurchase>();

        public Task<bool> ConnectAsync(bool enablePendingPurchases = true) => Task.FromResult(true);

        public Task DisconnectAsync() => Task.CompletedTask;

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            // Products come from the IDs alone, with nulls dropped and every price zero, where the
            // plug-in asks the store instead.
            return Task.FromResult(productIds.Where(id => id != null).Select(id => new InAppBillingProduct
            {
                ProductId = id,
                Name = id + " (stand-in store)",
                Description = "Product of the stand-in store",
                LocalizedPrice = "0.00",
                CurrencyCode = "EUR",
                MicrosPrice = 0
            }));
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            lock (purchases)
                return Task.FromResult<IEnumerable<InAppBillingPurchase>>(CrossInAppBilling.PaysForPurchases ? purchases.ToList() : new List<InAppBillingPurchase>());
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null, string obfuscatedProfileId = null, string subOfferToken = null)
        {
            if (!CrossInAppBilling.PaysForPurchases)
                throw new InAppBillingPurchaseException(PurchaseError.PaymentNotAllowed, "The stand-in store takes no payment.");
            var purchase = new InAppBillingPurchase
            {
                ProductId = productId,
                State = PurchaseState.Purchased,
                ConsumptionState = ConsumptionState.NoYetConsumed,
                PurchaseToken = Guid.NewGuid().ToString(),
                TransactionIdentifier = Guid.NewGuid().ToString()
            };
            lock (purchases)
                purchases.Add(purchase);
            return Task.FromResult(purchase);
        }

        public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
        {
            // Nothing is acknowledged or consumed here: an ID succeeds only if a purchase made
            // through this store carries it, unlike the plug-in, which finalizes with the store.
            lock (purchases)
                return Task.FromResult<IEnumerable<(string Id, bool Success)>>(transactionIdentifier
                    .Select(id => (id, purchases.Any(p => p.TransactionIdentifier == id))).ToList());
        }

        public void Dispose() { }
    }
}
