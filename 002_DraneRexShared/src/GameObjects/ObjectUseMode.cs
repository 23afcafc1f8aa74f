/*
 * Distinguishes objects used in GAME mode from TUTORIAL mode.
 */
namespace DraneRex.Shared.GameObjects
{
    public enum ObjectUseMode
    {
        GAME = 0,
        TUTORIAL = 1
    }
}
