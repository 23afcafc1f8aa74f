/*
 * Four picture editing modes with fixed integer values.
 */
namespace DraneRex.Shared.ImageEditing
{
    public enum PictureEditingMode
    {
        POSITION = 0,
        SCALE = 1,
        ROTATION = 2,
        TO_BACK = 3
    }
}
