/*
 * Adds a listen-first step to the sentence-link game. Each new word group has its word masks set
 * invisible and its sentence spoken by text-to-speech while a LISTEN label shows. The group is
 * activated only when speech of that same sentence completes, and _currentSentence is what links
 * the speech callback to the group on screen. After a pause, Resume speaks again and arms a stage
 * timer as a fallback, so the speech callback or the timer activates the group, whichever comes
 * first; either path removes both hooks and cancels the timers. A countdown timeout deactivates
 * the group and runs the listen step again.
 */
using Newtonsoft.Json.Linq;
using DraneRex.Shared.Audio;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Models;
using DraneRex.Shared.TextToSpeech;
using DraneRex.Shared.ViewModels;
using System;

namespace DraneRex.Shared.GameLoops
{
    public class LoopListening : LoopSentenceLink, IGameLoop
    {
        TextRenderedAsBitmap ListenText;
        /// <summary>
        /// Set by the first Resume that finds the LISTEN label still showing. Until then, a game
        /// that opens with the gameplay tutorial does not speak the sentence when a group is
        /// created.
        /// </summary>
        bool _hasResumed;
        private string _currentSentence = "init";

        public LoopListening(
            UnitData data,
            QuestionManagerGrammar questionManager,
            CanvasConfig canvasConfig,
            NativeViewsOnCanvasDimensions nativeElements,
            bool IsShowGamplayTutorialAtStart
        )
            : base(data, questionManager, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart)
        {
            // Created once, centred on the content area through the 0.5 anchors, and then shown or
            // hidden for each group through IsVisible.
            ListenText = new TextRenderedAsBitmap(new SprArgs
            {
                X = ContentCenterX,
                Y = ContentCenterY,
                AnchorX = 0.5f,
                AnchorY = 0.5f,
                W = 0,
                H = 0
            }, CanvasProps.Font.ListeningUnitListen, "LISTEN", true);
            guiLayer.AddChild(ListenText);
        }

        public override GroupWordLink CreateWordGroup()
        {
            // The base result is stored in currentWordGroupCards before the masks are changed and
            // the listen step reads it.
            currentWordGroupCards = base.CreateWordGroup();
            currentWordGroupCards.SentenceInBox.SetAllWordMasksVisible(false);
            this._ListenSequence(currentWordGroupCards);
            return currentWordGroupCards;
        }

        private void _ListenSequence(GroupWordLink currentWordGroupCards)
        {
            _currentSentence = currentWordGroupCards.SpokenTextValue;
            // Removing before adding keeps exactly one subscription, even when the sequence runs
            // again after a timeout. It is in place before speaking, which may end at once.
            TextToSpeechPlayer.UtteranceComplete -= TextToSpeechPlayer_UtteranceComplete;
            TextToSpeechPlayer.UtteranceComplete += TextToSpeechPlayer_UtteranceComplete;

            // When the tutorial shows at start, speech waits for Resume. The LISTEN label is shown
            // either way, which is what lets Resume detect the unfinished step.
            if (_hasResumed || IsShowGamplayTutorialAtStart == false)
            {
                currentWordGroupCards.SpeakCurrentSentence();
            }
            if (ListenText != null)
            {
                ListenText.IsVisible = true;
            }
        }

        protected override void OnWordGroupCreated(GroupWordLink wordGroup)
        {
            // In this loop the timer is reset with the passage's count of correct phrases.
            hud.ResetTimer(currentQuestionData.CountCorrectPhrases);
            if (!IsLevelComplete)
            {
                LogSentence(currentQuestionData.SentenceHistoryObject);
            }

        }

        /// <summary>
        /// Completions with no group, or with text other than _currentSentence, are ignored. A
        /// match removes this hook and the fallback timer before activating, so the group is
        /// activated only once.
        /// </summary>
        private void TextToSpeechPlayer_UtteranceComplete(string utterance)
        {
            if (this.currentWordGroupCards != null && utterance == _currentSentence)
            {
                TextToSpeechPlayer.UtteranceComplete -= TextToSpeechPlayer_UtteranceComplete;
                stage.TIMER_FIRED -= OnResumeTimerFallbackForTtsFailure;
                stage.CancelTimers();
                ActivateWordGroup(this.currentWordGroupCards);
                if (ListenText != null)
                {
                    ListenText.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Fallback for when no matching completion arrives before the timer set in Resume. It
        /// clears the same hooks as the speech path and activates the group if there is one.
        /// </summary>
        private void OnResumeTimerFallbackForTtsFailure(ISprite sender, SpriteSequenceEventEventArgs args)
        {
            TextToSpeechPlayer.UtteranceComplete -= TextToSpeechPlayer_UtteranceComplete;
            stage.TIMER_FIRED -= OnResumeTimerFallbackForTtsFailure;
            stage.CancelTimers();
            if (this.currentWordGroupCards != null)
            {
                ActivateWordGroup(currentWordGroupCards);
            }
            if (ListenText != null)
            {
                ListenText.IsVisible = false;
            }
        }

        /// <summary>
        /// Replays the sentence without changing the subscription. If the listen step is still
        /// waiting, this replay's completion can also activate the group, since its text matches.
        /// </summary>
        public override void OnListenButton()
        {
            TextToSpeechPlayer.Stop();
            currentWordGroupCards?.SpeakCurrentSentence();
        }

        public override void Resume()
        {
            // Acts only when the listen step had not finished before the pause, which shows as the
            // LISTEN label still being visible.
            if (ListenText != null && ListenText.IsVisible && currentWordGroupCards != null)
            {
                _hasResumed = true;
                currentWordGroupCards.SpeakCurrentSentence();
                _currentSentence = currentWordGroupCards.SpokenTextValue;
                TextToSpeechPlayer.UtteranceComplete -= TextToSpeechPlayer_UtteranceComplete;
                TextToSpeechPlayer.UtteranceComplete += TextToSpeechPlayer_UtteranceComplete;
                // Cancelling first leaves the new fallback timer as the only one pending on the
                // stage.
                stage.CancelTimers();
                stage.CreateTimer(new FrameTimerArgs { Duration = Durations.TIMER_LISTENING_TTS_ERROR_FALLBACK });
                stage.TIMER_FIRED -= OnResumeTimerFallbackForTtsFailure;
                stage.TIMER_FIRED += OnResumeTimerFallbackForTtsFailure;
            }
            base.Resume();
        }

        public override void Pause()
        {
            // Drops the speech, its hook and the fallback timer. Resume rebuilds them if the label
            // is still showing.
            TextToSpeechPlayer.UtteranceComplete -= TextToSpeechPlayer_UtteranceComplete;
            TextToSpeechPlayer.Stop();
            stage.CancelTimers();
            stage.TIMER_FIRED -= OnResumeTimerFallbackForTtsFailure;
            base.Pause();
        }

        protected override void _OnCountDownTimeOut(object sender, EventArgs args)
        {
            // The base handler runs first. The group is then deactivated and the sentence played
            // again before answering can resume.
            base._OnCountDownTimeOut(sender, args);
            if (currentWordGroupCards != null)
            {
                DeActivateWordGroup(currentWordGroupCards);
                this._ListenSequence(currentWordGroupCards);
            }
        }

        public override void Destroy()
        {
            TextToSpeechPlayer.UtteranceComplete -= TextToSpeechPlayer_UtteranceComplete;
            TextToSpeechPlayer.Stop();
            stage.TIMER_FIRED -= OnResumeTimerFallbackForTtsFailure;
            stage.CancelTimers();
            base.Destroy();
        }
    }

}
