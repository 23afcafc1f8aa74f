using SQLite;

namespace DraneRex.Shared.Models
{
    /// <summary>
    /// Saved result of a unit in the user database; the newest row has the highest Id.
    /// </summary>
    [Table("PROGRESS")]
    public class UnitProgress
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int UnitId { get; set; }
        public int Score { get; set; }
        /// <summary>
        /// In MainConfig.DATE_TIME_FORMAT.
        /// </summary>
        public string Date { get; set; }
    }
}
