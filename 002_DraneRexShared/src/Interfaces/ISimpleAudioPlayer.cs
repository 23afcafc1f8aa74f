using System;

namespace DraneRex.Shared.Interfaces
{
    /// <summary>
    /// Interface for SimpleAudioPlayer
    /// </summary>
    public interface ISimpleAudioPlayer : IDisposable
    {
        /// <summary>
        /// Raised when a clip finishes. The player is IDisposable, so whoever obtains one should
        /// detach handlers and Dispose it when done. Load must return true before Play, Pause, Stop
        /// or Seek have a clip to act on, and Duration, CurrentPosition and Seek all use seconds.
        /// </summary>
        event EventHandler PlaybackEnded;

        /// <summary>
        /// Length of the current sound in seconds.
        /// </summary>
        double Duration { get; }

        /// <summary>
        /// Current position in seconds.
        /// </summary>
        double CurrentPosition { get; }

        /// <summary>
        /// Playback Volume (1 is 100%).
        /// </summary>
        double Volume { get; set; }

        /// <summary>
        /// Stereo Balance from -1 (left) till 1 (right).
        /// 0 is Balanced Stereo.
        /// </summary>
        double Balance { get; set; }

        /// <summary>
        /// Returns if the clip is currently playing.
        /// </summary>
        bool IsPlaying { get; }

        /// <summary>
        /// Set to true to loop the clip after playback
        /// </summary>
        bool Loop { get; set; }

        /// <summary>
        /// Turn On/Off Speed and Pause capability
        /// </summary>
        bool CanSeek { get; }

        /// <summary>
        /// Initializes the player with a file (ex. myfile or myfile.mp3, myfile.wav)
        /// </summary>
        /// <param name="fileName">File name</param>
        /// <returns>whether the player is loaded</returns>
        bool Load(string fileName);

        /// <summary>
        /// Plays the sound from the current position
        /// </summary>
        void Play();

        /// <summary>
        /// Pauses playing
        /// </summary>
        void Pause();

        /// <summary>
        /// Stops playing and seeks the of the clip to the beginning.
        /// </summary>
        void Stop();

        /// <summary>
        /// Seeks the current position on the playing clip.
        /// </summary>
        /// <param name="position">Position in seconds</param>
        void Seek(double position);
    }
}
