/*
 * Contract for opening the app's own and accessibility settings.
 */
using DraneRex.Shared.Config;

namespace DraneRex.Shared.Interfaces
{
    public interface IAppSettingsHelper
    {
        void OpenAppSettings();
        void OpenAccessibilitySettings();
    }
}
