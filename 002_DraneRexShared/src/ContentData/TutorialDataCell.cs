using System.Collections.Generic;
using SQLite;

namespace DraneRex.Shared.ContentData
{
    /// <summary>
    /// One cell of a tutorial box. Cells sharing TutId, PageId and ItemId form one
    /// TutorialDataItem; Row and Col place the cell in it, both zero-based.
    /// </summary>
    [Table("GRAMMAR_TUTORIAL_DATA")]
    public class TutorialDataCell
    {
        public int TutId { get; set; }
        public int PageId { get; set; }
        public int ItemId { get; set; }
        public int CellId { get; set; }
        public int Row { get; set; }
        public int Col { get; set; }
        /// <summary>
        /// Both enums are stored as their int values.
        /// </summary>
        public TutorialBoxType BoxType { get; set; }
        public TutorialParagraphStyle ParaStyle { get; set; }
        public string ContentData { get; set; }

        /// <summary>
        /// Filled by TutorialDataManager from GRAMMAR_TUTORIAL_SPANS.
        /// </summary>
        [Ignore]
        public List<TextSpan> Spans { get; set; }
    }
}
