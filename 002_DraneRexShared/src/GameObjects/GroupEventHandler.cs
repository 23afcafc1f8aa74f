using SkiaSharp;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Interfaces;

namespace DraneRex.Shared.GameObjects
{
    /// <summary>
    /// Delegate for callbacks that receive only the sprite that raised them.
    /// </summary>
    public delegate void GroupEventHandler(ISprite sender);
}
