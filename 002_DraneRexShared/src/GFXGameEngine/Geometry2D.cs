namespace DraneRex.Shared.GFXGameEngine
{
    /// <summary>
    /// A width and height. A class, so an unset size can be null.
    /// </summary>
    public class Size2D
    {
        public float W;
        public float H;

        public Size2D(float w, float h)
        {
            W = w;
            H = h;
        }
    }

    public struct Point2D
    {
        public float X;
        public float Y;

        public Point2D(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// A point of a path.
    /// </summary>
    public struct Vertex
    {
        public float X;
        public float Y;

        public Vertex(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// Space kept free on each side; new Margin2D() is no margin at all.
    /// </summary>
    public struct Margin2D
    {
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;

        public Margin2D(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public struct MinMax
    {
        public float Min;
        public float Max;

        public MinMax(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }
}
