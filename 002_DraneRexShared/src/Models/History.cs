/*
 * Maps HISTORY rows that store a sentence and its spoken text. The mask range and session string
 * are [Ignore] fields, held in memory and never written to the table.
 */
#region

using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.ViewModels;
using SQLite;

#endregion

namespace DraneRex.Shared.Models
{
    [Table("HISTORY")]
    public class History
    {
        [PrimaryKey] public int HistoryId { get; set; }
        public string Sentence { get; set; }
        public string SpokenText { get; set; }
        [Ignore] public int MaskStart { get; set; }
        [Ignore] public int MaskEnd { get; set; }
        [Ignore] public string SessionString { get; set; }
    }
}
