using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Android.Speech.Tts;
using DraneRex.Shared.Config;
using DraneRex.Shared.TextToSpeech;
using Java.Util;
using AndroidTextToSpeech = Android.Speech.Tts.TextToSpeech;

namespace DraneRex.Droid.NativePlugins
{
    /// <summary>
    /// ITextToSpeech over Android's engine. Each Speak finishes when the engine reports the
    /// utterance done, or at once when it is cancelled. Pitch, rate and volume come on the app's
    /// 100-is-normal scale and are passed to Android as 1-is-normal.
    /// </summary>
    public class TextToSpeech : Java.Lang.Object, ITextToSpeech, AndroidTextToSpeech.IOnInitListener
    {
        /// <summary>
        /// The engine whose voices the app was made for.
        /// </summary>
        private const string PreferredEngine = "com.google.android.tts";

        private AndroidTextToSpeech textToSpeech;
        private TaskCompletionSource<bool> initSource;
        private TaskCompletionSource<bool> speakSource;
        private int lastUtteranceId = 0;

        public bool IsPlaying => speakSource != null && !speakSource.Task.IsCompleted;

        public bool IsUsingPreferredVoice => IsInstalled && textToSpeech.DefaultEngine == PreferredEngine
            && !MainConfig.Debug.MockPreferredTtsEngineNotInstalled;

        public bool IsInstalled { get; private set; }

        /// <summary>
        /// Completes when Android reports the engine ready or failed.
        /// </summary>
        public Task Init()
        {
            // Init runs off the main thread and OnInit on it, so OnInit waits until the engine is
            // assigned.
            lock (this)
            {
                initSource = new TaskCompletionSource<bool>();
                textToSpeech = new AndroidTextToSpeech(Android.App.Application.Context, this);
                return initSource.Task;
            }
        }

        public void OnInit(OperationResult status)
        {
            lock (this)
            {
                IsInstalled = status == OperationResult.Success && !MainConfig.Debug.MockTtsNotInstalled;
                if (IsInstalled)
                {
                    textToSpeech.SetOnUtteranceProgressListener(new UtteranceListener(this));
                }
                initSource.TrySetResult(IsInstalled);
            }
        }

        public Task<IEnumerable<CrossLocale>> GetInstalledLanguages()
        {
            IEnumerable<CrossLocale> locales = IsInstalled
                ? textToSpeech.AvailableLanguages.Select(l => new CrossLocale { Language = l.Language, Country = l.Country, DisplayName = l.DisplayName }).ToList()
                : new List<CrossLocale>();
            return Task.FromResult(locales);
        }

        public async Task Speak(string text, CrossLocale? crossLocale = null, float? pitch = null, float? speakRate = null, float? volume = null, CancellationToken cancelToken = default)
        {
            if (!IsInstalled)
            {
                return;
            }

            if (crossLocale != null)
            {
                textToSpeech.SetLanguage(new Locale(crossLocale.Value.Language, crossLocale.Value.Country));
            }
            if (pitch != null)
            {
                textToSpeech.SetPitch(pitch.Value / 100f);
            }
            if (speakRate != null)
            {
                textToSpeech.SetSpeechRate(speakRate.Value / 100f);
            }
            var parameters = new Bundle();
            if (volume != null)
            {
                parameters.PutFloat(AndroidTextToSpeech.Engine.KeyParamVolume, volume.Value / 100f);
            }

            var source = speakSource = new TaskCompletionSource<bool>();
            using (cancelToken.Register(() =>
            {
                textToSpeech?.Stop();
                source.TrySetResult(false);
            }))
            {
                textToSpeech.Speak(text, QueueMode.Flush, parameters, (++lastUtteranceId).ToString());
                await source.Task;
            }
        }

        protected override void Dispose(bool disposing)
        {
            textToSpeech?.Stop();
            textToSpeech?.Shutdown();
            textToSpeech = null;
            speakSource?.TrySetResult(false);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Android reports on its own thread; only the utterance last spoken completes the Speak
        /// that is waiting.
        /// </summary>
        private class UtteranceListener : UtteranceProgressListener
        {
            private readonly TextToSpeech owner;

            public UtteranceListener(TextToSpeech owner)
            {
                this.owner = owner;
            }

            public override void OnStart(string utteranceId)
            {
            }

            public override void OnDone(string utteranceId) => Complete(utteranceId);

            public override void OnError(string utteranceId) => Complete(utteranceId);

            private void Complete(string utteranceId)
            {
                if (utteranceId == owner.lastUtteranceId.ToString())
                {
                    owner.speakSource?.TrySetResult(true);
                }
            }
        }
    }
}
