/*
 * Turns plain text plus a list of TextSpan records, each holding a start, a length and a SpanType,
 * into an Android spannable. For each type it picks bold, italic, relative size, leading margin,
 * foreground colour, bullet or image spans. TextAndSpanDataToSpannable walks the list once and
 * calls the small switch helpers for drawable ids, offsets, gaps, size multipliers and colours
 * read from resources. Resolved foreground colours are cached per SpanType in a static table that
 * all calls share. The string helpers at the end build short UI labels: one with a flag image on a
 * placeholder first character, one with a coloured leading number, and any of them can have an
 * arrow character drawn as an image. When both debug export flags are set, colours are forced dark
 * throughout for printing.
 */
using Android.App;
using Android.Graphics;
using Android.Text.Style;
using AndroidX.Core.Text;
using AndroidX.Core.Content;
using Spans=Android.Text;
using DraneRex.Droid.Views;
using System.Collections.Generic;
using DraneRex.Shared.Models;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Droid.Helpers;

public class PseudoHtmlToSpanConverter
{
    /// <summary>
    /// Returns null when the type has no drawable, and every caller then skips adding an image
    /// span.
    /// </summary>
    private static Bitmap SymbolCodeToBitmap(SpanType symbol)
    {
        var resourceId = SymbolCodeToResourceId(symbol);
        if(resourceId != null)
            return ResourceHelper.GetBitmapFromId(resourceId.Value);
        else return null;
    }
    /// <summary>
    /// Maps a symbol or bullet type to its drawable id. Any type not listed, such as BOLD or the
    /// colour types, gets null, so no bitmap is loaded for it and GetSymbolWidth returns 0.
    /// </summary>
    private static int? SymbolCodeToResourceId(SpanType spanType)
    {
        return spanType switch
        {
                SpanType.TITLE_LEGEND => 
                    Resource.Drawable.ic_bullet_black,
                SpanType.TITLE_STUDY => 
                    Resource.Drawable.ic_bullet_curly,
                SpanType.BULLET_EX => 
                    Resource.Drawable.ic_bullet_arrow,
                SpanType.SYMBOL_NEG => 
                    Resource.Drawable.ic_bullet_redcircle,
                SpanType.SYMBOL_GB => 
                    Resource.Drawable.ic_bullet_blackcircle,
                SpanType.TITLE_WARNING => 
                    Resource.Drawable.ic_bullet_redtriangle,
                SpanType.SYMBOL_US => 
                    Resource.Drawable.ic_bullet_blue,
                SpanType.SYMBOL_TICK => 
                    Resource.Drawable.ic_bullet_green,
                SpanType.BULLET_B => 
                    Resource.Drawable.ic_warning,
                SpanType.BULLET_A => 
                    Resource.Drawable.ic_bullet_check,
                SpanType.SYMBOL_ARROW => 
                    Resource.Drawable.ic_bullet_arrowright,
                SpanType.SYMBOL_CROSS => 
                    Resource.Drawable.ic_bullet_red,
                SpanType.SYMBOL_POS => 
                    Resource.Drawable.ic_bullet_greencircle,
                SpanType.SYMBOL_QUESTION => 
                    Resource.Drawable.ic_bullet_bluecircle,
        _ => null
        };
    }

