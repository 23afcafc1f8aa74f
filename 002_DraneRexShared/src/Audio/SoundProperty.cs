/*
 * Pairs a sound file name with a priority; AudioSFXPlayer passes both to the player when loading,
 * and passes the priority again when playing.
 */
using DraneRex.Shared.Interfaces;

namespace DraneRex.Shared.Audio
{
    public class SoundProperty
    {
        public string FileName;
        public int Priority;

        public SoundProperty(string fileName, int priority)
        {
            FileName = fileName;
            Priority = priority;
        }
    }
}
