using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DraneRex.Shared.TextToSpeech
{
    /// <summary>
    /// The platform speech engine, as returned by IResourceHelper.GetTextToSpeech().
    /// </summary>
    public interface ITextToSpeech : IDisposable
    {
        Task Init();
        Task<IEnumerable<CrossLocale>> GetInstalledLanguages();
        /// <summary>
        /// Null values leave the engine's own locale, pitch, rate or volume.
        /// </summary>
        Task Speak(string text, CrossLocale? crossLocale = null, float? pitch = null, float? speakRate = null, float? volume = null, CancellationToken cancelToken = default);
        bool IsPlaying { get; }
        bool IsUsingPreferredVoice { get; }
        bool IsInstalled { get; }
    }
}
