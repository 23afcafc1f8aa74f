using SkiaSharp;
using System.Linq;

namespace DraneRex.Shared.GameConfig
{
    /// <summary>
    /// Defines the game mode
    /// </summary>
    /// <remarks>
    /// This value is tacked against device progress and determines certain game behaviours,
    /// in learn mode the user can move back a level. In learn mode they also get more feedback 
    /// on errors, audio feedback etc.
    /// 
    /// The mode is changed in the Settings scene, but the setting is derived from the current
    /// active device in the MainMenuScene. The mode is defaulted when the user signs in 
    /// and upon the creation of a new device. The mode can then be set specifically for the current 
    /// device thereafter.
    /// </remarks> 
    public enum GameMode
    {
        /// <summary>
        /// Stricter mode with less feedback than LEARN.
        /// </summary>
        CHALLENGE,
        LEARN
    }
}
