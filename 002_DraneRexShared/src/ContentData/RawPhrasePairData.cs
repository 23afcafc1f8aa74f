/*
 * Holds one raw phrase-pair row as plain strings: unit, category and data item.
 */
namespace DraneRex.Shared.ContentData
{
    public class RawPhrasePairData
    {
        public string Unit { get; set; }
        public string Category { get; set; }
        public string DataItem { get; set; }
    }
}
