/*
 * Builds tutorial boxes as nested Android LinearLayouts of text views from a list of
 * TutorialDataItem, and defines the custom spans that draw bullets, blank gaps, inline bitmaps and
 * rounded masks inside that text. AddContentToTutorialView clears the old content and listeners,
 * then ReturnBoxContainer makes one vertical box per item and AddItemsToBoxView turns each data
 * row into a horizontal layout of cells. Each cell is sized, padded and given a background by
 * TutorialViewConfig, and its text comes from PseudoHtmlToSpanConverter. Selectable text views are
 * tracked so that their selection and drawable callbacks can be released on rebuild or detach. The
 * span classes report their width in GetSize and paint in Draw; the bullet, image and mask spans
 * cache values on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Text;
using AndroidX.RecyclerView.Widget;
using DraneRex.Droid.Helpers;
using DraneRex.Shared;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using SkiaSharp;
using ICharSequence = Java.Lang.ICharSequence;

namespace DraneRex.Droid.Views
{
    public class TutorialView : LinearLayout
    {
        /// <summary>
        /// Static and keyed by (TutId, PageId, ItemId), so it is shared by every TutorialView: in
        /// debug mode an item already built by any instance is skipped by all later calls. Only
        /// this class can reach it, and no code here removes entries.
        /// </summary>
        private static Dictionary<(int, int, int), bool> debugAddedAlreadyList = new Dictionary<(int, int, int), bool>();
        protected Context thisContext;
        protected bool _isLandscape;
        /// <summary>
        /// Stays 1 until AddContentToTutorialView reads it from the TutorialUse. It then scales
        /// text size, space spans and span conversion for every cell.
        /// </summary>
        protected float ScaleFactor = 1;
        protected bool _IsSupportsGrammarTranslations = false;
        protected bool _isIncludesMultipleBoxes = false;

        /// <summary>
        /// Holds each SelectableTextView made by ReturnTextView for the current content.
        /// _RemoveListeners empties it. The capacity of 8 only sizes the initial buffer.
        /// </summary>
        List<SelectableTextView> ClickViewList = new List<SelectableTextView>(8);

        /// <summary>
        /// Stays null until AddViewToListForDebugExport first runs with PNG export on. Each entry
        /// pairs a file name with the box view to export.
        /// </summary>
        public List<(string, View)> ViewList = null;

        public TutorialView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            thisContext = context;
            Orientation = Android.Widget.Orientation.Vertical;
            LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);

            // Read once in the constructor. A later change to the setting does not affect an
            // existing view.
            _IsSupportsGrammarTranslations = TranslationsManager.SupportsGrammarTranslations &&
                AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUseTranslations);
        }

        public TutorialView(Context context) : base(context)
        {
            thisContext = context;
            Orientation = Android.Widget.Orientation.Vertical;
            LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent);

            _IsSupportsGrammarTranslations = TranslationsManager.SupportsGrammarTranslations &&
                AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUseTranslations);
        }

        /// <summary>
        /// Replaces all content of the view. _RemoveListeners runs before RemoveAllViews because it
        /// walks the current child tree to turn focus off. An empty list leaves the view with no
        /// children.
        /// </summary>
        public virtual void AddContentToTutorialView(List<TutorialDataItem> tutDataList, TutorialUse use,
            bool isIncludesMultipleBoxes = false)
        {
            ScaleFactor = TutorialViewConfig.GetScaleFactor(use);
            _isIncludesMultipleBoxes = isIncludesMultipleBoxes;

            _RemoveListeners();
            ClickViewList.Clear();

            RemoveAllViews();
            Invalidate();

            ViewList?.Clear();
            foreach (TutorialDataItem tutItem in tutDataList)
            {
                // Debug branch: each item key is built only the first time it is seen, and items
                // of type MISSING are not filtered out here. In normal mode every non-MISSING item
                // is built on every call.
                if (MainConfig.Debug.DumpTutorialDataKeys != null || MainConfig.Debug.ExportTutorialViewsAsPngs)
                {
                    (int, int, int) key = (tutItem.TutId, tutItem.PageId, tutItem.ItemId);

                    if (!debugAddedAlreadyList.ContainsKey(key))
                    {
                        LinearLayout boxContainer = ReturnBoxContainer(tutItem, thisContext, this);

                        AddViewToListForDebugExport(tutItem, boxContainer);

                        AddView(boxContainer);

                        debugAddedAlreadyList.Add(key, true);
                    }
                }
                else if (tutItem.BoxType != TutorialBoxType.MISSING)
                {
                    LinearLayout boxContainer = ReturnBoxContainer(tutItem, thisContext, this);

                    AddViewToListForDebugExport(tutItem, boxContainer);

                    AddView(boxContainer);
                }
            }
        }

        /// <summary>
        /// Non-button boxes inflate selectable_text_view with attachToRoot false, so the view is
        /// not yet in the parent; AddItemsToBoxView adds it later. Button boxes get a plain
        /// TextView that is neither selectable nor tracked. The result is null when inflation or
        /// the cast yields nothing. Text size is set in pixels from the box type, paragraph style
        /// and ScaleFactor.
        /// </summary>
        protected TextView ReturnTextView(TutorialParagraphStyle paraStyle, TutorialBoxType boxType, ViewGroup parent)
        {
            TextView retValue;

            if (boxType != TutorialBoxType.BUTTON)
            {
                SelectableTextView sTV = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.selectable_text_view, parent, false)
                ?.FindViewById(Resource.Id.selectable_text_view) as SelectableTextView;

                // Registered here so that _RemoveListeners can later disable selection and detach
                // its background callback.
                ClickViewList.Add(sTV);

                retValue = sTV;
            }
            else
            {
                retValue = new TextView(parent.Context);
            }

            if (retValue != null)
            {
                retValue.SetTextSize(ComplexUnitType.Px, TutorialViewConfig.GetTextSize(boxType, paraStyle, ScaleFactor));
            }

            return retValue;
        }

        /// <summary>
        /// bgdResource -1 means the view keeps its current background. Button backgrounds are
        /// tinted with wmYellow using SrcAtop. Any other background has its color filter cleared,
        /// so it shows the resource's own colors.
        /// </summary>
        protected void SetTextView(TextView textView, OffsettableSpannablestring spannableString, SquareDims padding,
            TutorialDataItem tutItem, TutorialParagraphStyle rowElement, int bgdResource = -1)
        {
            TutorialViewConfig.SetTextDefaultColor(textView);

            if (bgdResource != -1)
            {
                textView.SetBackgroundResource(bgdResource);

                Drawable drawable = textView.Background;

                if (drawable != null)
                {
                    if (tutItem.BoxType == TutorialBoxType.BUTTON)
                        drawable.SetColorFilter(new PorterDuffColorFilter(ResourceHelper.GetColor(Resource.Color.wmYellow), PorterDuff.Mode.SrcAtop));
                    else
                        drawable.ClearColorFilter();
                }
            }

            // The spannable's PaddingLeftOffsetX is added to the left padding only. For example, a
            // left padding of 10 with an offset of 6 gives 16 px.
            textView.SetPadding(padding.Left + spannableString.PaddingLeftOffsetX, padding.Top, padding.Right, padding.Bottom);
            
            // Clipping is turned off on this view and on the text view, so drawing that spills
            // past a child's bounds stays visible.
            SetClipChildren(false);
            this.ClipToOutline = false;
            textView.ClipToOutline = false;

            // BufferType.Spannable keeps the spans attached to the text the view stores.
            textView.SetText(spannableString, TextView.BufferType.Spannable);
        }

        /// <summary>
        /// Each data row with at least one column becomes a horizontal LinearLayout added to the
        /// box. Within a row, every cell except the last gets a fixed width, and the last fills the
        /// rest. A thin vertical line goes between adjacent cells unless either side draws its own
        /// divider background.
        /// </summary>
        protected void AddItemsToBoxView(TutorialDataItem tutItem, Context context, ViewGroup boxContainer)
        {
            int rowCount = tutItem.CountRows;

            for (int rowIterator = 0; rowIterator < rowCount; rowIterator++)
            {
                int columnCount = tutItem.CountCols(rowIterator);

                // A row with zero columns gets no container, and the inner loop does not run, so
                // the row adds nothing to the box.
                LinearLayout linearLayout = columnCount <= 0 ? null : new LinearLayout(boxContainer.Context)
                {
                    LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent),

                    Orientation = Android.Widget.Orientation.Horizontal
                };

                for (int colIterator = 0; colIterator < columnCount; colIterator++)
                {
                    TutorialDataCell cell = tutItem.GetCell(rowIterator, colIterator);

                    TutorialParagraphStyle rowElement = cell.ParaStyle;

                    TextView textView = ReturnTextView(rowElement, tutItem.BoxType, boxContainer);

                    // When no text view could be made, the cell is skipped entirely, with no
                    // divider after it.
                    if (textView == null) {
                        continue;
                    }

                    // The first-column and last-column flags let the config pick edge padding. In
                    // a single-column row both flags are true.
                    SquareDims padding = TutorialViewConfig.GetPadding(rowElement, colIterator == 0, colIterator == columnCount - 1);

                    // Position plus the last indices lets the config pick a background by place in
                    // the grid. For example, 3 columns and 2 rows pass 2 and 1.
                    int backgroundId = TutorialViewConfig.GetBackgroundId(tutItem.BoxType, rowElement, colIterator, rowIterator, columnCount - 1, rowCount - 1);

                    bool isNextInRow = (colIterator < columnCount - 1);

                    // Runs after ReturnTextView has set the text size, because the space spans are
                    // computed from this view and ScaleFactor.
                    TutorialViewConfig.CalculateSpaceSpans(textView, cell, tutItem.BoxType, ScaleFactor);

                    float lineSpacingMultiplier = TutorialViewConfig.GetLineSpacingMultiplier(tutItem.BoxType, rowElement, colIterator);
                    float baseLineSpacing = TutorialViewConfig.GetLineSpacingAddition(tutItem.BoxType, rowElement);
                    // The added spacing is the base addition times the multiplier. For example, a
                    // base of 4 and a multiplier of 1.5 pass 6 and 1.5.
                    textView.SetLineSpacing(baseLineSpacing * lineSpacingMultiplier, lineSpacingMultiplier);

                    OffsettableSpannablestring spannableString = PseudoHtmlToSpanConverter.TextAndSpanDataToSpannable(
                        cell.ContentData, cell.Spans,
                        TutorialViewConfig.GetBoxBulletColor(), ScaleFactor);

                    // Only cells followed by another cell get the measured width of their widest
                    // row, padding included. The last cell, or the only cell, uses MatchParent to
                    // take the remaining row width.
                    int widestRow = isNextInRow ? TutorialViewConfig.GetWidestRowInColumn(textView, cell, padding) : LinearLayout.LayoutParams.MatchParent;

                    textView.LayoutParameters = new LinearLayout.LayoutParams(widestRow, ViewGroup.LayoutParams.WrapContent);

                    SetTextView(textView, spannableString, padding, tutItem, rowElement, backgroundId);

                    // Set true when the next cell counts as a background divider, which suppresses
                    // the thin line before it.
                    bool hasBackgroundColor = false;
                    // Background color check
                    if (colIterator < columnCount - 1)
                    {
                        TutorialDataCell nextCell = tutItem.GetCell(rowIterator, colIterator + 1);
                        // A mask-only cell gives false here.
                        bool nextCellHasNonMaskSpan = nextCell.Spans.Where(x => x.SpanType != SpanType.MASK).Count() > 0;
                        hasBackgroundColor = TutorialViewConfig.IsBackgroundDivider(
                            nextCell.ContentData, nextCellHasNonMaskSpan, tutItem.BoxType, rowElement);
                    }


                    // True when the cell has any span other than MASK. An empty span list gives
                    // false.
                    bool cellHasNonMaskSpan = cell.Spans.Where(x => x.SpanType != SpanType.MASK).Count() > 0;

                    // When the config has turned this cell into a thick divider background, the
                    // thin vertical line after it is not added.
                    bool processedBackground = TutorialViewConfig.SetBackgroundAsThickDividerIfNecessary(
                        textView, cell.ContentData, cellHasNonMaskSpan, tutItem.BoxType, rowElement);

                    (linearLayout ?? boxContainer).AddView(textView);

                    // Now that textview has been populated we can add the divider
                    if (!processedBackground && hasBackgroundColor == false && linearLayout != null
                        && isNextInRow && columnCount > 0 && TutorialViewConfig.IncludeTableDivider(tutItem.BoxType))
                    {
                        // Added right after the cell's text view, so it sits between this cell and
                        // the next. The last cell never gets one, because isNextInRow is false.
                        linearLayout.AddView(TutorialViewConfig.GetVerticalDividingLine(tutItem.BoxType, context));
                    }
                }

                if (linearLayout != null)
                {
                    // Added once all its cells are in, so rows stack top to bottom in data order.
                    boxContainer.AddView(linearLayout);
                }
            }
        }

        /// <summary>
        /// Makes one vertical box per item. Its layout params depend on the multiple-boxes flag
        /// stored by AddContentToTutorialView, so this must run after that flag is set.
        /// </summary>
        protected virtual LinearLayout ReturnBoxContainer(TutorialDataItem tutItem, Context context, ViewGroup parent)
        {
            LinearLayout linearLayout = new LinearLayout(context)
            {
                LayoutParameters = TutorialViewConfig.GetBoxContainerLayoutParams(_isIncludesMultipleBoxes),

                Orientation = Android.Widget.Orientation.Vertical
            };

            AddItemsToBoxView(tutItem, context, linearLayout);

            return linearLayout;
        }

        /// <summary>
        /// Walks the whole subtree of this view and turns focus on or off for every
        /// SelectableTextView found.
        /// </summary>
        public void SetChildrenFocusable(bool isSelectable)
        {
            SetChildrenFocusable(this, isSelectable);
        }

        /// <summary>
        /// Turns focus off for the whole tree first, then walks ClickViewList from the end. Each
        /// view has selection disabled and is removed, and its background callback is cleared so
        /// the drawable no longer points at the view. Removing by index from the back leaves the
        /// entries not yet visited in place. The list is empty afterwards.
        /// </summary>
        void _RemoveListeners()
        {
            SetChildrenFocusable(false);

            for (int i = ClickViewList.Count - 1; i >= 0; i--)
            {
                SelectableTextView sTV = ClickViewList[i] as SelectableTextView;
                sTV.SetTextSelectionEnabled(enabled: false);
                ClickViewList.RemoveAt(i);
                if (sTV.Background != null)
                {
                    sTV.Background.Callback = null;
                }
            }
        }

        /// <summary>
        /// Releases listeners before the base detach. Running it again on a later rebuild only sets
        /// focus off once more, since the list is already empty.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            _RemoveListeners();
            base.OnDetachedFromWindow();
        }

        /// <summary>
        /// Does nothing unless PNG export is on. The name combines the mode prefix, zero-padded
        /// ids, box type and unit key. For example, TutId 7, PageId 3 and ItemId 2 of a BUTTON box
        /// give WYS_007_03_02_BUTTON_ followed by the unit key.
        /// </summary>
        public void AddViewToListForDebugExport(TutorialDataItem t, View v)
        {
            if (MainConfig.Debug.ExportTutorialViewsAsPngs)
            {
                if (ViewList == null)
                    ViewList = new List<(string, View)>();

                v.DrawingCacheEnabled = true;

                ViewList.Add(($"{(MainConfig.Debug.InvertTutorialColorsForPrinting ? "PRT" : "WYS")}_{t.TutId.ToString().PadLeft(3, '0')}_{t.PageId.ToString().PadLeft(2, '0')}_{t.ItemId.ToString().PadLeft(2, '0')}_{t.BoxType.ToString()}_{MenuManager.GetUnit(t.TutId).UnitKey}", v));
            }
        }

        /// <summary>
        /// Exports every collected view, passing 0.3 when colors are inverted for printing and 0.6
        /// otherwise. The list is then cleared, so a second call exports nothing until new boxes
        /// are built.
        /// </summary>
        public void ExportViewsAsPngs()
        {
            if (MainConfig.Debug.ExportTutorialViewsAsPngs)
            {
                if (ViewList != null)
                {
                    for (int i = 0; i < ViewList.Count; i++)
                    {
                        ResourceHelper.ExportViewAsPNG(ViewList[i].Item1, ViewList[i].Item2, MainConfig.Debug.InvertTutorialColorsForPrinting ? 0.3f : 0.6f);
                    }
                    ViewList.Clear();
                }
            }
        }

        /// <summary>
        /// Recurses before handling each child. A child that is not a ViewGroup becomes a null
        /// argument, which the loop condition stops at once.
        /// </summary>
        private static void SetChildrenFocusable(ViewGroup parentViewGroup, bool isSelectable)
        {
            for (int i = 0; parentViewGroup != null && i < parentViewGroup.ChildCount; i++)
            {
                SetChildrenFocusable(parentViewGroup.GetChildAt(i) as ViewGroup, isSelectable);

                (parentViewGroup.GetChildAt(i) as SelectableTextView)?.SetFocusEnabled(isSelectable);
            }
        }
    }


    /// <summary>
    /// Leading margin span that draws one bullet string before the text. The margin is
    /// textSizeMultiplier times bulletSpaceWidth plus indent; for example, 1.5 × 20 + 8 gives 38 px
    /// on every line. The first GetX call settles the outcome: a computed x is cached and reused
    /// for every later call, while a failed check sets isDrawable false, and the bullet is not
    /// drawn from then on.
    /// </summary>
    public class WMCharBulletSpan : LeadingMarginSpanStandard
    {
        int indent;
        int bulletSpaceWidth;
        float textSizeMultiplier;
        int bulletNegOffsetXPx;
        string bulletChar;
        bool isDrawable = true;

        int? xPosition = null;
        const string ALIGN_RIGHT = "ALIGN_RIGHT";

        public WMCharBulletSpan(string charSymbol, int bulletSpaceWidthPx, int bulletNegOffsetXPx, float textSizeMultiplier,
            int indent = 0) : base(indent)
        {
            bulletSpaceWidth = bulletSpaceWidthPx;
            this.textSizeMultiplier = textSizeMultiplier;
            this.bulletNegOffsetXPx = bulletNegOffsetXPx;
            this.indent = indent;
            this.bulletChar = charSymbol;
        }

        /// <summary>
        /// The first-line flag is ignored, so the same margin applies to all lines.
        /// </summary>
        public override int GetLeadingMargin(bool first)
        {
            return (int)(textSizeMultiplier * bulletSpaceWidth) + indent;
        }

        public override void DrawLeadingMargin(Canvas c, Paint p, int x, int dir, int top,
            int baseline, int bottom, ICharSequence text, int start, int end, bool first,
            Android.Text.Layout layout)
        {

            int? x2 = GetX(c, p, x, text, start, layout);
            if (x2.HasValue)
            {
                c.DrawText(bulletChar, x2.Value, baseline, p);
            }
        }

        /// <summary>
        /// Needs the span to begin exactly at the line start passed in; a wrapped copy of the text
        /// is used to look up the span's start. The x depends on the layout alignment, and the
        /// scaled negative offset is then subtracted. For example, center alignment with width 400,
        /// text bounds 200 and margin 38 gives 81; with a multiplier of 1.5 and an offset of 4, the
        /// result is 75.
        /// </summary>
        private int? GetX(Canvas c, Paint p, int x, ICharSequence text, int start, Android.Text.Layout layout)
        {
            if (xPosition != null) return xPosition;
            if (isDrawable == false) return null;
            if (p == null || text == null || layout == null)
            {
                isDrawable = false;
                return null;
            }

            var spannable = new Android.Text.SpannableString(text);
            bool itStartsWithThisSpan = spannable.GetSpanStart(this) == start;
            if (itStartsWithThisSpan == false)
            {
                isDrawable = false;
                return null;
            }

            var line = layout.GetLineForOffset(start);
            var textInLineAlignment = layout.GetAlignment();

            float xCorrected;

            if (layout != null && textInLineAlignment != null)
            {
                Rect boundsRect = new Rect();
                // Measures the text from the span start to the end of the line that contains it.
                p.GetTextBounds(layout.Text, start, layout.GetLineEnd(line), boundsRect);

                if (textInLineAlignment == Android.Text.Layout.Alignment.AlignCenter)
                {
                    // Centers the bullet in the space the line's text and margin leave free.
                    xCorrected = (int)((layout.Width - boundsRect.Width() - GetLeadingMargin(true)) * 0.5f);
                }
                else if (textInLineAlignment == Android.Text.Layout.Alignment.AlignNormal)
                {
                    xCorrected = x + indent;
                }
                else if (textInLineAlignment == Android.Text.Layout.Alignment.AlignOpposite)
                {
                    xCorrected = layout.Width - boundsRect.Width() - GetLeadingMargin(true);
                }
                else if (textInLineAlignment.Name() == ALIGN_RIGHT)
                {
                    xCorrected = layout.Width - boundsRect.Width() - GetLeadingMargin(true);
                }
                else
                {
                    xCorrected = x + indent;
                }
            }
            else
            {
                // A null alignment uses the x passed in, without the indent.
                xCorrected = x;
            }

            xPosition = (int)(xCorrected - textSizeMultiplier * bulletNegOffsetXPx);

            return xPosition;
        }
    }

    /// <summary>
    /// Reserves gap pixels and draws nothing, so the covered text shows as empty space of that
    /// width. The font metrics are left unchanged.
    /// </summary>
    public class WMBlankTextReplacementSpan : ReplacementSpan
    {
        private int gap = 0;

        public WMBlankTextReplacementSpan(int gap)
        {
            this.gap = gap;
        }

        public override void Draw(Canvas canvas, ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint paint)
        {
        }

        public override int GetSize(Paint paint, ICharSequence text, int start, int end, Paint.FontMetricsInt fm)
        {
            return gap;
        }
    }

    /// <summary>
    /// Draws a bitmap in place of text. With textWidth set, the width is the multiplier times
    /// textWidth. Otherwise the height is the multiplier times the bounds height of the letter "A"
    /// in the current paint, and the width keeps the bitmap's aspect ratio. The gap only widens the
    /// space reserved after the image.
    /// </summary>
    public class WMImageTextReplacementSpan : ReplacementSpan
    {
        private Bitmap bmp;
        private int offsetYPercent;
        private float ImageHeightMultiplier;
        private const string letter = "A";

        /// <summary>
        /// The first computed rectangle is reused for every later draw, whatever x and y are passed
        /// then.
        /// </summary>
        private Rect bitmapRect;
        /// <summary>
        /// A null value selects the letter-based sizing.
        /// </summary>
        private int? textWidth = null;
        private float gap = 0f;
        private Paint filterPaint = null;
        /// <summary>
        /// When true, the tint is taken from the text paint's color at the first draw instead of a
        /// color given to the constructor.
        /// </summary>
        private bool _setAsTextColor = false;
        private bool _disposed = false;

        public WMImageTextReplacementSpan(Bitmap bitmap, int offsetYPercent, float imageHeightMultiplier,
            Color? color = null)
        {
            this.bmp = bitmap;
            this.offsetYPercent = offsetYPercent;
            if (color != null)
            {
                filterPaint = new Paint();
                filterPaint.SetColorFilter(new LightingColorFilter(color.Value, 1));
            }
            ImageHeightMultiplier = imageHeightMultiplier;
        }

        public WMImageTextReplacementSpan(Bitmap bitmap, int offsetYPercent, float imageHeightMultiplier,
            int gap, Color? color = null)
        {
            this.bmp = bitmap;
            this.offsetYPercent = offsetYPercent;
            if (color != null)
            {
                filterPaint = new Paint();
                filterPaint.SetColorFilter(new LightingColorFilter(color.Value, 1));
            }
            ImageHeightMultiplier = imageHeightMultiplier;
            this.gap = gap;
        }

        public WMImageTextReplacementSpan(Bitmap bitmap, int offsetYPercent, float imageHeightMultiplier,
            int gap, bool setAsTextColor)
        {
            this.bmp = bitmap;
            this.offsetYPercent = offsetYPercent;
            this._setAsTextColor = setAsTextColor;
            ImageHeightMultiplier = imageHeightMultiplier;
            this.gap = gap;
        }

        public WMImageTextReplacementSpan(Bitmap bitmap, int offsetYPercent, int textWidth,
            float imageHeightMultiplier, Color? color = null)
        {
            this.bmp = bitmap;
            this.offsetYPercent = offsetYPercent;
            if (color != null)
            {
                filterPaint = new Paint();
                filterPaint.SetColorFilter(new LightingColorFilter(color.Value, 1));
            }
            ImageHeightMultiplier = imageHeightMultiplier;
            this.textWidth = textWidth;
        }

        public WMImageTextReplacementSpan(Bitmap bitmap, int offsetYPercent, int textWidth,
            float imageHeightMultiplier, int gap, Color? color = null)
        {
            this.bmp = bitmap;
            this.offsetYPercent = offsetYPercent;
            if (color != null)
            {
                filterPaint = new Paint();
                filterPaint.SetColorFilter(new LightingColorFilter(color.Value, 1));
            }
            ImageHeightMultiplier = imageHeightMultiplier;
            this.textWidth = textWidth;
            this.gap = gap;
        }

        public WMImageTextReplacementSpan(Bitmap bitmap, int offsetYPercent, int textWidth,
            float imageHeightMultiplier, int gap, bool setAsTextColor)
        {
            this.bmp = bitmap;
            this.offsetYPercent = offsetYPercent;
            this._setAsTextColor = setAsTextColor;
            ImageHeightMultiplier = imageHeightMultiplier;
            this.textWidth = textWidth;
            this.gap = gap;
        }

        private Rect GetRect(float x, float y, Paint paint)
        {
            if (bitmapRect != null) {
                return this.bitmapRect;
            }
            int width;
            int height;

            if (textWidth != null)
            {
                float calcWidth = ImageHeightMultiplier * textWidth.Value;
                width = (int)calcWidth;
                // Here height is worked out as width times bmp.Height over bmp.Width, as in the
                // letter-based branch. A 200x100 bitmap with a width of 60 gives a height of 30.
                height = width * bmp.Height / bmp.Width;
            }
            else
            {
                Rect letterRect = new Rect();
                paint.GetTextBounds(letter, 0, 1, letterRect);
                // For example, a letter height of 20, a multiplier of 1.2 and a 100x50 bitmap give
                // a height of 24 and a width of 48.
                width = (int)(ImageHeightMultiplier * letterRect.Height() * bmp.Width / bmp.Height);
                height = (int)(ImageHeightMultiplier * letterRect.Height());
            }

            // y is the baseline, and a positive percent moves the image down. With a height of 24
            // and 10 percent, the offset is 2.4, so the rectangle spans from y-21 to y+2 after
            // truncation.
            float offset = offsetYPercent * 0.01f * height;

            bitmapRect = new Rect((int)x, (int)(y - height + offset),
                (int)(x + width), (int)(y + offset));

            return bitmapRect;
        }

        public override void Draw(Canvas canvas, ICharSequence text, int start, int end, float x,
            int top, int y, int bottom, Paint paint)
        {
            // Created only once, so later changes to the paint color do not retint the image.
            if (_setAsTextColor && filterPaint == null)
            {
                filterPaint = new Paint();
                filterPaint.SetColorFilter(new LightingColorFilter(paint.Color, 1));
            }
            canvas.DrawBitmap(bmp, null, GetRect(x, y, paint), filterPaint);
        }

        /// <summary>
        /// Returns the same width GetRect uses plus the gap, truncated. The font metrics are left
        /// unchanged, so the line height comes from the surrounding text.
        /// </summary>
        public override int GetSize(Paint paint, ICharSequence text, int start, int end, Paint.FontMetricsInt fm)
        {
            if (textWidth != null)
            {
                return (int)(gap + ImageHeightMultiplier * textWidth.Value);
            }
            else
            {
                Rect letterRect = new Rect();
                paint.GetTextBounds(letter, 0, 1, letterRect);
                return (int)(gap + ImageHeightMultiplier * letterRect.Height() * bmp.Width / bmp.Height);
            }
        }

        /// <summary>
        /// Uses the letter-based formula, but rounds up with Ceiling where GetSize truncates, so
        /// the result can be 1 px larger.
        /// </summary>
        public static int GetSymbolWidth(
            Paint paint, float gap, float imageHeightMultiplier, int bitmapWidth, int bitmapHeight)
        {
            Rect letterRect = new Rect();
            paint.GetTextBounds(letter, 0, 1, letterRect);
            return (int)Math.Ceiling(gap + imageHeightMultiplier * letterRect.Height() * bitmapWidth / bitmapHeight);
        }

        ~WMImageTextReplacementSpan()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposes the bitmap once. The flag makes a second call, for example from the finalizer
        /// after an explicit Dispose, return at once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            (bmp as IDisposable).Dispose();

            _disposed = true;

            // Call Dispose in the base class
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Draws a rounded rectangle of fixed pixel size in place of the text. The horizontal gap is 3
    /// percent of the width, and the vertical offset is minus 90 percent of the height. For
    /// example, a mask 100 wide and 40 high gets a gap of 3 and spans from y-36 to y+4 around the
    /// baseline.
    /// </summary>
    public class WMMaskSpan : ReplacementSpan
    {
        private int MaskWidthPx;
        private int MaskHeightPx;
        private int RadiusPx;
        private float MaskGapHorizontal;
        private float MaskOffsetY;
        private RectF rect;
        private Color? MaskColor;
        private Paint maskPaint;

        public WMMaskSpan(int maskWidthPx, int maskHeightPx, int radiusPx,
            Color? maskColor = null)
        {
            this.MaskWidthPx = maskWidthPx;
            this.MaskHeightPx = maskHeightPx;
            this.RadiusPx = radiusPx;
            this.MaskColor = maskColor;
            this.MaskGapHorizontal = MaskWidthPx * 0.03f;
            this.MaskOffsetY = -MaskHeightPx * 0.9f;
            rect = new RectF(0, 0, MaskWidthPx, MaskHeightPx);
        }

        /// <summary>
        /// Without a mask color, the text paint from the first draw is cached and reused, so the
        /// mask takes that paint's color.
        /// </summary>
        private Paint GetMaskPaint(Paint p)
        {
            if (maskPaint != null) {
                return maskPaint;
            }
            this.maskPaint = !MaskColor.HasValue 
                ? p 
                : new Paint() { Color = MaskColor.Value };
            return maskPaint;
        }

        public override void Draw(Canvas c, ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint p)
        {
            if (c != null && text != null)
            {
                // Save and Restore keep the translation from affecting anything drawn later on the
                // canvas.
                c.Save();
                // Only a span that does not start at offset 0 is shifted right by the gap.
                c.Translate(start > 0 ? x + MaskGapHorizontal : x, y + MaskOffsetY);
                c.DrawRoundRect(rect, RadiusPx, RadiusPx, GetMaskPaint(p));
                c.Restore();
            }
        }

        public override int GetSize(Paint paint, ICharSequence text, int start, int end, Paint.FontMetricsInt fm)
        {
            // A span starting at offset 0 reserves one gap; any other span reserves two, one on
            // each side. With a width of 100 this gives 103 or 106.
            return (int)(MaskWidthPx + (start > 0 ? MaskGapHorizontal * 2 : MaskGapHorizontal));
        }
    }
}
