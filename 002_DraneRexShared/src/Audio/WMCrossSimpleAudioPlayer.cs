/*
 * Gets an audio player from the device's resource helper, and builds a NotImplementedException
 * whose message points callers to the platform-specific package.
 */
using System;
using DraneRex.Shared.Interfaces;

namespace DraneRex.Shared.Audio
{
    class WMCrossSimpleAudioPlayer
    {
        /// <summary>
        /// Each call goes to ThisDevice.ResourceHelper for its player.
        /// </summary>
        public static ISimpleAudioPlayer CreateSimpleAudioPlayer()
        {
            return ThisDevice.ResourceHelper.GetAudioPlayer();
        }

        /// <summary>
        /// Returns the exception instead of throwing it, so the caller throws it.
        /// </summary>
        internal static Exception NotImplementedInReferenceAssembly()
        {
            return new NotImplementedException(
                "This functionality is not implemented in the .NET standard version of this assembly. Reference the " +
                "NuGet package from your platform-specific (head) application project in order to reference the platform-specific implementation.");
        }
    }
}
