namespace DraneRex.Droid.Views
{
    /// <summary>
    /// Spanned text that also carries how far its spans pull the text left: a symbol drawn left of
    /// the normal start gets a negative leading margin, and the view showing the text adds
    /// PaddingLeftOffsetX to its left padding so nothing is clipped.
    /// </summary>
    public class OffsettableSpannablestring : Android.Text.SpannableString
    {
        public int PaddingLeftOffsetX { get; set; } = 0;

        public OffsettableSpannablestring(string source) : base(source)
        {
        }
    }
}
