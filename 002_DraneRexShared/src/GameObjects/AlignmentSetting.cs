/*
 * Horizontal and vertical alignment options, each with two edges and CENTER.
 */
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;

namespace DraneRex.Shared.GameObjects
{
    public enum AlignmentHorizontal
    {
        LEFT,
        RIGHT,
        CENTER
    }

    public enum AlignmentVertical
    {
        TOP,
        BOTTOM,
        CENTER
    }
}
