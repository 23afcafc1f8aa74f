namespace DraneRex.Shared.GFXSprites
{
    /// <summary>
    /// Construction values of a sprite, applied by Sprite.SetValues. The nullable edges are applied
    /// only when set, and override X/Y. ScaleX and ScaleY follow Scale unless set themselves.
    /// </summary>
    public class SprArgs
    {
        public float X;
        public float Y;
        public float W;
        public float H;
        public float AnchorX;
        public float AnchorY;
        public float ScaleAnchorX = 0.5f;
        public float ScaleAnchorY = 0.5f;
        public float Radius;
        public float Rotation;
        public float Alpha = 1f;
        public float Brightness = 1f;
        public float Scale = 1f;
        public bool IsVisible = true;

        public float? Left;
        public float? Right;
        public float? Top;
        public float? Bottom;
        public float? CenterX;
        public float? CenterY;

        private float? _scaleX;
        private float? _scaleY;

        public float ScaleX
        {
            get => _scaleX ?? Scale;
            set => _scaleX = value;
        }

        public float ScaleY
        {
            get => _scaleY ?? Scale;
            set => _scaleY = value;
        }
    }
}
