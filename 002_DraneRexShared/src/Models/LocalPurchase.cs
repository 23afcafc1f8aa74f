using DraneRex.Shared.Config;
using SQLite;

namespace DraneRex.Shared.Models
{
    /// <summary>
    /// Has no primary key attribute, so SQLite-net treats rows as keyless.
    /// </summary>
    [Table("PURCHASES")]
    public class LocalPurchase
    {

        public int CourseId { get; set; }
        public string ProductId { get; set; }

        /// <summary>
        /// This is the easiest to remember state of a purchase as we generally consider
        /// any state other than purchased to be incomplete. Based off of the V6 state
        /// model.
        /// </summary>
        public string State { get; set; }
        
        /// <summary>
        /// ISO 8601 formatted time stamp of the transaction in UTC timezone,
        /// stored as a string.
        /// </summary>
        public string TransactionDateUtc { get; set; }

        public bool AutoRenewing { get; set; }
        
        /// <summary>
        /// Some IAPs are consumable, and on Android, part of the process of consuming the
        /// purchase involves getting back a receipt that you have to check, so it can't be kept
        /// in the product itself.
        /// </summary>
        public string PurchaseToken { get; set; }

        public string ConsumptionState { get; set; }
        public string Tag { get; set; }
        
        /// <summary>
        /// Runtime flag only, never stored.
        /// </summary>
        [Ignore] public bool IsUpdateCourse { get; set; }
    }
}
