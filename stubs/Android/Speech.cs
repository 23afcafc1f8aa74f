// Stand-in for Android.Speech.Tts (the phone's text-to-speech engine) and Java.Util.Locale. No voice
// is rebuilt: the engine is the Google one with British and American English installed; it reports
// itself ready on the main thread's next turn, as Android does; each utterance is printed as one line
// ("speak: <text>") and then reported started and done from another thread, as Android's binder
// thread does.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Java.Util;

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public string Language { get; }
        public string Country { get; }
        public string DisplayName => $"{Language} ({Country})";
    }
}

namespace Android.Speech.Tts
{
    public enum OperationResult
    {
        Success = 0,
    }

    public enum QueueMode
    {
        Flush = 0,
    }

    public enum LanguageAvailableResult
    {
        CountryAvailable = 1,
    }

    public abstract class UtteranceProgressListener : Java.Lang.Object
    {
        public abstract void OnStart(string utteranceId);
        public abstract void OnDone(string utteranceId);
        public abstract void OnError(string utteranceId);
    }

    public class TextToSpeech : Java.Lang.Object
    {
        UtteranceProgressListener progressListener;

        public TextToSpeech(Context context, IOnInitListener listener)
        {
            AndroidHost.Post(() => listener.OnInit(OperationResult.Success));
        }

        public string DefaultEngine => "com.google.android.tts";

        public ICollection<Locale> AvailableLanguages { get; } = new List<Locale> { new Locale("en", "GB"), new Locale("en", "US") };

        public LanguageAvailableResult SetLanguage(Locale loc) => LanguageAvailableResult.CountryAvailable;

        public OperationResult SetPitch(float pitch) => OperationResult.Success;

        public OperationResult SetSpeechRate(float speechRate) => OperationResult.Success;

        public OperationResult SetOnUtteranceProgressListener(UtteranceProgressListener listener)
        {
            progressListener = listener;
            return OperationResult.Success;
        }

        public OperationResult Speak(string text, QueueMode queueMode, Bundle @params, string utteranceId)
        {
            Console.WriteLine($"speak: {text}");
            var listener = progressListener;
            Task.Run(() =>
            {
                listener?.OnStart(utteranceId);
                listener?.OnDone(utteranceId);
            });
            return OperationResult.Success;
        }

        public OperationResult Stop() => OperationResult.Success;

        public void Shutdown() => progressListener = null;

        public interface IOnInitListener
        {
            void OnInit(OperationResult status);
        }

        public static class Engine
        {
            public const string ActionInstallTtsData = "android.speech.tts.engine.INSTALL_TTS_DATA";
            public const string KeyParamVolume = "volume";
        }
    }
}
