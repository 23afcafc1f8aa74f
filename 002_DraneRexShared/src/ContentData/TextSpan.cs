using SQLite;

namespace DraneRex.Shared.ContentData
{
    /// <summary>
    /// Styling of a character range of a tutorial cell's ContentData.
    /// </summary>
    [Table("GRAMMAR_TUTORIAL_SPANS")]
    public class TextSpan
    {
        public int TutId { get; set; }
        public int CellId { get; set; }
        public int Start { get; set; }
        public int Length { get; set; }
        public SpanType SpanType { get; set; }
        /// <summary>
        /// A width used by the platform view (a gap width for blanks); it sets the value itself
        /// while laying out, as the shipped table has no such column.
        /// </summary>
        public int? SpanInfoInt { get; set; }
    }
}
