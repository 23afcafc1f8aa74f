/*
 * Enumerations for release versus debug builds, font categories, and paid versus in-app-billing
 * distribution.
 */
namespace DraneRex.Shared.Config
{
    public enum DebugTypeEnum
    {
        RELEASE,
        DEBUG
    }

    public enum FontTypeEnum
    {
        GAME,
        DEFAULT,
        TRANSLATION,
        TITLES,
        VIBE,
    }

    public enum PaidTypeEnum
    {
        PAID,
        IAB     //In-app billing
    }
}
