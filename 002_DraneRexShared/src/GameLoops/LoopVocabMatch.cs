/*
 * Runs a timed vocabulary matching round. Picture cards are targets and text cards are choices,
 * built from two separately shuffled copies of the same question data. The player drags a choice
 * onto a target, and DragAndDrop asks HitTest whether the two cards' Keys match. A match hides the
 * choice and calls CorrectAnswer, which finishes the game once the score reaches the target count
 * and otherwise restarts the countdown. A wrong drop or a timeout calls ResetCards, which undoes
 * every match so far. The timer subscription made in the constructor is removed in Destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;

namespace DraneRex.Shared.GameLoops
{
	public class LoopVocabMatch : GameLoop, IGameLoop
	{
        #region Variables

		private QuestionManagerVocabCards questionManager;
        protected override bool LoopIncludesClock { get { return true; } }

        // card creation functions
        CreateCard createPictureCard;
        /// <summary>
        /// Both factories capture CanvasProps, so CreateCardGrid only has to pass the per-card
        /// args, question model and colour mode.
        /// </summary>
        CreateCard createTextCard;

        // CardGroup
        protected List<Card> choiceCards;
        /// <summary>
        /// Filled by CreateCardGrid through the CardGroup argument; later code relies on them
        /// holding every card of each grid.
        /// </summary>
        protected List<Card> targetCards;

        /// <summary>
        /// Six items match the six cells of each 3-by-2 grid laid out in _SetCardGridDimensions.
        /// </summary>
        static int preloadDataCount = 6;
        #endregion	

		/// <summary>
		/// Order matters: the factories and grid sizes must exist before the grids are built, and
		/// the timer starts only after the cards are in place.
		/// </summary>
		public LoopVocabMatch(
				UnitData data, 
                QuestionManagerVocabCards questionManager, 
                CanvasConfig canvasConfig, 
                NativeViewsOnCanvasDimensions nativeElements,
                bool IsShowGamplayTutorialAtStart) :
			    base(data, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart)
		{
            createPictureCard = (args, qmdlC, colorMode) => new PictureCard(CanvasProps, args, qmdlC, colorMode);
            createTextCard = (args, qmdlC, colorMode) => new TextCard(CanvasProps, args, qmdlC, colorMode);

            this.questionManager = questionManager;
			// Get a list of data for this stage
            var targetCardData = TableHelper.ShuffleListIntoNewList<QuestionModelVocabCard>(questionManager.QuestionData);
            var choiceCardData = TableHelper.ShuffleListIntoNewList<QuestionModelVocabCard>(questionManager.QuestionData);

			// Create Cards
            CardGridDimensions cGrid, tGrid;
            _SetCardGridDimensions(out tGrid, out cGrid);
            targetCards = new List<Card>(targetCardData.Count);
            choiceCards = new List<Card>(choiceCardData.Count);
            GameObjectHelper.CreateCardGrid(CanvasProps, new CardGridArgs()
            {
                CreateCard = createPictureCard,
                Vocab = targetCardData,
                Grid = tGrid,
                CardGroup = targetCards,
                Parent = this.gameLayer,
                ColorMode = CardColorMode.PART_OF_SPEECH
            });
            GameObjectHelper.CreateCardGrid(CanvasProps, new CardGridArgs()
            {
                CreateCard = createTextCard,
                Vocab = choiceCardData,
                Grid = cGrid,
                CardGroup = choiceCards,
                Parent = this.gameLayer,
                ColorMode = CardColorMode.CHOICE
            });
            // Only choice cards get the drag handler; targets are passive drop zones.
            GameObjectHelper.SetSpriteGroupTouchable(choiceCards, DragAndDrop, true);

            hud.TIME_OUT += _OnCountDownTimeOut;
            // The same reset and start pair runs again in CorrectAnswer after each match.
            hud.ResetTimer(1);
            hud.StartTimer();
		}

        /// <summary>
        /// ResetCards runs first, so matched cards are restored before every card on both sides is
        /// marked incorrect.
        /// </summary>
        private void _OnCountDownTimeOut(object sender, EventArgs args)
        {
            ResetCards();
            IncorrectAnswer();
            foreach (var card in choiceCards)
            {
                card.SetIncorrect();
            }
            foreach (var card in targetCards)
            {
                card.SetIncorrect();
            }
        }

        public override void OnCountdownTimerEnabledChange()
        {
            hud.OnCountdownTimerEnabledChange(true);
        }

        public static async Task<IQuestionManager> PreloadStaticDataAsync(UnitData unitData)
        {
            return await QuestionManagerVocabCards.PreloadStaticDataAsync(unitData, preloadDataCount);
        }

        /// <summary>
        /// Two equal columns share the width with one padding gap; for example, a content width of
        /// 320 and padding of 8 gives W = (320 - 8) / 2 = 156, and 156 + 8 + 156 fills the 320.
        /// Target rows get what height remains after three text-card rows, four paddings and
        /// PADDING_VERTICAL are removed, split three ways.
        /// </summary>
        protected void _SetCardGridDimensions(out CardGridDimensions tGrid, out CardGridDimensions cGrid)
        {
			// Kept at zero, so it takes nothing from the height.
			float bannerHeight = 0;
			var paddingV = CanvasProps.Dims.PADDING_MAIN;
			float W = (ContentWidth - paddingV) / 2;
            float H = (ContentHeight - 3 * CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN - 4 * paddingV - CanvasProps.Dims.PADDING_VERTICAL - bannerHeight) / 3;
			tGrid = new CardGridDimensions()
            {
				RowCount = 3,
				ColCount = 2,
				PaddingX = paddingV,
				PaddingY = paddingV,
				X = ContentLeft,
				Y = ContentTop,
				CardWidth = W,
				CardHeight = H,
				AdvanceX = W + paddingV,
				AdvanceY = H + paddingV
			};
            // Choices start below three target rows, the two gaps between them and
            // PADDING_VERTICAL, plus one more padding on the next line.
            var cTop = ContentTop + 3 * H + 2 * paddingV + CanvasProps.Dims.PADDING_VERTICAL;
            // Choice cards use the fixed text-card height instead of the computed target height.
            H = CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN;
			cGrid = new CardGridDimensions()
            {
				RowCount = 3,
				ColCount = 2,
				PaddingX = paddingV,
				PaddingY = paddingV,
				X = ContentLeft,
				Y = cTop + paddingV,
				CardWidth = W,
				CardHeight = H,
				AdvanceX = W + paddingV,
				AdvanceY = H + paddingV
			};
		}

		/// <summary>
		/// Only cards in the CORRECT state are touched, so a wrong answer undoes every match made
		/// so far. Matched choice cards were hidden and had their handler switched off, so both are
		/// restored here.
		/// </summary>
		protected void ResetCards()
        {
			foreach (var card in targetCards.FindAll(x => x.State == CardState.CORRECT))
            {
                card.ResetState();
			}
            foreach (var card in choiceCards.FindAll((x) => x.State == CardState.CORRECT))
            {
                card.ResetState();
                card.IsVisible = true;
                card.AddTouchEventListener(DragAndDrop, true);
            }
		}
        /// <summary>
        /// The handler is switched off and then on again, so every unmatched choice ends with
        /// DragAndDrop enabled, whatever state an interrupted drag left.
        /// </summary>
        protected override void SetGameObjectsToUntouchedPositionOnDialogueTakeOver()
        {
            foreach (Card card in choiceCards.FindAll(x => x.State != CardState.CORRECT))
            {
                card.ResetState();
                card.IsFocus = false;
                card.AddTouchEventListener(DragAndDrop, false);
                card.AddTouchEventListener(DragAndDrop, true);
            }
        }
        /// <summary>
        /// Skips targets already matched, and the first overlapping target decides the result.
        /// NOTHING means the card was dropped over no open target.
        /// </summary>
        public Mark HitTest(Card card, IEnumerable<Card> targetCards)
        {
            foreach (var test in targetCards.Where(x => x.State != CardState.CORRECT))
            {
                if (card.ObjectHitTest(test.GlobalBounds))
                {
                    if (card.Key == test.Key)
                    {
                        test.SetCorrectAndDarken(0);
                        return Mark.CORRECT;
                    }
                    else
                    {
                        test.SetIncorrect();
                        return Mark.INCORRECT;
                    }
                }
            }
            return Mark.NOTHING;
        }
        /// <summary>
        /// TOUCH_UP and any unlisted event type share one branch, so a drag is always ended by
        /// whatever event follows it.
        /// </summary>
        public void DragAndDrop(ISprite sprite, SpriteTouchedEventArgs e)
        {
            switch (e.EventType)
            {
                case SpriteTouchedEventType.TOUCH_DOWN:
                    if (sprite.TouchHitTest(e))
                    {
                        e.StopPropagation = true;
                        sprite.IsFocus = true;
                        // A bottom-centre anchor places the card just above the finger.
                        sprite.AnchorX = 0.5f;
                        sprite.AnchorY = 1.0f;
                        sprite.SetPositionGlobal(e.X, e.Y);
                        sprite.ToFront();
                        // Other free choices are made untouchable while one card is dragged, then
                        // re-enabled on release.
                        GameObjectHelper.SetSpriteGroupTouchable(choiceCards.Where(x => !x.IsFocus && x.State != CardState.CORRECT), DragAndDrop, false);
                    }
                    break;
                case SpriteTouchedEventType.TOUCH_MOVED:
                    if (sprite.IsFocus)
                    {
                        e.StopPropagation = true;
                        sprite.SetPositionGlobal(e.X, e.Y);
                        GameObjectHelper.HighlightTest((Card)sprite, targetCards);

                    }
                    break;
                case SpriteTouchedEventType.TOUCH_UP:
                default:
                    if (sprite.IsFocus)
                    {
                        var card = (Card)sprite;
                        e.StopPropagation = true;
                        GameObjectHelper.SetSpriteGroupTouchable(choiceCards.Where(x => !x.IsFocus && x.State != CardState.CORRECT), DragAndDrop, true);
                        switch (HitTest(card, targetCards))
                        {
                            case Mark.CORRECT:
                                // The matched choice leaves play until ResetCards brings it back.
                                card.AddTouchEventListener(DragAndDrop, false);
                                card.ResetPosition();
                                card.SetCorrect(0);
                                card.IsVisible = false;
                                CorrectAnswer();
                                AnyUserAnswer();
                                break;
                            case Mark.INCORRECT:
                                card.ResetPosition();
                                card.SetIncorrect();
                                ResetCards();
                                IncorrectAnswer();
                                AnyUserAnswer();
                                break;
                            default:
                                card.ResetPosition();
                                card.SetHighlighted(false);
                                break;
                        }
                        // Every outcome restores the top-left anchor that TOUCH_DOWN changed.
                        card.AnchorX = 0f;
                        card.AnchorY = 0f;
                        sprite.IsFocus = false;
                    }
                    break;
            }
			
		}



        /// <summary>
        /// Reports the end transition as finished at once, with empty args and no animation, then
        /// releases background objects.
        /// </summary>
        protected override void StartEndTransition()
		{
			OnEndTransitionFinished(stage, new SpriteSequenceEventEventArgs());
			UnloadBackgroundObjects();
		}


        /// <summary>
        /// Completes when _score reaches the number of targets or the debug bypass is set.
        /// Otherwise the countdown restarts, so each match gets a fresh timer.
        /// </summary>
        public override void CorrectAnswer()
        {
            base.CorrectAnswer();
            if (_score >= targetCards.Count || MainConfig.Debug.IsGameBypassed)
                _OnNextButtonOnGameComplete();
            else
            {
                hud.ResetTimer(1);
                hud.StartTimer();
            }
        }

        protected override void UnloadBackgroundObjects()
        {
            questionManager?.Destroy();
            base.UnloadBackgroundObjects();
        }

        void _DestroyAllGameObjects()
        {
            GameObjectHelper.DestroySpriteList(choiceCards);
            GameObjectHelper.DestroySpriteList(targetCards);
        }
        void _CleanUpOnExit()
        {
            hud.TIME_OUT -= _OnCountDownTimeOut;
            _DestroyAllGameObjects();
            this.questionManager.Destroy();
        }
        /// <summary>
        /// Unsubscribes the timeout handler, destroys both card lists and the question manager,
        /// then lets the base class finish.
        /// </summary>
        public override void Destroy()
        {
            _CleanUpOnExit();
            base.Destroy();
        }
	}
}
