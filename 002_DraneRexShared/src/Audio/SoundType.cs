namespace DraneRex.Shared.Audio
{
    /// <summary>
    /// Playback priorities passed to IAudioSFXAdapter; a jingle wins over an effect.
    /// </summary>
    public static class SoundType
    {
        public const int SFX = 1;
        public const int JINGLE = 2;
    }
}
