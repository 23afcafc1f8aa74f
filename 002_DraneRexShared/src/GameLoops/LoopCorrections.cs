/*
 * Runs a timed grammar-correction game in which each sentence is a GroupCorrections sprite added
 * to the game layer, wired to answer events and timed by the HUD countdown. A correct passage
 * either moves straight on to the next sentence, keeping the finished group on screen above it, or
 * waits for the group's sprite sequence and then shows the Next or End button. Pressing Next fades
 * the visible groups out and moves each one into a pool when its fade finishes, and
 * CreateWordGroup reuses pooled groups. _currentSentenceIndex drives both the question data and
 * the placement, and every event subscription is removed before the groups are destroyed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DraneRex.Shared.Audio;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.TextToSpeech;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Shared.GameLoops
{
    /// <summary>
    /// Keeps at most two sentence groups in view: the active one and the one finished just before
    /// it, whose height sets where the next group is placed.
    /// </summary>
    public class LoopCorrections : GameLoop, IGameLoop
    {
        QuestionManagerGrammar questionManager;

        /// <summary>
        /// The clock is included so the HUD countdown runs, and its TIME_OUT event is handled by
        /// _OnCountDownTimeOut.
        /// </summary>
        protected override bool LoopIncludesClock { get => true; }
        GroupCorrections currentWordGroupCards;
        GroupCorrections lastWordGroupCards;

        /// <summary>
        /// Fetched from the question manager on every read, so it changes as soon as
        /// _currentSentenceIndex is incremented; callers check it for null.
        /// </summary>
        private QuestionModelGrammar currentQuestionData
        {
            get { return questionManager.GetQuestionDataByIndex(_currentSentenceIndex); }
        }

        int _currentSentenceIndex = 0;
        float _pad = 0;
        float _offsetY = 0;

        /// <summary>
        /// The first group is built and activated here, so sentence 0 is logged and the timer
        /// started during construction; IsBetweenQuestions stays true until ActivateWordGroup
        /// clears it.
        /// </summary>
        public LoopCorrections(UnitData data, QuestionManagerGrammar questionManager, CanvasConfig canvasConfig, NativeViewsOnCanvasDimensions nativeElements, bool IsShowGamplayTutorialAtStart) : base(data, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart)
        {
            IsBetweenQuestions = true;
            this.questionManager = questionManager;

            _pad = CanvasProps.Dims.PADDING_MAIN;

            hud.TIME_OUT += _OnCountDownTimeOut;

            currentWordGroupCards = CreateWordGroup();
            OnWordGroupCreated(currentWordGroupCards);
        }

        public static async Task<IQuestionManager> PreloadStaticDataAsync(UnitData unitData)
        {
            return await QuestionManagerGrammar.PreloadStaticDataAsync(unitData, preloadDataCount, bufferLoadDataCount, bufferMinSpareDataCount);
        }

        public override List<History> GetInGameHistory()
        {
            return HistoryViewModel.GetSessionSentenceHistoryList();
        }
        public override int GetTutorialUnitId()
        {
            return unitData.IsChallenge ? questionManager.GetQuestionDataByIndex(_currentSentenceIndex).UnitId : unitData.UnitId;
        }
        /// <summary>
        /// Groups move into WordGroupsInTransition while fading out and then into WordGroupsPooled
        /// once _AddToPooledList runs at the end of their fade sequence.
        /// </summary>
        List<GroupCorrections> WordGroupsPooled = new List<GroupCorrections>(1);
        List<GroupCorrections> WordGroupsInTransition = new List<GroupCorrections>(1);

        public GroupCorrections CreateWordGroup()
        {
            // With no previous group the offset is just the padding; otherwise it is the previous
            // group's sentence height plus padding plus line gap, e.g. height 60, padding 20, gap
            // 10 gives 90, placing the new sentence below the old one, 20% down the content area.
            _offsetY = lastWordGroupCards != null ? lastWordGroupCards.CorrectSentenceHeight() + _pad + CanvasProps.Dims.CORRECTIONS_LINE_GAP : _pad;
            var y = ContentTop + (ContentHeight * .2f) + _offsetY;
            var h = (ContentHeight - y);

            var args = new SprArgs { X = ContentLeft, Y = y, W = ContentWidth, H = h};
            // Reuses the first pooled group through Reset when one exists, otherwise builds a new
            // one; the last argument is true for every sentence after the first, or on any
            // sentence when the device is high spec.
            if (WordGroupsPooled.Count > 0)
            {
                currentWordGroupCards = WordGroupsPooled[0];
                currentWordGroupCards.Reset(CanvasProps, args, currentQuestionData, _currentSentenceIndex, ObjectUseMode.GAME, _currentSentenceIndex > 0 || ThisDevice.IsHighSpec);
                WordGroupsPooled.RemoveAt(0);
            }
            else
            {
                currentWordGroupCards = new GroupCorrections(CanvasProps, args, currentQuestionData, _currentSentenceIndex, ObjectUseMode.GAME, _currentSentenceIndex > 0 || ThisDevice.IsHighSpec);
            }
            gameLayer.AddChild(currentWordGroupCards);
            // Added hidden; ActivateWordGroup makes it visible only after its handlers are
            // attached and its data is loaded.
            currentWordGroupCards.IsVisible = false;
            return currentWordGroupCards;
        }

        protected virtual void OnWordGroupCreated(GroupCorrections wordGroup)
        {
            // History is logged only when question data exists and the level is not yet complete.
            if (currentQuestionData != null && !IsLevelComplete)
            {
                LogSentence(currentQuestionData.SentenceHistoryObject);
            }
            ActivateWordGroup(wordGroup);
        }

        protected void ActivateWordGroup(GroupCorrections wordGroup)
        {
            wordGroup.ActivateGroup();
            // Removing the handlers before adding them keeps a reused pooled group from raising
            // each event twice.
            wordGroup.IncorrectAnswer -= _OnIncorrectAnswer;
            wordGroup.CorrectPassage -= _OnCorrectAnswer;
            wordGroup.CorrectAnswer -= WordCorrect;

            wordGroup.IncorrectAnswer += _OnIncorrectAnswer;
            wordGroup.CorrectPassage += _OnCorrectAnswer;
            wordGroup.CorrectAnswer += WordCorrect;

            IsBetweenQuestions = false;

            // Each sentence gets a fresh countdown started from the reset value.
            hud.ResetTimer(1);
            hud.StartTimer();

            questionManager.LoadQuestionData(_currentSentenceIndex);
            wordGroup.IsVisible = true;
        }

        /// <summary>
        /// async void, so the caller cannot await it or see its exceptions. It pauses for the
        /// button when the sentence is the last in its batch, has an odd IndexInBatch, or the game
        /// is complete; e.g. in a batch of 5, indices 1, 3 and 4 pause, while 0 and 2 move on after
        /// a delay.
        /// </summary>
        async void _SentenceCorrectSequence(bool gameComplete)
        {
            _RemoveWordGroupListeners();

            if (currentQuestionData != null && currentWordGroupCards != null && ((currentQuestionData.IndexInBatch >= currentQuestionData.CountOfBatch - 1 || (currentQuestionData.IndexInBatch  % 2) == 1) || gameComplete))
            {
                if (lastWordGroupCards != null)
                {
                    currentWordGroupCards.CorrectSentenceHeight();
                    lastWordGroupCards.CorrectSentenceHeight();
                    lastWordGroupCards.CorrectSentenceHeight();
                    // The button only appears once this group's sprite sequence finishes, through
                    // _OnSequenceComplete.
                    currentWordGroupCards.SPRITE_SEQUENCE_COMPLETE += _OnSequenceComplete;
                }
                else
                {
                    currentWordGroupCards.SPRITE_SEQUENCE_COMPLETE += _OnSequenceComplete;
                }
            }
            else if (!gameComplete)
            {
                // The group is re-checked after the delay because Next or cleanup may have cleared
                // it meanwhile; if so, nothing advances.
                await Task.Delay(TimeSpan.FromMilliseconds(Durations.NEXT_QUESTION_WAIT_TIME));
                if (currentWordGroupCards != null)
                {
                    // The finished group becomes lastWordGroupCards, so CreateWordGroup places the
                    // next sentence below it.
                    lastWordGroupCards = currentWordGroupCards;
                    currentWordGroupCards = null;
                    _NextQuestion();
                }
            }
        }

        private void _OnSequenceComplete(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            // Self-unsubscribes so this group, once pooled and reused, does not trigger the end
            // check again.
            sender.SPRITE_SEQUENCE_COMPLETE -= _OnSequenceComplete;

            // Reaching the streak (or the debug bypass) ends the game and unloads objects;
            // otherwise the Next button is shown.
            if (_score >= unitData.StreakRequired || MainConfig.Debug.IsGameBypassed)
            {
                OnGameQuestionsComplete();
                UnloadBackgroundObjects();
            }
            else
                ActivateNextButton();
        }

        protected override void ActivateNextButton()
        {
            if (currentWordGroupCards != null)
            {
                // Puts the button twice the vertical padding below the group's box, but never
                // higher than the position that centres it vertically.
                buttonNext.Top = Math.Max(currentWordGroupCards.Y + currentWordGroupCards.BottomOfBox + (CanvasProps.Dims.PADDING_VERTICAL * 2), ContentCenterY - (buttonNext.H * .5f));
            }
            base.ActivateNextButton();
        }

        protected override void OnGameQuestionsComplete()
        {
            if (currentWordGroupCards != null)
            {
                buttonEndGame.Top = Math.Max(currentWordGroupCards.Y + currentWordGroupCards.BottomOfBox + (CanvasProps.Dims.PADDING_VERTICAL * 2), ContentCenterY - (buttonEndGame.H * .5f));
            }
            base.OnGameQuestionsComplete();
        }

        private void _AddToPooledList(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            // Runs when a group's fade-out sequence ends, deactivating it and moving it from the
            // transition list into the pool.
            sender.SPRITE_SEQUENCE_COMPLETE -= _AddToPooledList;
            var wordGroup = (GroupCorrections)sender;
            wordGroup.Deactivate();
            WordGroupsInTransition.Remove(wordGroup);
            WordGroupsPooled.Add(wordGroup);
        }

        public override void OnNextButton()
        {
            base.OnNextButton();
            TextToSpeechPlayer.Stop();
            // Once the streak is reached, Next leads to the completion path instead of another
            // sentence.
            if (_score >= unitData.StreakRequired || MainConfig.Debug.IsGameBypassed)
            {
                _OnNextButtonOnGameComplete();
                return;
            }
            var otherWordGroup = currentWordGroupCards;
            var wordGroup = lastWordGroupCards;

            // Both fields are cleared before _NextQuestion, so CreateWordGroup sees no previous
            // group and places the new sentence at the top offset.
            currentWordGroupCards = null;
            lastWordGroupCards = null;

            if (otherWordGroup != null)
            {
                otherWordGroup.FadeOutAndDestroy();
                WordGroupsInTransition.Add(otherWordGroup);
                otherWordGroup.SPRITE_SEQUENCE_COMPLETE += _AddToPooledList;
            }
            if (wordGroup != null){
                wordGroup.FadeOutAndDestroy();
                WordGroupsInTransition.Add(wordGroup);
                wordGroup.SPRITE_SEQUENCE_COMPLETE += _AddToPooledList;
            }
            _NextQuestion();
        }

        /// <summary>
        /// Both groups get their exit animation, but only the current group's destroy event
        /// finishes the transition; with no current group the transition finishes at once with
        /// stage as sender.
        /// </summary>
        protected override void StartEndTransition()
        {
            if (lastWordGroupCards != null)
            {
                lastWordGroupCards.MakeExitOnFinishedCorrectAndDestroy();
            }
            if (currentWordGroupCards != null)
            {
                currentWordGroupCards.MakeExitOnFinishedCorrectAndDestroy();
                currentWordGroupCards.SPRITE_READY_TO_BE_DESTROYED += OnEndTransitionFinished;
            }
            else
            {
                OnEndTransitionFinished(stage, new SpriteSequenceEventEventArgs());
            }
        }
        private void _NextQuestion()
        {
            // Incremented before CreateWordGroup because currentQuestionData and the new group's
            // data both read this index.
            _currentSentenceIndex++;
            currentWordGroupCards = CreateWordGroup();
            OnWordGroupCreated(currentWordGroupCards);
        }

        /// <summary>
        /// Attached to each group's per-word CorrectAnswer event; with an empty body, single
        /// correct words change nothing here.
        /// </summary>
        public void WordCorrect(ISprite sender)
        {
        }

        protected override void SetGameObjectsToUntouchedPositionOnDialogueTakeOver()
        {
            currentWordGroupCards?.SetToUntouchedPosition();
        }
        #region CustomListeners
        private void _OnCorrectAnswer(ISprite sender)
        {
            // Set first so that anything reacting to the answer already sees the loop as between
            // questions.
            IsBetweenQuestions = true;
            CorrectAnswer();

            AnyUserAnswer();

            // IsLevelComplete is read after CorrectAnswer has updated the score, so the final
            // correct sentence is passed in as complete.
            _SentenceCorrectSequence(IsLevelComplete);
        }
        public override void CorrectAnswer()
        {
            base.CorrectAnswer();
            // The final correct answer plays its own clip; earlier ones get a hit sound chosen
            // from the score against the streak.
            if (_score >= unitData.StreakRequired || MainConfig.Debug.IsGameBypassed)
            {
                AudioSFXPlayer.PlayAudio(SoundClip.LAST_CORRECT_ANSWER);
            }
            else
            {
                AudioSFXPlayer.PlayAudio(AudioHelper.GetCorrectHitSound(_score, unitData.StreakRequired));
            }
        }
        private void _OnCountDownTimeOut(object sender, EventArgs args)
        {
            // A timeout only counts as a wrong answer while a group is on screen.
            if (currentWordGroupCards != null)
            {
                IncorrectAnswer();
                AudioSFXPlayer.PlayAudio(SoundClip.DUD);
                currentWordGroupCards.OnCountDownTimeOut();
            }
        }
        public void _OnIncorrectAnswer(ISprite sender)
        {
            AnyUserAnswer();
            IncorrectAnswer();
            AudioSFXPlayer.PlayAudio(SoundClip.DUD);
        }
        #endregion
        public override void OnCountdownTimerEnabledChange()
        {
            // The countdown is enabled only while a group exists and an answer is still awaited.
            hud.OnCountdownTimerEnabledChange(currentWordGroupCards != null && !IsBetweenQuestions);
        }
        public void _ClearListeners()
        {
            hud.TIME_OUT -= _OnCountDownTimeOut;
            _RemoveWordGroupListeners();
        }
        /// <summary>
        /// Detaches from the current and last groups and from every pooled and transitioning group,
        /// so no group can call back into this loop after cleanup.
        /// </summary>
        private void _RemoveWordGroupListeners()
        {
            if (currentWordGroupCards != null)
            {
                currentWordGroupCards.IncorrectAnswer -= _OnIncorrectAnswer;
                currentWordGroupCards.CorrectPassage -= _OnCorrectAnswer;
                currentWordGroupCards.CorrectAnswer -= WordCorrect;
                currentWordGroupCards.SPRITE_SEQUENCE_COMPLETE -= _AddToPooledList;
                currentWordGroupCards.SPRITE_SEQUENCE_COMPLETE -= _OnSequenceComplete;
            }
            if (lastWordGroupCards != null)
            {
                lastWordGroupCards.IncorrectAnswer -= _OnIncorrectAnswer;
                lastWordGroupCards.CorrectPassage -= _OnCorrectAnswer;
                lastWordGroupCards.CorrectAnswer -= WordCorrect;
                lastWordGroupCards.SPRITE_SEQUENCE_COMPLETE -= _AddToPooledList;
                lastWordGroupCards.SPRITE_SEQUENCE_COMPLETE -= _OnSequenceComplete;
            }
            for(int i = 0; i < WordGroupsPooled.Count; i++)
            {
                var pooled = WordGroupsPooled[i];
                pooled.IncorrectAnswer -= _OnIncorrectAnswer;
                pooled.CorrectPassage -= _OnCorrectAnswer;
                pooled.CorrectAnswer -= WordCorrect;
                pooled.SPRITE_SEQUENCE_COMPLETE -= _AddToPooledList;
                pooled.SPRITE_SEQUENCE_COMPLETE -= _OnSequenceComplete;
            }
            for (int i = 0; i < WordGroupsInTransition.Count; i++)
            {
                var transition = WordGroupsInTransition[i];
                transition.IncorrectAnswer -= _OnIncorrectAnswer;
                transition.CorrectPassage -= _OnCorrectAnswer;
                transition.CorrectAnswer -= WordCorrect;
                transition.SPRITE_SEQUENCE_COMPLETE -= _AddToPooledList;
                transition.SPRITE_SEQUENCE_COMPLETE -= _OnSequenceComplete;
            }
        }
        /// <summary>
        /// Clears listeners and destroys only the pooled groups and the question manager here; the
        /// visible and fading groups are left to the end transition.
        /// </summary>
        protected override void UnloadBackgroundObjects()
        {
            _ClearListeners();
            GameObjectHelper.DestroySpriteList(WordGroupsPooled);
            questionManager?.Destroy();
            base.UnloadBackgroundObjects();
        }
        private void _DestroyAllGameObjects()
        {
            GameObjectHelper.DestroySpriteList(WordGroupsPooled);
            GameObjectHelper.DestroySpriteList(WordGroupsInTransition);
            // Nulls both fields afterwards so later calls such as Pause or the countdown handlers
            // skip the destroyed groups.
            currentWordGroupCards?.Destroy();
            lastWordGroupCards?.Destroy();
            currentWordGroupCards = null;
            lastWordGroupCards = null;
        }
        private void _CleanUpOnExit()
        {
            // Listeners are removed before the groups are destroyed so no event fires into a
            // half-torn-down loop.
            _ClearListeners();
            _DestroyAllGameObjects();
            questionManager.Destroy();
        }
        public override void Destroy()
        {
            _CleanUpOnExit();
            base.Destroy();
        }

        public override void Pause()
        {
            currentWordGroupCards?.Pause();
            base.Pause();
        }
    }
}
