using System.Threading.Tasks;

namespace DraneRex.Shared.Audio
{
    /// <summary>
    /// Platform-specific sound effects player; clips are identified by SoundClip, not by file name.
    /// </summary>
    public interface IAudioSFXAdapter
    {
        /// <summary>
        /// Raised when a clip has finished loading.
        /// </summary>
        event System.EventHandler SOUND_LOADED;

        void Dispose();

        /// <summary>
        /// Load audio clip from file
        /// </summary>
        /// <param name="clipName">Name of the clip for future reference</param>
        /// <param name="fileName">Name of the file to load clip from</param>
        /// <param name="priority">Priority of play for clip.  Higher priorities are always played above lower priorities</param>
        Task<bool> LoadSound(SoundClip clipName, string fileName, int priority);

        /// <summary>
        /// Plays specified clip at given priority.  If returns false check the debug
        /// output log for error messages.
        /// </summary>
        /// <param name="clipName">Name of the clip to play</param>
        /// <param name="priority">Priority to play at.  Pending plays with less priority will be stopped to make room</param>
        bool Play(SoundClip clipName, int priority);

        void StopAllSounds();

        void UnloadSounds();
    }

    /// <summary>
    /// Clip identifiers; each must be loaded with LoadSound before Play.
    /// </summary>
    public enum SoundClip
    {
        /// <summary>
        /// Numbered variants of the same kind of effect.
        /// </summary>
        CORRECT_HIT_1,
        CORRECT_HIT_2,
        CORRECT_HIT_3,
        CORRECT_HIT_4,
        CORRECT_HIT_5,
        CORRECT_HIT_6,
        CORRECT_HIT_7,
        CORRECT_HIT_8,
        LAST_CORRECT_ANSWER,
        DUD,
        JINGLE_UNIT_COMPLETE,
        JINGLE_UNIT_COMPLETE_WITH_TROPHY,
        JINGLE_CHAPTER_COMPLETE,
        JINGLE_COURSE_COMPLETE,
        JINGLE_APP_COMPLETE,
        STAMP_1,
        STAMP_2,
        STAMP_3,
        WALL_BOUNCE_1,
        WALL_BOUNCE_2,
        LEVEL_COMPLETE_TROPHY,
    }

    /// <summary>
    /// Groups of clips, from all clips down to those tied to one unit, chapter, course or the whole
    /// app.
    /// </summary>
    public enum SoundSet
    {
        ALL,
        UNIT,
        CHAPTER,
        COURSE,
        APP,
    }
}
