/*
 * Builds one tutorial box from its grid of cells, taking its ids and box type from the first cell.
 * The constructor first resolves English-dialect and translation markup. Cells with translation
 * spans are either translated in place, when grammar translations are supported and the user
 * option is on, or removed, with the remaining cells shifted left or up. Cells without such spans
 * only have their dialect markers cleaned. It then merges multi-row, single-column title and data
 * runs into one cell each, fixing rows and span offsets, and finally derives the row count. The
 * caller's cell list is changed in place.
 */
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using System.Collections.Generic;

namespace DraneRex.Shared.ContentData
{
    public class TutorialDataItem
    {
        // IMPORTANT!!! Only a particular private access to a StringBuilder instance
        static System.Text.StringBuilder stringBuilder = new(256);

        /// <summary>
        /// Highest Row among the remaining cells plus one, computed once at the end of the
        /// constructor.
        /// </summary>
        int _countRows;

        /// <summary>
        /// The same list instance that was passed to the constructor, so removals and row or column
        /// changes are visible to its caller.
        /// </summary>
        List<TutorialDataCell> DataCells { get; set; }
        public int TutId { get; set; }
        public int PageId { get; set; }  // The underlying page id from the original loaded tutorial
        public int ItemId { get; set; }

        public TutorialBoxType BoxType { get; private set; }
        public int CountRows => _countRows;

        /// <summary>
        /// The list must hold at least one cell, because the first cell supplies the ids and the
        /// box type.
        /// </summary>
        public TutorialDataItem(List<TutorialDataCell> dataCells)
        {
            DataCells = dataCells;

            TutId = dataCells[0].TutId;
            PageId = dataCells[0].PageId;
            ItemId = dataCells[0].ItemId;
            BoxType = dataCells[0].BoxType;

            var useTranslations =
                TranslationsManager.SupportsGrammarTranslations &&
                AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUseTranslations);

            // Now remove any markup related to english dialects
            for (var i = DataCells.Count-1; i >= 0; i--)
            {
                // The loop runs backwards so that removing the current cell does not shift the
                // cells still to be examined.
                var cell = DataCells[i];
                if (cell.Spans != null)
                {
                    var transSpans = cell.Spans.FindAll(x => 
                        x.SpanType == SpanType.TRANS_LIST ||
                        x.SpanType == SpanType.TRANS_ROW ||
                        x.SpanType == SpanType.TRANS_ROW_INDENT);
                    if (transSpans.Count > 0)
                    {
                        if (useTranslations)
                        {
                            // Only a three-column data row in a legend box drops its column-1
                            // cell, and this cell then moves one column left.
                            if (CountCols(cell.Row) == 3 && BoxType == TutorialBoxType.LEGEND_BOX && 
                                cell.ParaStyle == TutorialParagraphStyle.T_DATA)
                            {
                                // remove any american cells
                                var removeCell = GetCell(cell.Row, 1);
                                DataCells.Remove(removeCell);
                                cell.Col -= 1;
                            }
                            // Translation rewrites the text and moves the spans first, and the
                            // dialect markers are cleaned afterwards on the translated text.
                            TranslationsManager.DoTranslationsInTextWithSpanData(cell);
                            ContentHelper.CleanEnglishDialectMarkersWithSpanData(cell);
                            continue;
                        }
                        //
                        // We are not doing translations.
                        //
                        if (CountCols(cell.Row) > 1)
                        {
                            // In a multi-column row the later columns close the gap, e.g. removing
                            // col 1 from cols 0, 1 and 2 turns col 2 into col 1.
                            var moveCells = DataCells.FindAll(x => 
                                x.Row == cell.Row && x.Col > cell.Col);
                            foreach (var moveCell in moveCells)
                            {
                                moveCell.Col -= 1;
                            }
                        }
                        else if (i < DataCells.Count - 1) 
                        {
                            // A single-cell row is closed by pulling every later row up by one,
                            // unless this cell is the last in the list.
                            var moveCells = DataCells.FindAll(x => x.Row > cell.Row);
                            foreach (var moveCell in moveCells)
                            {
                                moveCell.Row -= 1;
                            }
                        }
                        DataCells.Remove(cell);
                        continue;

                    }
                }
                // Cells without translation spans keep their text; only their dialect markers are
                // cleaned.
                ContentHelper.CleanEnglishDialectMarkersWithSpanData(cell);
            }