    /// <summary>
    /// Only TITLE_STUDY gets a vertical nudge; every other type returns 0, so the bullet,
    /// image-bullet and flag spans below receive 0 here.
    /// </summary>
    private static int SymbolToYOffset(SpanType symbol)
    {
        return symbol switch
        {
            SpanType.TITLE_STUDY =>
                ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansCurlyYOffsetFine),
            _ => 0
        };
    }

    /// <summary>
    /// Only the three title types have horizontal offsets. A negative value makes
    /// TextAndSpanDataToSpannable add a compensating margin over the whole text.
    /// </summary>
    private static int SymbolXOffset(SpanType symbol)
    {
        return symbol switch
        {
            SpanType.TITLE_STUDY =>
                ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansCurlyXOffsetFine),
            SpanType.TITLE_WARNING =>
                ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansRedTriangleXOffsetFine),
            SpanType.TITLE_LEGEND =>
                ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansBulletXOffsetFine),
            _ => 0
        };
    }

    /// <summary>
    /// TITLE_STUDY, TITLE_WARNING and TITLE_LEGEND are drawn 20% larger than the text-based
    /// size; callers multiply this by textSizeMultiplier, so 1.2 with a multiplier of 1.5 gives 1.8.
    /// </summary>
    private static float SymbolSizeMultiplier(SpanType symbol)
    {
        return symbol switch
        {
            SpanType.TITLE_STUDY =>
                1.2f,
            SpanType.TITLE_WARNING =>
                1.2f,
            SpanType.TITLE_LEGEND =>
                1.2f,
            _ => 1
        };
    }

    /// <summary>
    /// The large gap separates a title symbol from its text. Every other type gets 0, so inline
    /// symbol replacements add no gap of their own.
    /// </summary>
    private static int SymbolGap(SpanType symbol)
    {
        return symbol switch
        {
            SpanType.TITLE_STUDY =>
                ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansLargeGapWidth),
            SpanType.TITLE_WARNING =>
                ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansLargeGapWidth),
            SpanType.TITLE_LEGEND =>
                ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansLargeGapWidth),
            _ => 0
        };
    }

    /// <summary>
    /// Only TITLE_WARNING is tinted, and the tint is red; null is passed on as the colour for all
    /// other types.
    /// </summary>
    private static Color? SymbolColor(SpanType symbol)
    {
        return symbol switch
        {
            SpanType.TITLE_WARNING => 
                ResourceHelper.GetColor(Resource.Color.red),
            _ => null
        };
    }

    /// <summary>
    /// Spans are applied in list order with exclusive-exclusive flags, so each covers exactly Start
    /// up to Start+Length and does not grow when text is inserted at its edges. A type that matches
    /// no branch adds nothing, and an empty list returns the plain text unchanged.
    /// </summary>
    public static OffsettableSpannablestring TextAndSpanDataToSpannable(string text, List<TextSpan> spanList, Color? bulletColor = null, float textSizeMultiplier = 1)
    {
        // In print-export mode, any bullet colour the caller passed in is replaced by the dark
        // text colour.
        if(MainConfig.Debug.ExportTutorialViewsAsPngs && MainConfig.Debug.InvertTutorialColorsForPrinting)
            bulletColor = ResourceHelper.GetColor(Resource.Color.text_on_light);
        var sp = new OffsettableSpannablestring(text);
        for(var i = 0; i < spanList.Count; i++)
        {   
            var sC = spanList[i];
            // end is exclusive: a span with Start 4 and Length 3 covers indices 4, 5 and 6.
            var end = sC.Start + sC.Length;
            // TABLE_LIST_HEADER is rendered only as bold here; its colour comes from a separate
            // colour-key span, if the list has one.
            if (sC.SpanType == SpanType.TABLE_LIST_HEADER || sC.SpanType == SpanType.BOLD)
            {
                sp.SetSpan(new StyleSpan(TypefaceStyle.Bold), sC.Start,end,
                    Spans.SpanTypes.ExclusiveExclusive);
            }
            else if (sC.SpanType == SpanType.BULLET_INDENT || sC.SpanType == SpanType.BULLET)
            {
                // BULLET gets the bullet alone; only BULLET_INDENT also pushes the
                // paragraph in by the bullet indent width.
                if(sC.SpanType == SpanType.BULLET_INDENT)
                {
                    var margin = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansIndentWidthBullet);
                    sp.SetSpan(new LeadingMarginSpanStandard(margin), sC.Start, end, Spans.SpanTypes.ExclusiveExclusive);
                }
                // Both plain bullet types use the small gap and the small Y offset. The bullet is
                // white unless the caller supplied a colour.
                var gap = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansSmallGapWidth);
                var offsetY = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansSmallRedTriangleYOffsetFine);
                sp.SetSpan(new WMBulletSpanCompat(gap,SymbolToYOffset(sC.SpanType),
                        bulletColor == null ? Color.White : bulletColor.Value,
                        offsetY,
                        textSizeMultiplier),
                    sC.Start, end, Spans.SpanTypes.ExclusiveExclusive);
            }
            else if (sC.SpanType == SpanType.BULLET_EX || sC.SpanType == SpanType.BULLET_A || sC.SpanType == SpanType.BULLET_B)
            {
                // Image bullets always indent the paragraph by the bullet indent width. The margin
                // is applied even when the type has no drawable and no image span follows.
                var margin = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansIndentWidthBullet);
                sp.SetSpan(new LeadingMarginSpanStandard(margin), sC.Start, end, Spans.SpanTypes.ExclusiveExclusive);
                var gap = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansLargeGapWidth);
                var height = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansBaseHeight);
                var bitmap = SymbolCodeToBitmap(sC.SpanType);
                if(bitmap != null)
                    sp.SetSpan(new WMImageBulletSpan(bitmap,
                            SymbolToYOffset(sC.SpanType),
                            gap,
                            height,
                            textSizeMultiplier,
                            Color.White),
                        sC.Start, end, Spans.SpanTypes.ExclusiveExclusive);
            }
            else if (sC.SpanType == SpanType.TITLE_STUDY || sC.SpanType == SpanType.TITLE_LEGEND || sC.SpanType == SpanType.TITLE_WARNING)
            {
                // A title symbol uses the base height plus the type's own gap, offset and 1.2 size
                // factor. If the drawable is missing, neither the image nor the bold style is
                // added.
                var height = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansBaseHeight);
                var bitmap = SymbolCodeToBitmap(sC.SpanType);
                if(bitmap != null)
                {
                    // Titles are drawn black in print-export mode; otherwise only the warning
                    // title gets a tint.
                    var color = MainConfig.Debug.ExportTutorialViewsAsPngs && MainConfig.Debug.InvertTutorialColorsForPrinting ?
                        (Color?)Color.Black :
                        SymbolColor(sC.SpanType);
                    var offsetX = SymbolXOffset(sC.SpanType);
                    // The margin cancels part of the symbol's leftward shift across the entire
                    // text, and the same amount is stored for padding. For offsetX -10 and a
                    // medium-short indent of 30, adjustment is 20, the text gets a -20 margin and
                    // PaddingLeftOffsetX becomes 20. If several titles have negative offsets, the
                    // last one processed sets PaddingLeftOffsetX.
                    if(offsetX < 0)
                    {
                        var adjustment = offsetX + ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansIndentWidthMedShortBullet);
                        sp.SetSpan(new LeadingMarginSpanStandard(-adjustment), 0, text.Length, Spans.SpanTypes.ExclusiveExclusive);
                        sp.PaddingLeftOffsetX = adjustment;
                    }
                    sp.SetSpan(new WMImageBulletSpan(bitmap,
                            SymbolToYOffset(sC.SpanType),
                            SymbolGap(sC.SpanType),
                            height,
                            SymbolSizeMultiplier(sC.SpanType) * textSizeMultiplier,
                            color, offsetX),
                        sC.Start, end, Spans.SpanTypes.ExclusiveExclusive);
                    sp.SetSpan(new StyleSpan(TypefaceStyle.Bold), sC.Start,end,
                        Spans.SpanTypes.ExclusiveExclusive);
                }
            }
            else if (sC.SpanType == SpanType.TRANS_ROW || sC.SpanType == SpanType.TRANS_LIST || sC.SpanType == SpanType.TRANS_ROW_INDENT)
            {
                // Only the indented row variant gets a leading margin, but all three translation
                // types are made italic.
                if(sC.SpanType == SpanType.TRANS_ROW_INDENT)
                {
                    var margin = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansIndentWidthBullet);
                    sp.SetSpan(new LeadingMarginSpanStandard(margin),sC.Start,end,
                        Spans.SpanTypes.ExclusiveExclusive);
                }
                sp.SetSpan(new StyleSpan(TypefaceStyle.Italic), sC.Start,end,
                    Spans.SpanTypes.ExclusiveExclusive);
                if(sC.SpanType == SpanType.TRANS_ROW || sC.SpanType == SpanType.TRANS_ROW_INDENT)
                {
                    // The resource integer is a percentage, so a value of 80 gives a relative size
                    // of 0.8. TRANS_LIST keeps the normal size.
                    sp.SetSpan(new RelativeSizeSpan((ResourceHelper.GetInteger(Resource.Integer.textSpansSmallTextSizePercent) * 0.01f)), sC.Start,end,
                        Spans.SpanTypes.ExclusiveExclusive);
                }
                // The flag used depends both on grammar translations being supported and on the
                // user's IsUseTranslations setting; with no matching flag, the translation is
                // shown without one.
                var g = ResourceHelper.GetFlagDrawableId(TranslationsManager.SupportsGrammarTranslations && AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUseTranslations),
                    TranslationsManager.DatabaseLanguageString);
                // The flag is drawn as an image bullet with the large gap. When no flag id is
                // found, the text stays italic with no bullet.
                if(g != null)
                {
                    var gap = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansLargeGapWidth);
                    var height = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansBaseHeight);
                    sp.SetSpan(new WMImageBulletSpan(ResourceHelper.GetBitmapFromId(g.Value),
                        SymbolToYOffset(sC.SpanType),
                        gap, height,
                        textSizeMultiplier,
                        Color.White),
                        sC.Start, end, Spans.SpanTypes.ExclusiveExclusive);
                }
            }
            else if (sC.SpanType >= (SpanType) ColorEnumRangeStart && sC.SpanType <= (SpanType) ColorEnumRangeEnd)
            {
                // The range check relies on the colour SpanType values being declared one after
                // another from COLOR_TARGET to COLOR_EX_4.
                sp.SetSpan(_GetForegroundColorSpan(sC.SpanType),sC.Start,
                    end,Spans.SpanTypes.ExclusiveExclusive);
            }
            else if (sC.SpanType >= (SpanType) SymbolEnumRangeStart && sC.SpanType <= (SpanType) SymbolEnumRangeEnd)
            {
                // A symbol replaces its characters with the bitmap, tinted by any colour span that
                // fully encloses it. A type in this range that has no drawable is skipped.
                var bitmap = SymbolCodeToBitmap(sC.SpanType);
                if(bitmap != null)
                {
                    var gap = ResourceHelper.GetDimensionInPrecisePixels(Resource.Dimension.textSpansLargeGapWidth);
                    var filterColor = GetFilterColor(spanList, sC, end);
                    sp.SetSpan(new WMImageTextReplacementSpan(bitmap, 
                            SymbolToYOffset(sC.SpanType),
                            SymbolSizeMultiplier(sC.SpanType), 
                            SymbolGap(sC.SpanType),
                            filterColor),
                        sC.Start, end, Spans.SpanTypes.ExclusiveExclusive);
                }
            }
            else if (sC.SpanType == SpanType.BLANK)
            {
                // SpanInfoInt carries a dimension resource id for the blank's width. Without one,
                // no replacement span is added and the original characters remain.
                int? blankWidthDimenId = sC.SpanInfoInt;
                if(blankWidthDimenId != null)
                {
                    sp.SetSpan(new WMBlankTextReplacementSpan(blankWidthDimenId.Value),sC.Start, end,
                        Spans.SpanTypes.ExclusiveExclusive);
                }
            }
        }
        return sp;
    }

    /// <summary>
    /// These bounds are compared as SpanType values, so the results depend on the order in which
    /// the enum is declared. Every range check in this class reads them.
    /// </summary>
    public static int ColorEnumRangeStart = (int) SpanType.COLOR_TARGET;
    public static int ColorEnumRangeEnd = (int) SpanType.COLOR_EX_4;

    /// <summary>
    /// Symbol types from SYMBOL_US to SYMBOL_ARROW, in declaration order, are treated as inline
    /// text replacements.
    /// </summary>
    public static int SymbolEnumRangeStart = (int) SpanType.SYMBOL_US;
    public static int SymbolEnumRangeEnd = (int) SpanType.SYMBOL_ARROW;

    /// <summary>
    /// Caches resolved colours per SpanType for the life of the process. _GetForegroundColorSpan
    /// fills it on first use and nothing here clears it.
    /// </summary>
    private static Dictionary<SpanType, Color> colorTable = new Dictionary<SpanType, Color>();
    /// <summary>
    /// Finds the first colour span in the list that starts at or before the symbol and ends at or
    /// after it. For a symbol at 7 with end 8, a COLOR_EX_2 span with Start 5 and Length 10
    /// qualifies and yields the blue key colour; a colour span starting at 8 does not. In
    /// print-export mode it returns black without searching, and it returns null when no colour
    /// span encloses the symbol.
    /// </summary>
    private static Color? GetFilterColor(List<TextSpan> spanList, TextSpan sC, int end)
    {
        Color? c = null;
        if(MainConfig.Debug.ExportTutorialViewsAsPngs && MainConfig.Debug.InvertTutorialColorsForPrinting)
            c = Color.Black;
        else
        {
            var filterColorSpan = 
                spanList.Find(x => 
                    x.Start <= sC.Start && 
                    x.Length + x.Start >= end &&
                    x.SpanType >= (SpanType) ColorEnumRangeStart && x.SpanType <= (SpanType) ColorEnumRangeEnd);
            if(filterColorSpan != null)
                c = EnumColorKeyToColor(filterColorSpan.SpanType);
        }
        return c;
    }

    /// <summary>
    /// Measures the width a symbol replacement would take. It reads the drawable's dimensions
    /// without loading the bitmap and uses the same gap and size multiplier that inline
    /// replacements get. Types without a drawable measure 0.
    /// </summary>
    public static int GetSymbolWidth(Paint paint, SpanType symbol)
    {
        var resourceId = SymbolCodeToResourceId(symbol);
        if(resourceId != null)
        {
            ResourceHelper.GetBitmapDimensionsWithoutLoading(resourceId.Value, out var bitmapWidth, out var bitmapHeight);
            return WMImageTextReplacementSpan.GetSymbolWidth(paint,
            SymbolGap(symbol),
            SymbolSizeMultiplier(symbol),
            bitmapWidth,
            bitmapHeight);
        }
        else return 0;
    }

    /// <summary>
    /// Print-export mode bypasses the cache and returns the dark text colour. Otherwise the first
    /// request for a type resolves the colour and stores it, and later requests reuse the stored
    /// value.
    /// </summary>
    private static ForegroundColorSpan _GetForegroundColorSpan(SpanType spanType)
    {
        if(MainConfig.Debug.ExportTutorialViewsAsPngs && MainConfig.Debug.InvertTutorialColorsForPrinting)
        {
            return new ForegroundColorSpan(ResourceHelper.GetColor(Resource.Color.text_on_light));
        }
        else if (colorTable.ContainsKey(spanType))
        {
            return new ForegroundColorSpan(colorTable[spanType]);
        }
        else
        {
            var color = EnumColorKeyToColor(spanType);
            colorTable.Add(spanType, color);
            return new ForegroundColorSpan(color);
        }
    }

    /// <summary>
    /// Unlisted types fall back to the theme text colour, or to the dark text colour in
    /// print-export mode; that fallback is cached like any other colour.
    /// </summary>
    private static Color EnumColorKeyToColor(SpanType spanType)
    {
        return spanType switch
        {
            SpanType.COLOR_TARGET_2 => ResourceHelper.GetColor(Resource.Color.key_maroon),
            SpanType.COLOR_TARGET => ResourceHelper.GetColor(Resource.Color.key_red),
            SpanType.COLOR_EX_1 => ResourceHelper.GetColor(Resource.Color.key_green),
            SpanType.COLOR_EX_2 => ResourceHelper.GetColor(Resource.Color.key_blue),
            SpanType.COLOR_INCORRECT => ResourceHelper.GetColor(Resource.Color.key_gray),
            SpanType.COLOR_EX_4 => ResourceHelper.GetColor(Resource.Color.key_gold),
            SpanType.COLOR_EX_3 => ResourceHelper.GetColor(Resource.Color.key_orange),
            _ => ResourceHelper.GetColor(MainConfig.Debug.ExportTutorialViewsAsPngs && MainConfig.Debug.InvertTutorialColorsForPrinting ?
                Resource.Color.text_on_light :
                Resource.Color.ThemeActivity_TextViewStyle_TextColor)
        };
    }

    /// <summary>
    /// The flag choice honours the user's IsUseTranslations setting. Arrow replacement runs on
    /// newText, so its indices already include the placeholder.
    /// </summary>
    public static Android.Text.SpannableString StringToSpanWithFlag(string s, int gapWidthDimenId)
    {
        var newText = $"_{s}";//Insert placeholder for image text into first character, to be replaced by image afterward
        var spannable = new Android.Text.SpannableString(newText);
        var g = ResourceHelper.GetFlagDrawableId(TranslationsManager.SupportsGrammarTranslations && AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsUseTranslations),
            TranslationsManager.DatabaseLanguageString);
        if(g != null)
        {
            var gap = ResourceHelper.GetDimensionInPrecisePixels(gapWidthDimenId);
            spannable.SetSpan(new WMImageTextReplacementSpan(ResourceHelper.GetBitmapFromId(g.Value), 0, 1F, gap, null),
                0,1, Android.Text.SpanTypes.ExclusiveExclusive);
        }
        spannable = SetSymbolSpansInUIText(spannable, newText);
        return spannable;
    }

    public static Android.Text.SpannableString StringToSpanWithFlagIfLanguageSupported(string s, int gapWidthDimenId,
        int widthDimenId, int offsetYPercentId)
    {
        Android.Text.SpannableString spannable;
        // Unlike StringToSpanWithFlag, this ignores the user's IsUseTranslations setting, so the
        // flag shows whenever the language is supported.
        var flagDrawableId = ResourceHelper.GetFlagDrawableId(TranslationsManager.SupportsGrammarTranslations,
            TranslationsManager.DatabaseLanguageString);
        string newText;
        // The placeholder is added only when a flag exists, so the arrow search below always runs
        // on the same string that backs the spannable.
        if(flagDrawableId != null)
        {
            newText = $"_{s}";//Insert placeholder for image text into first character, to be replaced by image afterward
            spannable = new Android.Text.SpannableString(newText);
            var gap = ResourceHelper.GetDimensionInPrecisePixels(gapWidthDimenId);
            var width = ResourceHelper.GetDimensionInPrecisePixels(widthDimenId);
            // Unlike StringToSpanWithFlag, this also fixes the image width and applies a vertical
            // offset taken from an integer percentage resource.
            var percentOffsetY = ResourceHelper.GetInteger(offsetYPercentId);
            spannable.SetSpan(new WMImageTextReplacementSpan(ResourceHelper.GetBitmapFromId(flagDrawableId.Value),
                percentOffsetY, width, 1F, gap,null),
                0,1, Android.Text.SpanTypes.ExclusiveExclusive);
        }
        else
        {
            newText = s;
            spannable = new Android.Text.SpannableString(s);
        }
        spannable = SetSymbolSpansInUIText(spannable, newText);
        return spannable;

    }

    /// <summary>
    /// Prefixes the text with the number and ". ", then colours the first leadingZeroes+1
    /// characters. With the default of 2 and a number string of "07", the coloured part is "07.".
    /// </summary>
    public static Android.Text.SpannableString StringToSpanWithPrecedingColoredNumber(string text, int numberColorId, int number,
        int leadingZeroes = 2)
    {
        var numberString = StringHelper.AddLeadingZeroesToString(number, leadingZeroes);
        var newText = numberString + ". " + text;
        var spannable = new Android.Text.SpannableString(newText);
        var colorSpan = new ForegroundColorSpan(ResourceHelper.GetColor(numberColorId));
        spannable.SetSpan(colorSpan,0,leadingZeroes+1, Android.Text.SpanTypes.ExclusiveExclusive);
        return spannable;
    }

    public static Android.Text.SpannableString StringToSpanWithSymbolsReplaced(string text)
    {
        // The same text backs the new spannable and the arrow search, so the indices line up.
        return SetSymbolSpansInUIText(new Android.Text.SpannableString(text), text);
    }

    /// <summary>
    /// Only the first '→' in text is replaced by the arrow bitmap, and text must match the
    /// spannable's content for the index to line up. The span is added in place on s, which is also
    /// returned.
    /// </summary>
    public static Android.Text.SpannableString SetSymbolSpansInUIText(Android.Text.SpannableString s, string text)
    {
        var arrowIndex = text.IndexOf('→');
        if (arrowIndex > -1)
        {
            var b = SymbolCodeToBitmap(SpanType.SYMBOL_ARROW);
            if (b != null)
            {
                s.SetSpan(
                    new WMImageTextReplacementSpan(b, 0, 1f, 0, true),
                    arrowIndex, arrowIndex + 1, Android.Text.SpanTypes.ExclusiveExclusive);
            }
        }
        return s;
    }
}
