/*
 * Runs a gap-fill game as a series of passages, with one GroupGapFill on screen at a time, and
 * ends once the score reaches the unit's StreakRequired. CreateWordGroup builds or reuses a group
 * for the passage at _currentPassageIndex, wires its answer events to this loop and restarts the
 * HUD timer. WordCorrect and OnIncorrectAnswer feed the base scoring. A passage finished below the
 * streak unhooks its group and shows the Next button. OnNextButton fades the old group out and
 * calls NextQuestion, which advances the index and builds the next group. Faded groups move from
 * wordGroupsInTransition to wordGroupsPooled when they report they are ready to be destroyed, and
 * later passages reuse them through Reset.
 */
using DraneRex.Shared.Audio;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.TextToSpeech;
using System;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.ViewModels;
using DraneRex.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DraneRex.Shared.GameLoops
{
    public class LoopGapFill : GameLoop, IGameLoop
    {
        protected override bool LoopIncludesClock => true;

        QuestionManagerGrammarBatch questionManager;
        /// <summary>
        /// Groups that have finished fading out and been deactivated. CreateWordGroup takes them
        /// from index 0 and resets them instead of constructing new ones.
        /// </summary>
        private List<GroupGapFill> wordGroupsPooled = new List<GroupGapFill>(1);
        /// <summary>
        /// Groups still fading out. _DestroySprite moves each one to the pool when it signals it is
        /// ready to be destroyed, and _DestroyAllGameObjects destroys any still waiting here.
        /// </summary>
        private List<GroupGapFill> wordGroupsInTransition = new List<GroupGapFill>(1);
        private GroupGapFill currentWordGroupCards;
        private GroupGapFill lastWordGroupCards;

        /// <summary>
        /// Index of the passage on screen. Only NextQuestion changes it, by incrementing, and it
        /// selects both the question data and the index passed to LoadQuestionData.
        /// </summary>
        private int _currentPassageIndex;
        /// <summary>
        /// True after a passage is finished below the streak and until NextQuestion builds the next
        /// one. While it is set, OnCountdownTimerEnabledChange keeps the countdown off.
        /// </summary>
        private bool _isBetweenQuestions;

        /// <summary>
        /// Looked up again on every read, so it follows _currentPassageIndex as soon as the index
        /// changes.
        /// </summary>
        private ContentData.QuestionModelGrammarBatch currentQuestionData
        {
            get { return questionManager.GetQuestionDataByIndex(_currentPassageIndex); }
        }

        public LoopGapFill(
            UnitData data,
            QuestionManagerGrammarBatch questionManager,
            CanvasConfig canvasConfig,
            NativeViewsOnCanvasDimensions nativeElements,
            bool IsShowGamplayTutorialAtStart
        )
            : base(data, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart)
        {
            this.questionManager = questionManager;
            // Subscribed once for the life of the loop and removed in _ClearListeners. The handler
            // counts nothing while no group is current.
            hud.TIME_OUT += _OnCountDownTimeOut;
            // The passage at index 0 is built during construction, so a group exists before Start
            // runs.
            CreateWordGroup();
        }

        public static async Task<IQuestionManager> PreloadStaticDataAsync(UnitData unitData)
        {
            return await QuestionManagerGrammarBatch.PreloadStaticDataAsync(
                unitData,
                3,
                2,
                2
            );
        }

        public override int GetTutorialUnitId()
        {
            // For challenge units the tutorial id comes from the first sentence of the current
            // passage, so it can change as passages advance. Other units use their own UnitId.
            if (unitData.IsChallenge)
            {
                return questionManager.GetQuestionDataByIndex(_currentPassageIndex).SentenceList[0].UnitId;
            }
            else
            {
                return unitData.UnitId;
            }
        }

        public override List<History> GetInGameHistory()
        {
            return HistoryViewModel.GetSessionSentenceHistoryList();
        }

        /// <summary>
        /// Runs when a faded group is ready to be destroyed. It unhooks itself first, so a reused
        /// group that fades again triggers it only once per subscription. The group then moves from
        /// the transition list to the pool and is deactivated rather than destroyed.
        /// </summary>
        private void _DestroySprite(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            GroupGapFill groupWordLink = (GroupGapFill)sender;

            groupWordLink.SPRITE_READY_TO_BE_DESTROYED -= _DestroySprite;
            wordGroupsInTransition.Remove(groupWordLink);
            wordGroupsPooled.Add(groupWordLink);
            groupWordLink.Deactivate();
        }

        public override void OnNextButton()
        {
            base.OnNextButton();
            TextToSpeechPlayer.Stop();

            // This check runs before any teardown. Once the streak is reached, or the debug bypass
            // is on, Next ends the game and the current group is left in place.
            if (_score >= unitData.StreakRequired || MainConfig.Debug.IsGameBypassed)
            {
                _OnNextButtonOnGameComplete();
                return;
            }

            if (currentWordGroupCards != null)
            {
                // The group joins the transition list before the field is cleared, so
                // _DestroySprite can still find it and recycle it when its fade ends.
                wordGroupsInTransition.Add(currentWordGroupCards);
                currentWordGroupCards.FadeOutAndDestroy();
                this.currentWordGroupCards.SPRITE_READY_TO_BE_DESTROYED += _DestroySprite;
                this.currentWordGroupCards = null;
            }

            if (lastWordGroupCards != null)
            {
                wordGroupsInTransition.Add(lastWordGroupCards);
                lastWordGroupCards.FadeOutAndDestroy();
                this.lastWordGroupCards.SPRITE_READY_TO_BE_DESTROYED += _DestroySprite;
                this.lastWordGroupCards = null;
            }

            // Runs after the old groups are released, so CreateWordGroup can fill
            // currentWordGroupCards again.
            NextQuestion();
        }

        protected override void StartEndTransition()
        {
            // Both groups play their exit, but only the current group's finish is awaited. With no
            // current group, the end transition finishes at once with the stage as the sender.
            if (lastWordGroupCards != null)
            {
                lastWordGroupCards.MakeExitOnFinishedCorrectAndDestroy();
            }
            if (currentWordGroupCards != null)
            {
                currentWordGroupCards.MakeExitOnFinishedCorrectAndDestroy();
                this.currentWordGroupCards.SPRITE_READY_TO_BE_DESTROYED += OnEndTransitionFinished;
            }
            else
            {
                this.OnEndTransitionFinished(stage, new SpriteSequenceEventEventArgs());
            }
        }

        public void NextQuestion()
        {
            // The index is advanced first so that currentQuestionData points at the new passage
            // before CreateWordGroup reads it.
            _currentPassageIndex++;
            _isBetweenQuestions = false;
            CreateWordGroup();
        }

        public void CreateWordGroup()
        {
            SprArgs args = new SprArgs
            {
                X = ContentLeft,
                Y = ContentTop,
                W = ContentWidth,
                H = ContentHeight
            };

            // An empty pool means no group has finished fading yet, as on the first passage. In
            // that case a new group comes from the overridable factory.
            if (wordGroupsPooled.Count == 0)
            {
                currentWordGroupCards = GetGroupGapFill(args, currentQuestionData, _currentPassageIndex);
            }
            else
            {
                currentWordGroupCards = wordGroupsPooled[0];
                // The last argument is true for every passage after the first, and for the first
                // passage too on a high-spec device. For example, index 0 on a low-spec device
                // gives false, while index 2 gives true.
                currentWordGroupCards.Reset(CanvasProps, args, currentQuestionData, _currentPassageIndex, ObjectUseMode.GAME, (_currentPassageIndex > 0 || ThisDevice.IsHighSpec));
                wordGroupsPooled.RemoveAt(0);
            }
            gameLayer.AddChild(currentWordGroupCards);
            // These three handlers are removed again in DeactivateCurrentGroup and
            // _ClearListeners.
            currentWordGroupCards.IncorrectAnswer += OnIncorrectAnswer;
            currentWordGroupCards.CorrectAnswer += WordCorrect;
            currentWordGroupCards.CorrectPassage += OnCorrectPassage;

            hud.ResetTimer(1);
            hud.StartTimer();

            // The passage's sentence is logged when its group appears, unless the level is
            // complete. WordCorrect logs again after each correct word while the passage is
            // unfinished.
            if (currentWordGroupCards != null && !IsLevelComplete)
            {
                LogSentence(currentWordGroupCards.SentenceHistoryObject);
            }
            questionManager.LoadQuestionData(_currentPassageIndex);
        }

        /// <summary>
        /// Used only when the pool is empty. LoopGapFillQA overrides it to build GroupGapFillQA.
        /// The boolean follows the same rule as the Reset call in CreateWordGroup.
        /// </summary>
        protected virtual GroupGapFill GetGroupGapFill(SprArgs args, ContentData.QuestionModelGrammarBatch currentQuestionData, int currentPassageIndex)
        {
            return new GroupGapFill(
                CanvasProps,
                args,
                currentQuestionData,
                currentPassageIndex,
                ObjectUseMode.GAME,
                (currentPassageIndex > 0 || ThisDevice.IsHighSpec)
            );
        }

        protected override void SetGameObjectsToUntouchedPositionOnDialogueTakeOver()
        {
            currentWordGroupCards?.SetToUntouchedPosition();
        }

        /// <summary>
        /// Stops the clock and unhooks the answer events, so the finished group sends no further
        /// answers to this loop. _isBetweenQuestions is set only when play will continue, which
        /// keeps the countdown off until NextQuestion clears the flag.
        /// </summary>
        private void DeactivateCurrentGroup()
        {
            hud.StopTimer();
            if (currentWordGroupCards != null)
            {
                currentWordGroupCards.IncorrectAnswer -= OnIncorrectAnswer;
                currentWordGroupCards.CorrectPassage -= OnCorrectPassage;
                currentWordGroupCards.CorrectAnswer -= WordCorrect;
            }

            if (_score < unitData.StreakRequired)
            {
                _isBetweenQuestions = true;
            }
        }

        public void WordCorrect(ISprite sender)
        {
            CorrectAnswer();
            AnyUserAnswer();

            // The correct answer that brings _score to StreakRequired ends the game. The group is
            // marked correct and unhooked, the end button is placed, and the pool and question
            // manager are unloaded.
            if (_score >= unitData.StreakRequired)
            {
                AudioSFXPlayer.PlayAudio(SoundClip.LAST_CORRECT_ANSWER);
                if (currentWordGroupCards != null)
                {
                    currentWordGroupCards.SetGroupAsCorrect();
                }

                DeactivateCurrentGroup();
                OnGameQuestionsComplete();
                UnloadBackgroundObjects();
            }
            else
            {
                // The hit sound is chosen from the current score and the streak target, so it can
                // vary as progress grows.
                AudioSFXPlayer.PlayAudio(AudioHelper.GetCorrectHitSound(_score, unitData.StreakRequired));
                // The sentence is logged again only while the passage still has gaps left and the
                // level is not complete.
                if (currentWordGroupCards != null && !currentWordGroupCards.SentenceInBox.IsPassageComplete() && !IsLevelComplete)
                {
                    LogSentence(currentWordGroupCards.SentenceHistoryObject);
                }
                hud.ResetTimer(null);
                hud.StartTimer();
            }
        }

        protected override void ActivateNextButton()
        {
            if (currentWordGroupCards != null)
            {
                // The button goes two vertical paddings below the box, or at the vertically
                // centred spot if that is lower; Math.Max picks the lower one. Example: Y 100,
                // BottomOfBox 300 and padding 10 give 420, while ContentCenterY 500 and H 60 give
                // 470, so Top becomes 470.
                buttonNext.Top = Math.Max(
                    currentWordGroupCards.Y + currentWordGroupCards.BottomOfBox + CanvasProps.Dims.PADDING_VERTICAL * 2,
                    ContentCenterY - buttonNext.H / 2
                );
            }
            base.ActivateNextButton();
        }

        protected override void OnGameQuestionsComplete()
        {
            if (currentWordGroupCards != null)
            {
                // The end-game button follows the same placement rule as the Next button.
                buttonEndGame.Top = Math.Max(
                    currentWordGroupCards.Y + currentWordGroupCards.BottomOfBox + CanvasProps.Dims.PADDING_VERTICAL * 2,
                    ContentCenterY - buttonEndGame.H / 2
                );
            }
            base.OnGameQuestionsComplete();
        }

        public void OnCorrectPassage(ISprite sender)
        {
            // Below the streak, finishing a passage stops play and offers Next. At or above it,
            // the end of the game is handled in WordCorrect.
            if (_score < unitData.StreakRequired)
            {
                DeactivateCurrentGroup();
                ActivateNextButton();
            }
        }

        public void OnIncorrectAnswer(ISprite sender)
        {
            IncorrectAnswer();
            AnyUserAnswer();
            AudioSFXPlayer.PlayAudio(SoundClip.DUD);
        }

        private void _OnCountDownTimeOut(object sender, EventArgs args)
        {
            // A timeout with no current group counts nothing. A timeout counts as incorrect and
            // plays the dud sound, but unlike a wrong answer it does not call AnyUserAnswer.
            if (currentWordGroupCards != null)
            {
                IncorrectAnswer();
                AudioSFXPlayer.PlayAudio(SoundClip.DUD);
                this.currentWordGroupCards?.OnCountDownTimeOut();
            }
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Pause()
        {
            currentWordGroupCards?.Pause();
            base.Pause();
        }

        public override void OnCountdownTimerEnabledChange()
        {
            // The countdown is enabled only while a group is on screen and the loop is not waiting
            // on the Next button.
            hud.OnCountdownTimerEnabledChange(this.currentWordGroupCards != null && !_isBetweenQuestions);
        }

        /// <summary>
        /// Removes every handler this loop adds to the HUD and to the current and previous groups.
        /// </summary>
        public void _ClearListeners()
        {
            hud.TIME_OUT -= _OnCountDownTimeOut;

            if (currentWordGroupCards != null)
            {
                currentWordGroupCards.SPRITE_READY_TO_BE_DESTROYED -= _DestroySprite;
                currentWordGroupCards.IncorrectAnswer -= OnIncorrectAnswer;
                currentWordGroupCards.CorrectPassage -= OnCorrectPassage;
                currentWordGroupCards.CorrectAnswer -= WordCorrect;
            }
            if (lastWordGroupCards != null)
            {
                lastWordGroupCards.SPRITE_READY_TO_BE_DESTROYED -= _DestroySprite;
                lastWordGroupCards.IncorrectAnswer -= OnIncorrectAnswer;
                lastWordGroupCards.CorrectPassage -= OnCorrectPassage;
                lastWordGroupCards.CorrectAnswer -= WordCorrect;
            }
        }

        /// <summary>
        /// Frees only the pool and the question manager. Groups that are on screen or still fading
        /// are destroyed later by _DestroyAllGameObjects.
        /// </summary>
        protected override void UnloadBackgroundObjects()
        {
            _ClearListeners();

            GameObjectHelper.DestroySpriteList(wordGroupsPooled);
            questionManager?.Destroy();
            base.UnloadBackgroundObjects();
        }

        /// <summary>
        /// Destroys every group the loop holds, whether pooled, fading or in the two slots. It then
        /// nulls the slots so later null checks skip them.
        /// </summary>
        private void _DestroyAllGameObjects()
        {
            GameObjectHelper.DestroySpriteList(wordGroupsPooled);
            GameObjectHelper.DestroySpriteList(wordGroupsInTransition);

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
            // Listeners are removed before objects are destroyed, so no group or HUD event reaches
            // the loop during teardown.
            _CleanUpOnExit();
            base.Destroy();
        }
    }

    /// <summary>
    /// The same game loop, with groups built as GroupGapFillQA through the factory override. Pooled
    /// groups come only from groups this loop created, so reused ones keep that type.
    /// </summary>
    public class LoopGapFillQA : LoopGapFill, IGameLoop
    {
        public LoopGapFillQA(
            UnitData data,
            QuestionManagerGrammarBatch questionManager,
            CanvasConfig canvasConfig,
            NativeViewsOnCanvasDimensions nativeElements,
            bool IsShowGamplayTutorialAtStart
        )
        : base(data, questionManager, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart)
        {
        }

        protected override GroupGapFill GetGroupGapFill(SprArgs args, ContentData.QuestionModelGrammarBatch currentQuestionData, int currentPassageIndex)
        {
            return new GroupGapFillQA(
                CanvasProps,
                args,
                currentQuestionData,
                currentPassageIndex,
                ObjectUseMode.GAME,
                (currentPassageIndex > 0 || ThisDevice.IsHighSpec)
            );
        }
    }
}
