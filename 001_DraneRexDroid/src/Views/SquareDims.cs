namespace DraneRex.Droid.Views
{
    /// <summary>
    /// Four sizes in pixels, one per side, in Android's order: left, top, right, bottom.
    /// </summary>
    public class SquareDims
    {
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }

        public SquareDims(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }
}