            /*
             * Remove any empty title and data lines.
             */
            var cellTypes = new TutorialParagraphStyle[] { TutorialParagraphStyle.T_TITLE, TutorialParagraphStyle.T_DATA };
            // Number of cells merged away in the previous style, used to pull the next style's
            // rows up.
            var amount = 0;

            for (var i=0; i<cellTypes.Length; i++)
            {
                var cellList = DataCells.FindAll(x => x.ParaStyle == cellTypes[i]);
                // Titles are processed first, so data rows move up by the number of removed title
                // cells. For example, titles at rows 0 to 2 merged into row 0 shift data at row 3
                // to row 1.
                if (amount > 0)
                {
                    foreach (var cell in cellList)
                    {
                        cell.Row -= amount;
                    }
                }
                amount = 0;
                // Merging happens only when there are several cells of this style and the first
                // one's row has a single column.
                if (cellList.Count > 1 && CountCols(cellList[0].Row) == 1)
                {
                    // Perhaps there is a break of lines somwehere, reunifying is therefore necessary.
                    stringBuilder.Clear();
                    for (var j=0; j<cellList.Count; j++)
                    {
                        if (j > 0)
                        {
                            stringBuilder.Append('\n');
                            // Also move any span data
                            foreach (var s in cellList[j].Spans ?? new List<TextSpan>())
                            {
                                // After the newline, the builder length is where this cell's text
                                // will begin, so adding it makes the span relative to the merged
                                // text. The first cell must have a Spans list for these spans to
                                // be added.
                                s.Start += stringBuilder.Length;
                                s.CellId = cellList[0].CellId;
                                cellList[0].Spans.Add(s);
                            }
                        }
                        stringBuilder.Append(cellList[j].ContentData);
                        if (j > 0)
                        {
                            // Each merged cell is removed and counted, so the next style's rows
                            // can be pulled up by the same amount.
                            DataCells.Remove(cellList[j]);
                            amount++;
                        }
                    }
                    cellList[0].ContentData = stringBuilder.ToString();
                }
            }

            // An item with no cells left still reports one row.
            _countRows = 0;
            for (int i = 0; i < DataCells.Count; i++)
            {
                if (DataCells[i].Row > _countRows)
                {
                    _countRows = DataCells[i].Row;
                }
            }
            _countRows += 1;
        }

        public int CountCols(int row) => DataCells.FindAll(x => x.Row == row).Count;
        
        /// <summary>
        /// Returns null when no cell sits at that row and column.
        /// </summary>
        public TutorialDataCell GetCell(int row, int col) => DataCells.Find(x => x.Row == row && x.Col == col);

        /// <summary>
        /// One item holding a single plain text cell at Row 1, so its CountRows is 2. It is built
        /// through the normal constructor, so it goes through the same cleanup.
        /// </summary>
        public static List<TutorialDataItem> CreateDummyHintsData()
        {
            var ci = new List<TutorialDataItem>();
            ci.Add(new TutorialDataItem(new List<TutorialDataCell>()
            {
                new TutorialDataCell()
                {
                    TutId = 1,
                    PageId = 1,
                    ItemId = 1,
                    CellId = 1,
                    Row = 1,
                    Col = 1,
                    BoxType = TutorialBoxType.TEXT,
                    ParaStyle = TutorialParagraphStyle.P,
                    ContentData = "This is a test",
                    Spans = new List<TextSpan>()
                }
            }));
            return ci;
        }
    }
}
