using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DraneRex.Shared.Config;
using DraneRex.Shared.Interfaces;
using static DraneRex.Shared.Interfaces.ThisDevice;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Shared.TextToSpeech
{
    /// <summary>
    /// Static wrapper around the platform speech engine that speaks queued sentences one at a time;
    /// Init must finish before Speak or IsTTSLocaleSupported is called, as both read the installed
    /// locale list.
    /// </summary>
    public static class TextToSpeechPlayer
    {
        public delegate void TtsSpeechEventHandler(string utterance);

        public static event TtsSpeechEventHandler UtteranceComplete;

        /// <summary>
        /// Reports false rather than throwing while no engine exists, such as before Init or after
        /// suspension.
        /// </summary>
        public static bool IsPlaying => nativeTextToSpeechInstance?.IsPlaying ?? false;

        public static bool IsUsingPreferredVoice => nativeTextToSpeechInstance?.IsUsingPreferredVoice ?? false;

        public static bool IsInstalled => nativeTextToSpeechInstance?.IsInstalled ?? false;

        private static ITextToSpeech nativeTextToSpeechInstance;

        // Queue of utterances waiting to be spoken
        private static List<(string utterance, CrossLocale? ttsLocale, bool questionIntonationPitchShift)>
            utteranceQueue = new List<(string utterance,
                CrossLocale? localeString, bool questionIntonationPitchShift)>(3);

        private static object _queueLock = new object();
        private static float questionIntonationPitchShiftAmount = 0.1f;
        private static bool _stopped = false;
        private static bool _queueRunning = false;
        private static CancellationTokenSource cancellationSource;

        /// <summary>
        /// Holds only en-US and en-GB voices after Init, so any other country code is treated as
        /// not installed.
        /// </summary>
        private static IEnumerable<CrossLocale> _installedTtsLocales;

        private const string speechStringUS = "American English";
        private const string speechStringGB = "British English";
        private const string speechStringIsNotInstalled = " is not installed.";
        
        public static async Task<bool> Init()
        {
            nativeTextToSpeechInstance = ResourceHelper.GetTextToSpeech();

            await nativeTextToSpeechInstance.Init();

            _installedTtsLocales = await nativeTextToSpeechInstance.GetInstalledLanguages();

            // The filter is deferred and re-runs over the engine's list on every lookup.
            _installedTtsLocales = _installedTtsLocales.Where(x =>
                x.Language == "en" && (x.Country == "US" || x.Country == "GB"));

            return await Task.FromResult(true);
        }

        /// <summary>
        /// Say the words using preferred locale with default voice and speed 
        /// </summary>
        /// <param name="utterance"></param>
        public static void Speak(string utterance,
            bool questionIntonationPitchShift = false)
        {
            Speak(utterance, AppDataViewModel.GetStringSetting(AppOptionEnum.StrSelectedTTSLocale), questionIntonationPitchShift);
        }

        /// <summary>
        /// Say the words using specified locale and preferred voice and speed.
        /// </summary>
        /// <param name="utterance"></param>
        /// <param name="localeString">e.g. "US" or "GB", or "AU" etc</param>
        public static void Speak(string utterance, string localeString,
            bool questionIntonationPitchShift = false)
        {
            // Speech is dropped, not queued, when disabled by debug config or user setting, or
            // when the text is null.
            if (MainConfig.Debug.IsTTSDisabled || utterance == null ||
                AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled) == false)
            {
                return;
            }

            CrossLocale? ttsLocale = _GetCrossLocale(localeString);

            // An unknown or uninstalled locale falls back to the user's chosen locale, which may
            // also be missing and leave the locale null.
            if (ttsLocale == null)
            {
                ttsLocale = _GetCrossLocale(AppDataViewModel.GetStringSetting(AppOptionEnum.StrSelectedTTSLocale));
            }


            bool needsQueueLaunch = false;

            lock (_queueLock)
            {
                utteranceQueue.Add((utterance, ttsLocale, questionIntonationPitchShift));

                // Only a call made while no loop is running starts one; later calls just
                // append, and the running loop drains them in order.
                if (!_queueRunning)
                {
                    _queueRunning = true;
                    needsQueueLaunch = true;
                }
            }

            if (needsQueueLaunch)
            {
                // Runs on a background task so the caller never waits for speech to finish.
                Task.Run(() => _LaunchQueue());
            }
        }

        public static bool IsTTSLocaleSupported(string locale)
        {
            if (_GetCrossLocale(locale) == null)
            {
                return false;
            }


            return true;
        }

        private static CrossLocale? _GetCrossLocale(string locale)
        {
            // CrossLocale is a struct, so no match yields a default value with a null Language
            // instead of null; that is the test below.
            CrossLocale foundLocale = _installedTtsLocales.FirstOrDefault(a => a.Country == locale && a.Language == "en");

            if (foundLocale.Language != null)
            {
                return foundLocale;
            }


            return null;
        }

        private static async Task _LaunchQueue()
        {
            bool hasUtterances;
            lock (_queueLock)
            {
                hasUtterances = utteranceQueue.Count > 0;
                _queueRunning = hasUtterances;
            }

            // Clears a previous Stop so a new queue can play after it.
            _stopped = false;
            // The loop ends when the queue empties, Stop is called, the engine is disposed or
            // speech is turned off in settings.
            while (nativeTextToSpeechInstance != null && !_stopped && hasUtterances &&
                   AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled))
            {
                (string utterance, CrossLocale? ttsLocale, bool questionIntonationPitchShift) utteranceSet;
                lock (_queueLock)
                {
                    utteranceSet = utteranceQueue[0];
                }

                // The cleaned text is spoken, but the completion event reports the text as queued
                // so listeners can match it.
                string utterance = TextToSpeechExceptions.FixIssuesWithTtsEngine(utteranceSet.utterance);

                CrossLocale? ttsLocale = utteranceSet.ttsLocale;
                var localePitchShift = utteranceSet.questionIntonationPitchShift ? questionIntonationPitchShiftAmount : 0;

                // The entry is removed before speaking; a Speak call during playback sees the
                // loop still running and does not start a second loop.
                lock (_queueLock)
                {
                    utteranceQueue.RemoveAt(0);
                }

                // Pitch, rate and volume are read per sentence, so settings changes apply from the
                // next one; a question adds 0.1 to pitch, e.g. setting 1 becomes 1.1.
                float pitch = localePitchShift +
                              AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntTextToSpeechPitch);
                float rate = AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntTextToSpeechRate);
                float volume = AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntTextToSpeechVolume);

                // A fresh token per sentence lets Stop cancel only the one being spoken.
                cancellationSource = new CancellationTokenSource();
                var token = cancellationSource.Token;

                await nativeTextToSpeechInstance.Speak(
                    utterance,
                    ttsLocale,
                    pitch,
                    rate,
                    volume,
                    token);

                // Stop ended this loop and let the next Speak start a new one.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                // No completion event is raised for a sentence cut off by Stop.
                if (_stopped == false)
                {
                    UtteranceComplete?.Invoke(utteranceSet.utterance);
                }

                lock (_queueLock)
                {
                    hasUtterances = utteranceQueue.Count > 0;
                    _queueRunning = hasUtterances;
                }

                await Task.FromResult(hasUtterances);
            }

            if (hasUtterances)
            {
                lock (_queueLock)
                {
                    _queueRunning = false;
                }
            }

            await Task.FromResult(hasUtterances);
        }

        /// <summary>
        /// Say nothing.  When using TTS for the first time, if no speak command is issued
        /// before showing the seek bar, then the seek bar will need to be dragged to the required
        /// position before changes in progress will be seen.
        /// See: https://xamarinhelp.com/uislider-initial-appearance/#comment-4535736260
        /// and this doc that says may be a bug: https://developer.android.com/guide/topics/media/mediaplayer#;
        /// which means the seek bar will wait until the media from the first position is retrieved
        /// Either way, doesn't hurt to speak ' ' on first TextToSpeech use which warms up TTS.
        /// </summary>
        /// <returns></returns>
        private static async Task SpeakSilent()
        {
            if (nativeTextToSpeechInstance != null)
            {
                await nativeTextToSpeechInstance.Speak(" ", null, null, null, null, new CancellationToken());
            }

            await Task.FromResult(true);
        }


        /// <summary>
        /// Clear the utterance queue and reset everything.  The speaking should stop with the next utterance.
        /// </summary>
        public static void Stop()
        {
            // Set before clearing so the loop exits after the current sentence rather than picking
            // up new work.
            _stopped = true;
            lock (_queueLock)
            {
                utteranceQueue.Clear();
                _queueRunning = false;
            }

            cancellationSource?.Cancel();
        }

        /// <summary>
        /// Releases the engine entirely; OnApplicationResumed must run Init again before speech
        /// works.
        /// </summary>
        public static void OnApplicationSuspended()
        {
            Stop();
            cancellationSource?.Cancel();
            cancellationSource?.Dispose();
            cancellationSource = null;
            _DisposeTTSInstance();
        }

        public static async Task<bool> OnApplicationResumed()
        {
            await Task.Run(() => Init());
            // Queues a single space so the first real sentence after resuming does not pay the
            // engine start-up cost.
            Speak(" "); // Pre-warm TTS engine
            return await Task.FromResult(true);
        }


        public static string GetTTSLocaleNameSpokenString()
        {
            // Any saved locale other than US is announced as British English.
            string localeSpokenString =
                AppDataViewModel.GetStringSetting(AppOptionEnum.StrSelectedTTSLocale) ==
                EnglishDialect.US.ToString()
                    ? speechStringUS
                    : speechStringGB;

            if (!IsTTSLocaleSupported(AppDataViewModel.GetStringSetting(AppOptionEnum.StrSelectedTTSLocale)))
            {
                localeSpokenString += speechStringIsNotInstalled;
            }

            return localeSpokenString;
        }

        private static void _DisposeTTSInstance()
        {
            if (nativeTextToSpeechInstance != null)
            {
                nativeTextToSpeechInstance.Dispose();
                nativeTextToSpeechInstance = null;
            }
        }
    }
}
