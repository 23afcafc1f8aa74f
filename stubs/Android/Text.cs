// Stand-in for Java.Lang (only Object and ICharSequence: more would clash with System in
// files that use both), Android.Text (spannable strings, Selection, Layout) and Android.Text.Style
// (the spans the app sets or derives from). Spans are kept on their strings; no text is laid out.
using System;
using System.Collections.Generic;
using Android.Graphics;
using Java.Lang;

namespace Java.Lang
{
    /// <summary>
    /// Unlike the bound Java.Lang.Object, this one has no Handle or Java peer, and Dispose releases
    /// nothing.
    /// </summary>
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public interface ICharSequence
    {
    }
}

namespace Android.Text
{
    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
    }

    public interface ISpannable : ICharSequence
    {
    }

    public class SpannableString : Java.Lang.Object, ISpannable
    {
        readonly string text;
        readonly Dictionary<Java.Lang.Object, (int Start, int End, SpanTypes Flags)> spans = new Dictionary<Java.Lang.Object, (int, int, SpanTypes)>();

        public SpannableString(string source) { text = source ?? ""; }

        public SpannableString(ICharSequence source) : this(source?.ToString()) { }

        public override string ToString() => text;

        public virtual void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > text.Length || start > end)
            {
                // Android throws Java.Lang.IndexOutOfBoundsException here, but this stub throws
                // System.IndexOutOfRangeException, which a catch for the Java type misses.
                throw new IndexOutOfRangeException($"setSpan ({start} ... {end}) ends beyond length {text.Length}");
            }
            spans[what] = (start, end, flags);
        }

        public int GetSpanStart(Java.Lang.Object what) => spans.TryGetValue(what, out var s) ? s.Start : -1;
    }

    public class SpannableStringBuilder : SpannableString
    {
        /// <summary>
        /// Only the constructor is given here: Android's Append, Insert, Replace and Delete are
        /// absent, so the text never changes.
        /// </summary>
        public SpannableStringBuilder(string text) : base(text) { }
    }

    public static class Selection
    {
        /// <summary>Nothing is selected in a string that no view shows.</summary>
        public static void SelectAll(ISpannable text) { }
    }

    /// <summary>Passed to spans when text is laid out; no text is laid out here.</summary>
    public abstract class Layout : Java.Lang.Object
    {
        public abstract ICharSequence Text { get; }
        public abstract int Width { get; }
        public abstract int GetLineForOffset(int offset);
        public abstract int GetLineEnd(int line);
        public abstract Alignment GetAlignment();

        public sealed class Alignment : Java.Lang.Object
        {
            readonly string name;

            Alignment(string name) { this.name = name; }

            public static Alignment AlignNormal { get; } = new Alignment("ALIGN_NORMAL");
            public static Alignment AlignOpposite { get; } = new Alignment("ALIGN_OPPOSITE");
            public static Alignment AlignCenter { get; } = new Alignment("ALIGN_CENTER");

            public string Name() => name;
        }
    }
}

namespace Android.Text.Style
{
    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(int color) { ForegroundColor = color; }

        public int ForegroundColor { get; }
    }

    public class StyleSpan : Java.Lang.Object
    {
        public StyleSpan(TypefaceStyle style) { Style = style; }

        public TypefaceStyle Style { get; }
    }

    public class RelativeSizeSpan : Java.Lang.Object
    {
        public RelativeSizeSpan(float proportion) { SizeChange = proportion; }

        public float SizeChange { get; }
    }

    public class LeadingMarginSpanStandard : Java.Lang.Object
    {
        readonly int every;

        public LeadingMarginSpanStandard(int every) { this.every = every; }

        public virtual int GetLeadingMargin(bool first) => every;

        public virtual void DrawLeadingMargin(Canvas c, Paint p, int x, int dir, int top, int baseline, int bottom, ICharSequence text, int start, int end, bool first, Layout layout) { }
    }

    public abstract class ReplacementSpan : Java.Lang.Object
    {
        public abstract int GetSize(Paint paint, ICharSequence text, int start, int end, Paint.FontMetricsInt fm);

        public abstract void Draw(Canvas canvas, ICharSequence text, int start, int end, float x, int top, int y, int bottom, Paint paint);
    }
}
