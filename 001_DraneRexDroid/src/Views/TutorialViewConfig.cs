/*
 * Supplies layout values for tutorial boxes drawn with Android views: text sizes, scale factors,
 * line spacing, padding, background drawables and divider views, each chosen by the box type, the
 * paragraph style and, for backgrounds, the cell's place in the grid. All members are static and
 * read dimensions and colours through ResourceHelper, so results follow the current device
 * resources and the MainConfig.Debug flags. When both debug flags for PNG export and inverted
 * printing colours are set, text colour changes and GetBackgroundId returns -1.
 * CalculateSpaceSpans and GetWidestRowInColumn measure text with a TextView's Paint to size SPACE
 * spans and columns.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using DraneRex.Droid.Helpers;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DraneRex.Droid.Views;

public static class TutorialViewConfig
{
    const string nonSpacePattern = @"[a-zA-Z]";
    /// <summary>
    /// Shared static regex that matches any single ASCII letter; IsBackgroundDivider uses it to
    /// test whether a cell holds any letters.
    /// </summary>
    static Regex nonSpaceMatch = new Regex(nonSpacePattern);

    /// <summary>
    /// Only acts when both the PNG export and the printer inversion debug flags are set; otherwise
    /// the view keeps whatever colour it already has.
    /// </summary>
    public static void SetTextDefaultColor(TextView v)
    {
        if (MainConfig.Debug.ExportTutorialViewsAsPngs && MainConfig.Debug.InvertTutorialColorsForPrinting)
            v.SetTextColor(ResourceHelper.GetColor(Resource.Color.tutorial_block_text_printer_version));
    }

    /// <summary>
    /// Scales the resource size and then takes one pixel off, so a 20px dimension with a scale of
    /// 1.5 gives 29px.
    /// </summary>
    public static float GetTextSize(TutorialBoxType boxType, TutorialParagraphStyle paraType, float scaleFactor)
    {
        return ResourceHelper.GetDimensionInPrecisePixels(_GetTextSizeResourceId(boxType, paraType)) * scaleFactor - 1;
    }


    private static int _GetTextSizeResourceId(TutorialBoxType boxType, TutorialParagraphStyle paraType)
    {
        // A LIST_BOX uses one size for every paragraph style, so it is checked before the
        // style switch.
        if (boxType == TutorialBoxType.LIST_BOX)
            return Resource.Dimension.td_attn_size;

        return paraType switch
        {
            TutorialParagraphStyle.LIST_ITEM => Resource.Dimension.td_list_item_size,
            TutorialParagraphStyle.T_DATA => Resource.Dimension.td_table_cell_size,
            TutorialParagraphStyle.H1 => Resource.Dimension.td_emphasized_text_size,
            TutorialParagraphStyle.T_TITLE => Resource.Dimension.td_emphasized_text_size,
            TutorialParagraphStyle.P => Resource.Dimension.td_primary_header_text_size,
            _ => Resource.Dimension.td_paragraph_size
        };
    }

    /// <summary>
    /// True only for QUESTION, LIST_BOX, ATTN_DARK and EXAMPLES_GREEN; every other box type,
    /// including any unlisted value, gets no divider.
    /// </summary>
    public static bool IncludeTableDivider(TutorialBoxType contentType)
    {
        return contentType switch
        {
            TutorialBoxType.TEXT => false,
            TutorialBoxType.ATTN => false,
            TutorialBoxType.QUESTION => true,
            TutorialBoxType.LIST_BOX => true,
            TutorialBoxType.EXAMPLES_BOX => false,
            TutorialBoxType.ITALIC_IND => false,
            TutorialBoxType.ATTN_DARK => true,
            TutorialBoxType.EXAMPLES_GREEN => true,
            TutorialBoxType.RESULT_IND => false,
            _ => false
        };
    }

    /// <summary>
    /// A T_TITLE cell in a QUESTION or EXAMPLES_GREEN box that has no span info and no ASCII
    /// letter, such as a cell of only spaces or digits, is treated as a divider rather than as
    /// text.
    /// </summary>
    public static bool IsBackgroundDivider(string cellText, bool hasSpanInfo, TutorialBoxType contentType, TutorialParagraphStyle RowElement)
    {
        if ((contentType == TutorialBoxType.QUESTION || contentType == TutorialBoxType.EXAMPLES_GREEN) &&
            RowElement == TutorialParagraphStyle.T_TITLE && !hasSpanInfo && !nonSpaceMatch.IsMatch(cellText))
            return true;

        return false;
    }


    /// <summary>
    /// The divider is td_division_line_width wide and matches the parent's height, so it runs the
    /// full height of the row it sits in.
    /// </summary>
    public static View GetVerticalDividingLine(TutorialBoxType contentType, Context context)
    {
        var dividerLine = new View(context)
        {
            LayoutParameters = new LinearLayout.LayoutParams(ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_division_line_width), Android.Views.ViewGroup.LayoutParams.MatchParent)
        };

        // LIST_BOX dividers take the page background colour. The padding sets their vertical
        // inset.
        if (contentType == TutorialBoxType.LIST_BOX)
        {
            dividerLine.SetBackgroundColor(ResourceHelper.GetColor(Resource.Color.tutorialBackgroundColor));
            dividerLine.SetPadding(0, ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_divider_padding_ns_vert), 0, ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_divider_padding_ns_bottom));
        }
        else
            dividerLine.SetBackgroundColor(GetBoxDividingLineColor(contentType));

        return dividerLine;
    }

    /// <summary>
    /// Returns whether the cell was turned into a thick divider, so the caller can tell a divider
    /// cell from a text cell. The width is only set when the view already has layout parameters.
    /// </summary>
    public static bool SetBackgroundAsThickDividerIfNecessary(View v, string cellText, bool hasSpanInfo, TutorialBoxType contentType, TutorialParagraphStyle RowElement)
    {
        if (IsBackgroundDivider(cellText, hasSpanInfo, contentType, RowElement))
        {
            v.SetBackgroundColor(GetBoxDividingLineColor(contentType));
            v.SetPadding(0, ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_vert_pad), 0, ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_vert_pad));
            if (v.LayoutParameters is not null)
                v.LayoutParameters.Width = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_division_line_width_es);

            return true;
        }

        return false;
    }

    /// <summary>
    /// LIST_BOX boxes use their own divider colour; every other box type shares one.
    /// </summary>
    public static Color GetBoxDividingLineColor(TutorialBoxType contentType)
    {
        return ResourceHelper.GetColor(contentType == TutorialBoxType.LIST_BOX ? Resource.Color.td_table_divider_ns_background : Resource.Color.td_table_divider_background);
    }


    /// <summary>
    /// Returns the device's content width multiplier, capped so the stem text size times the scale
    /// never exceeds the table cell size. For example, with stem 20px, cap 24px and multiplier 1.5,
    /// 30 exceeds 24, so 24/20 = 1.2 is returned.
    /// </summary>
    public static float GetScaleFactor(TutorialUse use)
    {
        var maxScale = ThisDevice.Screen.InnerContentWidthScaleMultiplier;

        // With the debug flag set the cap is skipped and the full multiplier is used.
        if (MainConfig.Debug.IsDisableTutorialScaleCapping)
            return maxScale;

        var capSize = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_table_cell_size);
        // TUTORIAL uses the primary header size as the stem; any other use takes the emphasized
        // text size.
        var stemText = ResourceHelper.GetDimensionInPrecisePixels(use == TutorialUse.TUTORIAL ? Resource.Dimension.td_primary_header_text_size : Resource.Dimension.td_emphasized_text_size);

        if (stemText * maxScale > capSize)
            return (float)capSize / stemText;

        return maxScale;
    }

    /// <summary>
    /// Only T_TITLE cells after the first column in an ATTN_DARK box, when the database language is
    /// JA or KO, get a multiplier other than 1.
    /// </summary>
    public static float GetLineSpacingMultiplier(TutorialBoxType boxType, TutorialParagraphStyle paraStyle, int colIndex)
    {
        if (boxType == TutorialBoxType.ATTN_DARK
            && paraStyle == TutorialParagraphStyle.T_TITLE
            && colIndex > 0
            && (TranslationsManager.DatabaseLanguageString == "JA" ||
                TranslationsManager.DatabaseLanguageString == "KO"))
            return ResourceHelper.GetInteger(Resource.Integer.japanese_attn_box_line_spacing_multiplier) * 0.01f;

        return 1f;
    }

    public static float GetLineSpacingAddition(TutorialBoxType boxType, TutorialParagraphStyle paraStyle)
    {
        // T_TITLE paragraphs and all LIST_BOX content use the list spacing extra; everything else
        // uses the cell spacing extra.
        return ResourceHelper.GetDimensionInPrecisePixels(paraStyle == TutorialParagraphStyle.T_TITLE || boxType == TutorialBoxType.LIST_BOX ? Resource.Dimension.td_list_lineSpacingExtra : Resource.Dimension.td_cell_lineSpacingExtra);
    }

    public static Color GetBoxBulletColor()
    {
        return ResourceHelper.GetColor(Resource.Color.td_box_bullet_color);
    }


    /// <summary>
    /// Picks the rounded-corner drawable for a cell from its position, where _lastCol and _lastRow
    /// are the highest column and row indexes. In a three-column, two-row table (_lastCol 2,
    /// _lastRow 1), cell (0,0) gets text_view_top_bg_left, cell (2,1) gets
    /// text_view_bottom_bg_right, and cell (1,0) falls through to text_data_text_background.
    /// </summary>
    public static int GetBackgroundId(TutorialBoxType contentType, TutorialParagraphStyle rowElement, int col, int row, int _lastCol, int _lastRow)
    {
        // Returning -1 means no background drawable when exporting printer-friendly PNGs.
        if (MainConfig.Debug.ExportTutorialViewsAsPngs && MainConfig.Debug.InvertTutorialColorsForPrinting)
            return -1;

        // The order of the checks matters. A single cell (col 0, row 0, with one column and one
        // row) is matched first, and P rows are matched before the corner and edge checks,
        // so they never get corner shapes.
        if (col == 0 && _lastCol == 0 && row == 0 && _lastRow == 0)
            return Resource.Drawable.text_view_background;
        else if (rowElement == TutorialParagraphStyle.P && contentType != TutorialBoxType.LIST_BOX)
            return Resource.Drawable.text_view_full_bg_paragraph;
        else if (rowElement == TutorialParagraphStyle.P && contentType == TutorialBoxType.LIST_BOX)
            return Resource.Drawable.text_view_top_bg_full;
        else if (col == 0 && _lastCol != 0 && row == 0 && _lastRow == 0)
            return Resource.Drawable.text_view_left_bg;
        else if (col == _lastCol && _lastCol != 0 && row == _lastRow && _lastRow == 0)
            return Resource.Drawable.text_view_right_bg;
        else if (col == 0 && _lastCol == 0 && row == 0)
            return Resource.Drawable.text_view_top_bg_full;
        else if (col == 0 && _lastCol != 0 && row == 0)
            return Resource.Drawable.text_view_top_bg_left;
        else if (col == _lastCol && _lastCol != 0 && row == 0)
            return Resource.Drawable.text_view_top_bg_right;
        else if (col == 0 && _lastCol == 0 && row == _lastRow)
            return Resource.Drawable.text_view_bottom_bg_full;
        else if (col == 0 && row == _lastRow)
            return Resource.Drawable.text_view_bottom_bg_left;
        else if (col == _lastCol && row == _lastRow)
            return Resource.Drawable.text_view_bottom_bg_right;
        else
            return Resource.Drawable.text_data_text_background;
    }

    /// <summary>
    /// Left, Top, Right, Bottom
    /// </summary>
    public static SquareDims GetPadding(TutorialParagraphStyle RowElement, bool isLeftCol = true, bool isRightCol = true)
    {
        // T_TITLE cells use td_left_rightLowerCell_pad on any side that is not an outer edge, as
        // set by isLeftCol and isRightCol. P rows use the outer padding on both sides, and all
        // other styles use the paragraph paddings, which have separate top and bottom values.
        if (RowElement == TutorialParagraphStyle.T_TITLE)
            return new SquareDims(ResourceHelper.GetDimensionInPrecisePixels(isLeftCol ? Resource.Dimension.td_left_right_pad : Resource.Dimension.td_left_rightLowerCell_pad)
                , ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_vert_pad)
                , ResourceHelper.GetDimensionInPrecisePixels(isRightCol ? Resource.Dimension.td_left_right_pad : Resource.Dimension.td_left_rightLowerCell_pad)
                , ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_vert_pad));
        else if (RowElement == TutorialParagraphStyle.P)
            return new SquareDims(ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_left_right_pad)
                , ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_vert_pad)
                , ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_left_right_pad)
                , ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_vert_pad));
        else
            return new SquareDims(ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_paragraph_left_right_pad)
                , ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_paragraph_top_bottom_pad)
                , ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_paragraph_left_right_pad)
                , ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_paragraph_bottom_pad));
    }


    // This function ccould be moved elsewhere - it doesn't sit with this layout logic really
    public static void CalculateSpaceSpans(TextView textView, TutorialDataCell cellData, TutorialBoxType contentType, float scaleFactor)
    {
        // Only ITALIC_IND boxes with T_TITLE cells are processed. The text is split into rows by
        // newline, and each SPACE span marks a boundary between columns, so the widths written
        // into the spans line the columns up across rows.
        if (contentType == TutorialBoxType.ITALIC_IND && cellData.ParaStyle == TutorialParagraphStyle.T_TITLE)
        {
            var textRows = cellData.ContentData.AsMemory().TokenSplit('\n');
            var textRowNumber = textRows.Length;
            var allSpans = cellData.Spans.FindAll(x => x.SpanType == SpanType.SPACE);
            // Symbol spans are those whose type falls within the converter's symbol enum range;
            // their drawn widths are added to the text widths of the chunks they fall in.
            var nonSpaceSpans = cellData.Spans.FindAll(x => (int)x.SpanType >= PseudoHtmlToSpanConverter.SymbolEnumRangeStart && (int)x.SpanType <= PseudoHtmlToSpanConverter.SymbolEnumRangeEnd);
            // The column count is the number of SPACE spans that start within the first row, plus
            // one, so two spaces on the first line give three columns.
            var targetColumns = allSpans.FindAll(x => x.Start <= textRows[0].Length).Count + 1;

            // Arrays are indexed [column boundary, row]; there are targetColumns - 1 boundaries
            // per row, and the arrays have zero length when there is only one column.
            ReadOnlyMemory<char>[,] spanCalcRows = new ReadOnlyMemory<char>[targetColumns - 1, textRowNumber];
            IEnumerable<TextSpan>[,] spanInfo = new IEnumerable<TextSpan>[targetColumns - 1, textRowNumber];

            int cumStartPosInCell = 0;
            int spaceSpanIndex = 0;

            // Split the strings into meaningful chunks
            for (int i = 0; i < textRowNumber; ++i)
            {
                int cumulativeStartInRow = 0;
                // SPACE spans are read in order through spaceSpanIndex, targetColumns - 1 per row,
                // so each row is expected to hold that many SPACE spans.
                for (int j = 0; j < targetColumns - 1; ++j)
                {
                    int startInCell = cumStartPosInCell + cumulativeStartInRow;
                    // The chunk runs from the current position to the next SPACE span's start; for
                    // row "ab cd" with a SPACE span at 2, the first chunk is "ab" of length 2.
                    int textLength = allSpans[spaceSpanIndex].Start - startInCell;
                    var currentCellText = textRows[i].Slice(cumulativeStartInRow, textLength);
                    spanCalcRows[j, i] = currentCellText;

                    // Where is evaluated lazily, but startInCell and textLength are declared
                    // inside the loop body, so each stored query keeps its own range.
                    spanInfo[j, i] = nonSpaceSpans.Where(x => x.Start >= startInCell && x.Start <= startInCell + textLength);

                    cumulativeStartInRow += textLength;
                    spaceSpanIndex++;
                    cumulativeStartInRow += 1; // Skip the white space here - it will be accounted for with the span
                }
                //// No need to skip the final newline because the column sum is used not the fullstring.
                cumStartPosInCell += textRows[i].Length + 1;
            }

            // Calculate the necessary span widths - as this will be different per line, It will have to wait until the
            // maximum required width per column can be determined.
            int[,] spaceWidths = new int[targetColumns - 1, textRowNumber];
            if (targetColumns > 1)
            {
                int[] lineSpanWidths = new int[textRowNumber];

                // For each span determine the total string width and work out the widest line per span.
                for (int columnNumber = 0; columnNumber < targetColumns - 1; ++columnNumber)
                {
                    int spanWidthMax = 0;

                    // Measures each row's chunk for this column as text width plus symbol widths
                    // and keeps the widest across all rows.
                    for (int rowNumber = 0; rowNumber < textRowNumber; ++rowNumber)
                    {
                        var currRow = spanCalcRows[columnNumber, rowNumber];
                        int currentRowTotal = 0;
                        var currSpanInfo = spanInfo[columnNumber, rowNumber];

                        if (textView != null && textView.Paint != null)
                        {
                            if (currSpanInfo.Count() > 0)
                                foreach (var span in currSpanInfo)
                                    currentRowTotal += PseudoHtmlToSpanConverter.GetSymbolWidth(textView.Paint, span.SpanType);

                            currentRowTotal += (int)Math.Ceiling(textView.Paint.MeasureText(currRow.ToArray(), 0, currRow.Length));
                        }

                        lineSpanWidths[rowNumber] = currentRowTotal;
                        spanWidthMax = Math.Max(spanWidthMax, currentRowTotal);
                    }

                    for (int rowIndex = 0; rowIndex < textRowNumber; rowIndex++)
                    {
                        // Each SPACE span gets the default space span size scaled, plus the gap to
                        // the widest chunk. With chunk widths 30 and 50 and a scaled default of 8,
                        // the spans become 28 and 8, so the next column starts at the same offset
                        // on both rows.
                        var extraSpanWidth = (int)Math.Ceiling(ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_default_spaceSpan_size) * scaleFactor);
                        if (lineSpanWidths[rowIndex] < spanWidthMax)
                            extraSpanWidth += spanWidthMax - lineSpanWidths[rowIndex];

                        spaceWidths[columnNumber, rowIndex] = extraSpanWidth;
                    }
                }

                // Set the calculated values back in the database object
                spaceSpanIndex = 0;
                // Writes widths back in the same row-major order the spans were consumed in, so
                // span k in allSpans receives the width calculated for its own chunk.
                for (var i = 0; i < textRowNumber; ++i)
                    for (var j = 0; j < targetColumns - 1; ++j)
                    {
                        var currWidth = spaceWidths[j, i];

                        var spanToAlter = allSpans[spaceSpanIndex];
                        spaceSpanIndex++;
                        spanToAlter.SpanInfoInt = currWidth;
                    }
            }
        }
    }

    /// <summary>
    /// Returns the widest line of the cell, in pixels, plus left and right padding; lines measuring
    /// 40 and 55 with padding 10 and 10 give 75.
    /// </summary>
    public static int GetWidestRowInColumn(TextView textView, TutorialDataCell rowData, SquareDims padding)
    {
        int cumulativeStartInRow = 0;
        int totalMaxWidth = 0;

        var textRows = rowData.ContentData.AsMemory().TokenSplit('\n');
        var rowNumber = textRows.Length;
        var rowTotals = new int[rowNumber];
        int rowIndex = 0;

        foreach (var lineText in textRows)
        {
            int rowTotal = 0;
            rowTotal += (int)Math.Ceiling(textView.Paint.MeasureText(lineText.ToArray(), 0, lineText.Length));

            // Symbol spans are matched to a line when their start falls within that line's
            // offsets, including the position just after its last character.
            var spaceSpans = rowData.Spans.Where(x => (int)x.SpanType >= PseudoHtmlToSpanConverter.SymbolEnumRangeStart
            && (int)x.SpanType <= PseudoHtmlToSpanConverter.SymbolEnumRangeEnd
            && x.Start >= cumulativeStartInRow && x.Start <= cumulativeStartInRow + lineText.Length);

            if (textView != null && textView.Paint != null && spaceSpans.Count() > 0)
                foreach (var span in spaceSpans)
                    rowTotal += PseudoHtmlToSpanConverter.GetSymbolWidth(textView.Paint, span.SpanType) + 1;

            rowTotals[rowIndex] = rowTotal;
            rowIndex++;
            totalMaxWidth = Math.Max(totalMaxWidth, rowTotal);
            cumulativeStartInRow += lineText.Length + 1; // Have to add 1 back to account for the newline that makes of split boundary char
        }

        return totalMaxWidth + padding.Left + padding.Right;
    }

    public static LinearLayout.LayoutParams GetBoxContainerLayoutParams(bool isListOfMultipleItems)
    {
        // The box fills the parent's width and takes the height of its content.
        var boxLayoutParam = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

        // Only lists will have mulitple items - paragraphs and headers will just have one. Add a margin margin accordingly.
        if (isListOfMultipleItems)
            boxLayoutParam.SetMargins(0, ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.td_box_margin), 0, 0);

        return boxLayoutParam;
    }
}
