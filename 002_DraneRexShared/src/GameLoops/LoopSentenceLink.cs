/*
 * Runs a sentence-linking round in which each question is shown as a GroupWordLink sprite group
 * inside the content area, with a countdown clock and stage touches forwarded to the group. When a
 * sentence is completed, either the group slides up under the previous one and the loop waits for
 * the next button, or after a delay the finished group becomes lastWordGroupCards and a new group
 * is created below it. Groups that finish fading out go into a pool that CreateWordGroup reuses.
 * The answer, next-button and teardown paths all clear and reassign currentWordGroupCards and
 * lastWordGroupCards, so handlers null-check them before use.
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
    public class LoopSentenceLink : GameLoop, IGameLoop
    {
        /// <summary>
        /// When true, the constructor starts a repeating stage timer (Repeat = -1) that keeps
        /// advancing to a new sentence without any answers.
        /// </summary>
        private bool cycleTest = false;

        protected QuestionManagerGrammar questionManager;

        /// <summary>
        /// The group the player is answering now. It is null between the end of one sentence and
        /// the creation of the next.
        /// </summary>
        protected GroupWordLink currentWordGroupCards; 

        /// <summary>
        /// The completed group still shown above the current one. CreateWordGroup places the next
        /// group below it, using its height as the offset.
        /// </summary>
        private GroupWordLink lastWordGroupCards;

        /// <summary>
        /// Index of the current question in questionManager. _NextQuestion and CycleTestTimerFired
        /// increment it, and currentQuestionData reads from it.
        /// </summary>
        protected int _currentSentenceIndex;
        protected float _pad;
        private float _offsetY;

        protected override bool LoopIncludesClock { get { return true; } }

        /// <summary>
        /// Looked up on every access, so after _currentSentenceIndex changes it returns the new
        /// question's data.
        /// </summary>
        protected QuestionModelGrammar currentQuestionData { get { return questionManager.GetQuestionDataByIndex(_currentSentenceIndex); } }

        /// <summary>
        /// Finished groups waiting to be reused; CreateWordGroup takes index 0 first.
        /// </summary>
        private readonly List<GroupWordLink> WordGroupsPooled = new List<GroupWordLink>(1);
        /// <summary>
        /// Groups that are fading out. _AddToPooledList moves them to the pool when their sequence
        /// completes.
        /// </summary>
        private readonly List<GroupWordLink> WordGroupsInTransition = new List<GroupWordLink>(1);

        public LoopSentenceLink(UnitData data, QuestionManagerGrammar questionManager, CanvasConfig canvasConfig, NativeViewsOnCanvasDimensions nativeElements, bool IsShowGamplayTutorialAtStart) : base(data, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart)
        {
            // Stays true until ActivateWordGroup clears it, so the clock is not treated as running
            // before the first group is active.
            IsBetweenQuestions = true;
            this.questionManager = questionManager;
            _pad = CanvasProps.Dims.PADDING_MAIN;
            hud.TIME_OUT += _OnCountDownTimeOut;
            // The first group is built and activated right away, with no previous group, so it
            // starts at ContentTop.
            currentWordGroupCards = CreateWordGroup();
            OnWordGroupCreated(currentWordGroupCards);
            _AddLineLinkListeners(true);
            if (cycleTest)
            {
                stage.CreateTimer(new FrameTimerArgs
                {
                    Repeat = -1,
                    Duration = 500
                });
                stage.TIMER_FIRED += CycleTestTimerFired;
            }
        }

        private void CycleTestTimerFired(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            currentWordGroupCards?.Deactivate();
            currentWordGroupCards = null;
            _currentSentenceIndex++;
            currentWordGroupCards = CreateWordGroup();
            OnWordGroupCreated(currentWordGroupCards);
        }

        /// <summary>
        /// Passes the preload, buffer and spare counts from the base loop to the grammar question
        /// manager.
        /// </summary>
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
            // Challenge units take the tutorial id from the current question's own unit; other
            // units use the unit being played.
            return unitData.IsChallenge ? questionManager.GetQuestionDataByIndex(_currentSentenceIndex).UnitId : unitData.UnitId;
        }

        public virtual GroupWordLink CreateWordGroup()
        {
            // Offsets the new group below the last one. For example, if the last group reports a
            // height of 120 and _pad is 16, the new group starts at ContentTop + 136 and its
            // height is ContentHeight − 136. With no last group the offset is 0.
            _offsetY = lastWordGroupCards != null ? lastWordGroupCards.CorrectSentenceHeight() + _pad : 0f;
            var sprArgs = new SprArgs
            {
                X = ContentLeft,
                Y = ContentTop + _offsetY,
                W = ContentWidth,
                H = ContentHeight - _offsetY
            };
            // A pooled group is reset with the new bounds and question and then removed from the
            // pool, so it cannot be handed out twice.
            if (WordGroupsPooled.Count > 0)
            {
                currentWordGroupCards = WordGroupsPooled[0];
                currentWordGroupCards.Reset(CanvasProps, sprArgs, currentQuestionData, _currentSentenceIndex, ObjectUseMode.GAME);
                WordGroupsPooled.RemoveAt(0);
            }
            else
            {
                currentWordGroupCards = new GroupWordLink(CanvasProps, sprArgs, currentQuestionData, _currentSentenceIndex, ObjectUseMode.GAME);
            }
            
            // Added hidden; ActivateWordGroup makes it visible once handlers and the timer are
            // set.
            gameLayer.AddChild(currentWordGroupCards);
            currentWordGroupCards.IsVisible = false;
            return currentWordGroupCards;
        }

        protected virtual void OnWordGroupCreated(GroupWordLink wordGroup)
        {
            // No sentence is logged to history after the level is complete.
            if (!IsLevelComplete)
            {
                LogSentence(currentQuestionData.SentenceHistoryObject);
            }
            ActivateWordGroup(wordGroup);
        }

        protected void ActivateWordGroup(GroupWordLink wordGroup)
        {
            wordGroup.ActivateGroup();
            // Handlers are removed before they are added, so a reused group that still holds
            // subscriptions ends up with exactly one of each.
            wordGroup.IncorrectAnswer -= _OnIncorrectAnswer;
            wordGroup.CorrectSentence -= _OnCorrectAnswer;
            wordGroup.CorrectAnswer -= WordCorrect;
            wordGroup.IncorrectAnswer += _OnIncorrectAnswer;
            wordGroup.CorrectSentence += _OnCorrectAnswer;
            wordGroup.CorrectAnswer += WordCorrect;
            IsBetweenQuestions = false;
            // The timer is reset using the question's CountCorrectPhrases and then started.
            hud.ResetTimer(currentQuestionData.CountCorrectPhrases);
            hud.StartTimer();
            questionManager.LoadQuestionData(_currentSentenceIndex);
            wordGroup.IsVisible = true;
            // The argument is true on high-spec devices, in listening units, or for any sentence
            // after the first.
            wordGroup.MakeOptionCardsAppear(ThisDevice.IsHighSpec || unitData.IsListening || _currentSentenceIndex > 0);
        }

        /// <summary>
        /// Removes this loop's answer handlers, stops the hud timer and hides the group.
        /// </summary>
        protected void DeActivateWordGroup(GroupWordLink wordGroup)
        {
            wordGroup.ActivateGroup();
            wordGroup.IncorrectAnswer -= _OnIncorrectAnswer;
            wordGroup.CorrectSentence -= _OnCorrectAnswer;
            wordGroup.CorrectAnswer -= WordCorrect;
            IsBetweenQuestions = false;
            hud.StopTimer();
            wordGroup.IsVisible = false;
        }

        private void _BackgroundTouched(ISprite stage, SpriteTouchedEventArgs e)
        {
            // Touches are ignored unless a current group exists and its line linking is active.
            if (currentWordGroupCards == null || !currentWordGroupCards.IsLineLinkActive)
            {
                return;
            }
            // Touch down and touch move both update the finger position; touch up ends the drag.
            switch (e.EventType)
            {
                case SpriteTouchedEventType.TOUCH_DOWN:
                    currentWordGroupCards.SetFingerCoordinates(e.X, e.Y);
                    break;
                case SpriteTouchedEventType.TOUCH_MOVED:
                    currentWordGroupCards.SetFingerCoordinates(e.X, e.Y);
                    break;
                case SpriteTouchedEventType.TOUCH_UP:
                    currentWordGroupCards.FingerUp();
                    break;
            }
        }

        /// <summary>
        /// Takes the slide-up path when the question is the last of its batch, when its
        /// IndexInBatch is odd, or when the game is complete. With CountOfBatch 4, indices 1 and 3
        /// slide up, while 0 and 2 wait and then place the next sentence below. Because the method
        /// is async void, its caller continues at the first await.
        /// </summary>
        private async void _SentenceCorrectSequence(bool gameComplete)
        {
            this._RemoveWordGroupListeners();
            if (this.currentQuestionData != null && this.currentWordGroupCards != null
                && ((this.currentQuestionData.IndexInBatch >= this.currentQuestionData.CountOfBatch - 1 || this.currentQuestionData.IndexInBatch % 2 == 1) || gameComplete))
            {
                if (this.lastWordGroupCards != null)
                {
                    this.currentWordGroupCards.CorrectSentenceHeight();
                    this.lastWordGroupCards.CorrectSentenceHeight();
                    // Target top is ContentTop + pad + last group's height + pad.
                    // MoveGroupToCenter receives the distance from the group's current Y to that
                    // target.
                    float yOfLast = (this._pad * 1f + this.lastWordGroupCards.CorrectSentenceHeight() + this._pad) + this.ContentTop;
                    this.currentWordGroupCards.MoveGroupToCenter(yOfLast - this.currentWordGroupCards.Y);
                    this.currentWordGroupCards.SPRITE_SEQUENCE_COMPLETE += this._OnSequenceComplete;
                }
                else
                {
                    // With no previous group, the finished group moves up to ContentTop.
                    this.currentWordGroupCards.MoveGroupToCenter(this.ContentTop - this.currentWordGroupCards.Y);
                    this.currentWordGroupCards.SPRITE_SEQUENCE_COMPLETE += this._OnSequenceComplete;
                }
            }
            else if (!gameComplete)
            {
                await Task.Delay(TimeSpan.FromMilliseconds(Durations.NEXT_QUESTION_WAIT_TIME));
                // The next button or teardown may have cleared the current group during the delay;
                // in that case no new question is created.
                if (currentWordGroupCards != null)
                {
                    this.lastWordGroupCards = this.currentWordGroupCards;
                    this.currentWordGroupCards = null;
                    this._NextQuestion();
                }
            }
        }

        /// <summary>
        /// Unsubscribes itself first. Reaching StreakRequired, or the debug bypass, ends the game
        /// and unloads; otherwise the next button is shown.
        /// </summary>
        private void _OnSequenceComplete(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            sender.SPRITE_SEQUENCE_COMPLETE -= _OnSequenceComplete;
            if (_score >= unitData.StreakRequired || MainConfig.Debug.IsGameBypassed)
            {
                OnGameQuestionsComplete();
                UnloadBackgroundObjects();
            }
            else
            {
                ActivateNextButton();
            }
        }

        /// <summary>
        /// Runs when a fading group's sequence ends. The group is deactivated and moved from the
        /// in-transition list to the pool.
        /// </summary>
        private void _AddToPooledList(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            sender.SPRITE_SEQUENCE_COMPLETE -= _AddToPooledList;
            var gp = (GroupWordLink)sender;
            gp.Deactivate();
            WordGroupsInTransition.Remove(gp);
            WordGroupsPooled.Add(gp);
        }

        public override void OnNextButton()
        {
            base.OnNextButton();
            TextToSpeechPlayer.Stop();
            // Same completion test as _OnSequenceComplete, so a finished streak leaves through the
            // game-complete path instead of loading another sentence.
            if (_score >= unitData.StreakRequired || MainConfig.Debug.IsGameBypassed)
            {
                _OnNextButtonOnGameComplete();
                return;
            }
            var current = currentWordGroupCards;
            var last = lastWordGroupCards;
            // Both fields are cleared before _NextQuestion, so CreateWordGroup sees no last group
            // and places the new one at ContentTop.
            currentWordGroupCards = null;
            lastWordGroupCards = null;
            if (current != null)
            {
                current.FadeOutAndDestroy();
                WordGroupsInTransition.Add(current);
                current.SPRITE_SEQUENCE_COMPLETE += _AddToPooledList;
            }
            if (last != null)
            {
                last.FadeOutAndDestroy();
                WordGroupsInTransition.Add(last);
                last.SPRITE_SEQUENCE_COMPLETE += _AddToPooledList;
            }
            _NextQuestion();
        }

        /// <summary>
        /// OnEndTransitionFinished waits for the current group to become ready for destruction.
        /// With no current group it is called at once, with the stage as sender.
        /// </summary>
        protected override void StartEndTransition()
        {
            if(lastWordGroupCards != null)
            {
                lastWordGroupCards.MakeExitOnFinishedCorrectAndDestroy();
            }
            if (currentWordGroupCards != null)
            {
                currentWordGroupCards.MakeExitOnFinishedCorrectAndDestroy();
                currentWordGroupCards.SPRITE_READY_TO_BE_DESTROYED += OnEndTransitionFinished;
                return;
            }
            OnEndTransitionFinished(stage, new SpriteSequenceEventEventArgs());
        }

        private void _NextQuestion()
        {
            // The index is incremented before creation, so currentQuestionData inside
            // CreateWordGroup already refers to the new question.
            _currentSentenceIndex++;
            currentWordGroupCards = CreateWordGroup();
            OnWordGroupCreated(currentWordGroupCards);
        }

        protected void _AddLineLinkListeners(bool add)
        {
            // true registers the stage touch handler and false removes it. Nothing happens when
            // stage is null.
            stage?.AddTouchEventListener(_BackgroundTouched, add);
        }

        public void WordCorrect(ISprite sender)
        {
            // Each correct word counts as a user answer, in addition to the whole-sentence
            // handler.
            AnyUserAnswer();
        }

        protected override void SetGameObjectsToUntouchedPositionOnDialogueTakeOver()
        {
            currentWordGroupCards?.SetToUntouchedPosition();
        }

        private void _OnCorrectAnswer(ISprite sender)
        {
            // Set before the sequence starts, so a clock toggle during the transition leaves the
            // timer disabled.
            IsBetweenQuestions = true;
            CorrectAnswer();
            AnyUserAnswer();
            // IsLevelComplete is passed as gameComplete, which forces the slide-up path and skips
            // the delayed next question.
            _SentenceCorrectSequence(IsLevelComplete);
            if (_score >= unitData.StreakRequired)
            {
                AudioSFXPlayer.PlayAudio(SoundClip.LAST_CORRECT_ANSWER);
            }
            else
            {
                currentWordGroupCards?.PlayLastAudoSound();
            }
        }

        /// <summary>
        /// A time-out counts as incorrect only while a current group exists.
        /// </summary>
        protected virtual void _OnCountDownTimeOut(object sender, EventArgs args)
        {
            if (currentWordGroupCards != null)
            {
                IncorrectAnswer();
                AudioSFXPlayer.PlayAudio(SoundClip.DUD);
                currentWordGroupCards.OnCountDownTimeOut();
            }
        }

        private void _OnIncorrectAnswer(ISprite sender)
        {
            AnyUserAnswer();
            IncorrectAnswer();
            AudioSFXPlayer.PlayAudio(SoundClip.DUD);
        }

        public override void OnCountdownTimerEnabledChange()
        {
            // The countdown is enabled only while a group is on screen and a question is in
            // progress.
            hud.OnCountdownTimerEnabledChange(currentWordGroupCards != null && !IsBetweenQuestions);
        }

        private void _ClearListeners()
        {
            hud.TIME_OUT -= _OnCountDownTimeOut;
            _AddLineLinkListeners(false);
            _RemoveWordGroupListeners();
        }

        /// <summary>
        /// Unsubscribes from every group the loop may still reference: current, last, pooled and in
        /// transition.
        /// </summary>
        private void _RemoveWordGroupListeners()
        {
            if (currentWordGroupCards != null)
            {
                currentWordGroupCards.IncorrectAnswer -= _OnIncorrectAnswer;
                currentWordGroupCards.CorrectSentence -= _OnCorrectAnswer;
                currentWordGroupCards.CorrectAnswer -= WordCorrect;
                currentWordGroupCards.SPRITE_SEQUENCE_COMPLETE -= _AddToPooledList;
                currentWordGroupCards.SPRITE_SEQUENCE_COMPLETE -= _OnSequenceComplete;
            }
            if(lastWordGroupCards != null)
            {
                lastWordGroupCards.IncorrectAnswer -= _OnIncorrectAnswer;
                lastWordGroupCards.CorrectSentence -= _OnCorrectAnswer;
                lastWordGroupCards.CorrectAnswer -= WordCorrect;
                lastWordGroupCards.SPRITE_SEQUENCE_COMPLETE -= _AddToPooledList;
                lastWordGroupCards.SPRITE_SEQUENCE_COMPLETE -= _OnSequenceComplete;
            }
            for(int i = 0; i < WordGroupsPooled.Count; i++)
            {
                var wordGroup = WordGroupsPooled[i];
                wordGroup.IncorrectAnswer -= _OnIncorrectAnswer;
                wordGroup.CorrectSentence -= _OnCorrectAnswer;
                wordGroup.CorrectAnswer -= WordCorrect;
                wordGroup.SPRITE_SEQUENCE_COMPLETE -= _AddToPooledList;
                wordGroup.SPRITE_SEQUENCE_COMPLETE -= _OnSequenceComplete;
            }
            for (int i = 0; i < WordGroupsInTransition.Count; i++)
            {
                var wordGroup = WordGroupsInTransition[i];
                wordGroup.IncorrectAnswer -= _OnIncorrectAnswer;
                wordGroup.CorrectSentence -= _OnCorrectAnswer;
                wordGroup.CorrectAnswer -= WordCorrect;
                wordGroup.SPRITE_SEQUENCE_COMPLETE -= _AddToPooledList;
                wordGroup.SPRITE_SEQUENCE_COMPLETE -= _OnSequenceComplete;
            }
        }

        protected override void UnloadBackgroundObjects()
        {
            // Listeners are cleared before the pooled groups and the question manager are
            // destroyed.
            _ClearListeners();
            GameObjectHelper.DestroySpriteList(WordGroupsPooled);
            questionManager?.Destroy();
            base.UnloadBackgroundObjects();
        }

        /// <summary>
        /// Destroys pooled, transitioning, current and last groups, then nulls the fields so later
        /// null checks skip them.
        /// </summary>
        private void _DestroyAllGameObjects()
        {
            GameObjectHelper.DestroySpriteList(WordGroupsPooled);
            GameObjectHelper.DestroySpriteList(WordGroupsInTransition);
            currentWordGroupCards?.Destroy();
            lastWordGroupCards?.Destroy();
            currentWordGroupCards = null;
            lastWordGroupCards = null;
        }

        private void _CleanUpOnExit()
        {
            _ClearListeners();
            _DestroyAllGameObjects();
            questionManager.Destroy();
        }

        public override void Destroy()
        {
            // Loop-specific cleanup runs before base.Destroy.
            _CleanUpOnExit();
            base.Destroy();
        }

        public override void Pause()
        {
            // Touch input is detached while paused and restored on resume only if the level is not
            // yet complete.
            _AddLineLinkListeners(false);
            base.Pause();
        }

        public override void Resume()
        {
            if (!IsLevelComplete)
            {
                _AddLineLinkListeners(true);
            }
            base.Resume();
        }
    }
}
