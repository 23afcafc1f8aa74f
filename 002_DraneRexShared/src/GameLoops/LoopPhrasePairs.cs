/*
 * Runs a phrase-pairs game as a single GroupPhrasePairs, built in the constructor from the
 * question manager's data and kept on screen for the whole game. Answers from the group reach the
 * base scoring through OnCorrectAnswer and OnIncorrectAnswer. The game ends when _score reaches
 * the group's card count, and each correct answer before that restarts the HUD timer. Because
 * there is only one group, the Next button goes straight to game completion and the end transition
 * waits only on that group.
 */
using System;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Audio;
using DraneRex.Shared.Models;
using DraneRex.Shared.TextToSpeech;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DraneRex.Shared.GameLoops
{
    public class LoopPhrasePairs : GameLoop, IGameLoop
    {
        protected override bool LoopIncludesClock => true;

        private QuestionManagerPhrasePairs questionManager;
        private GroupPhrasePairs wordGroup;
        /// <summary>
        /// Static because the static PreloadStaticDataAsync reads it before any loop instance
        /// exists.
        /// </summary>
        private static int preloadDataCount = 6;
        public LoopPhrasePairs(
            UnitData data,
            QuestionManagerPhrasePairs questionManager,
            CanvasConfig canvasConfig,
            NativeViewsOnCanvasDimensions nativeElements,
            bool IsShowGamplayTutorialAtStart
        )
            : base(data, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart)
        {
            this.questionManager = questionManager;
            // The group is built, wired to the answer handlers, timed, added to the game layer and
            // activated within the constructor, so no per-question setup follows.
            wordGroup = new GroupPhrasePairs(
                CanvasProps,
                new SprArgs
                {
                    X = ContentLeft,
                    Y = ContentTop,
                    W = ContentWidth,
                    H = ContentHeight
                },
                questionManager.GetQuestionData(),
                unitData,
                false
            );
            wordGroup.CorrectAnswer += OnCorrectAnswer;
            wordGroup.IncorrectAnswer += OnIncorrectAnswer;

            hud.TIME_OUT += _OnCountDownTimeOut;
            hud.ResetTimer(1);
            hud.StartTimer();
            gameLayer?.AddChild(wordGroup);
            wordGroup.Activate();
            wordGroup.MakeOptionCardsAppear(ThisDevice.IsHighSpec);
        }

        public static async Task<IQuestionManager> PreloadStaticDataAsync(UnitData unitData)
        {
            return await QuestionManagerPhrasePairs.PreloadStaticDataAsync(unitData, preloadDataCount);
        }

        public override List<History> GetInGameHistory()
        {
            return wordGroup.GetInGameVocabAndHistory();
        }

        protected override void SetGameObjectsToUntouchedPositionOnDialogueTakeOver()
        {
            wordGroup?.SetToUntouchedPosition();
        }

        public override void CorrectAnswer()
        {
            base.CorrectAnswer();

            // Completion compares the score with the number of cards. With a card count of 6, for
            // example, the sixth correct answer ends the game and the first five each restart the
            // timer.
            if (_score >= wordGroup.GetCardCount() || MainConfig.Debug.IsGameBypassed)
            {
                AudioSFXPlayer.PlayAudio(SoundClip.LAST_CORRECT_ANSWER);
                OnGameQuestionsComplete();
            }
            else
            {
                AudioSFXPlayer.PlayAudio(AudioHelper.GetCorrectHitSound(_score, wordGroup.GetCardCount()));
                hud.ResetTimer(1);
                hud.StartTimer();
            }
        }

        public override void OnNextButton()
        {
            base.OnNextButton();
            TextToSpeechPlayer.Stop();
            // There is no next question in this loop, so Next always leads to game completion.
            _OnNextButtonOnGameComplete();
        }

        protected override void StartEndTransition()
        {
            // The end transition finishes when the group reports it is ready to be destroyed.
            wordGroup.MakeExitOnFinishedCorrectAndDestroy();
            wordGroup.SPRITE_READY_TO_BE_DESTROYED += OnEndTransitionFinished;
        }

        public override void IncorrectAnswer()
        {
            base.IncorrectAnswer();
            // The dud sound is played in this override, so timeouts, which also call
            // IncorrectAnswer, play it too.
            AudioSFXPlayer.PlayAudio(SoundClip.DUD);
        }

        public void OnCorrectAnswer(ISprite sender)
        {
            CorrectAnswer();
            AnyUserAnswer();
        }

        public void OnIncorrectAnswer(ISprite sender)
        {
            IncorrectAnswer();
            AnyUserAnswer();
        }

        private void _OnCountDownTimeOut(object sender, EventArgs args)
        {
            // A timeout counts as incorrect and lets the group react, but it does not call
            // AnyUserAnswer.
            IncorrectAnswer();
            wordGroup.OnCountDownTimeOut();
        }

        public override void OnCountdownTimerEnabledChange()
        {
            // The group exists for the whole game, so the countdown is enabled every time this is
            // asked.
            hud.OnCountdownTimerEnabledChange(true);
        }

        public override void Start()
        {
            base.Start();
        }

        public override void Pause()
        {
            wordGroup.Pause();
            base.Pause();
        }

        protected override void UnloadBackgroundObjects()
        {
            // Unhooks the timer and answer events and frees the question manager, but leaves the
            // group itself in place. The group is destroyed in _CleanUpOnExit.
            hud.TIME_OUT -= _OnCountDownTimeOut;
            wordGroup.CorrectAnswer -= OnCorrectAnswer;
            wordGroup.IncorrectAnswer -= OnIncorrectAnswer;
            questionManager?.Destroy();
            base.UnloadBackgroundObjects();
        }

        private void _CleanUpOnExit()
        {
            hud.TIME_OUT -= _OnCountDownTimeOut;
            wordGroup.CorrectAnswer -= OnCorrectAnswer;
            wordGroup.IncorrectAnswer -= OnIncorrectAnswer;
            wordGroup?.Destroy();
            questionManager.Destroy();
        }

        public override void Destroy()
        {
            _CleanUpOnExit();
            base.Destroy();
        }

        protected override void ActivateNextButton()
        {
            // The button goes two vertical paddings below the target words, or at the vertically
            // centred spot if that is lower. Math.Max keeps whichever Top is larger.
            buttonNext.Top = Math.Max(
                wordGroup.Y + wordGroup.BottomOfTargetWords + CanvasProps.Dims.PADDING_VERTICAL * 2,
                ContentCenterY - buttonNext.H / 2
            );
            base.ActivateNextButton();
        }

        protected override void OnGameQuestionsComplete()
        {
            // The end-game button is placed by the same rule as the Next button.
            buttonEndGame.Top = Math.Max(
                wordGroup.Y + wordGroup.BottomOfTargetWords + CanvasProps.Dims.PADDING_VERTICAL * 2,
                ContentCenterY - buttonEndGame.H / 2
            );
            base.OnGameQuestionsComplete();
        }
    }
}
