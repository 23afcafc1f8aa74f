namespace DraneRex.Shared.GFXGameEngine
{
    /// <summary>
    /// What a TouchableCanvasWindow lays itself out from: the canvas size, the standard size its
    /// layout is designed for, the allowed window aspect ratio (H/W, as multiples of the standard
    /// H/W), the margins between canvas and window and the padding between window and content.
    /// </summary>
    public class CanvasConfig
    {
        public readonly Size2D CanvasSize;
        public readonly Size2D StandardDimensions;
        public readonly MinMax ConstrainedAspectRatio;
        public readonly Margin2D CanvasMargins;
        public readonly Margin2D Padding;

        public CanvasConfig(Size2D aCanvasSize, Size2D standardDimensions, MinMax constrainedAspectRatio, Margin2D canvasMargins, Margin2D aPadding)
        {
            CanvasSize = aCanvasSize;
            StandardDimensions = standardDimensions;
            ConstrainedAspectRatio = constrainedAspectRatio;
            CanvasMargins = canvasMargins;
            Padding = aPadding;
        }
    }
}
