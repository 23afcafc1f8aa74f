/*
 * Runs a vocabulary round in which a picture card grows every logic frame while the player drags
 * or flicks a matching text card from a 3x2 grid into the square boundary above it. The
 * constructor lays out the grid and boundary, builds the first batch, hooks _CalculateMovement to
 * LogicFrameController and starts the HUD timer. DragAndDrop moves each choice card between the
 * IDLE, DRAG and SHOOT states and sets its velocity. _CalculateMovement then moves shot cards,
 * tests them against the boundary and calls CorrectAnswer or IncorrectAnswer. A correct match
 * rebuilds the batch for the next question index until the score reaches the question count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using DraneRex.Shared.ContentData;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.GFXGameEngine;
using Sprite = DraneRex.Shared.GFXSprites.Sprite;

namespace DraneRex.Shared.GameLoops
{
	public class LoopVocabGrow : GameLoop, IGameLoop
	{
		QuestionManagerVocabCards questionManager;
		private List<QuestionModelVocabCard> QuestionData { get { return questionManager.QuestionData; } }

		CreateCard createTextCard;
		protected Card targetCard;
		RoundRectangleFrame targetBoundary;
		protected CardGridDimensions choiceCardGrid;
		int _currentBatchIndex;

		protected List<Card> choiceCards = new List<Card>(8);
		/// <summary>
		/// The scale starts at 0.5 and is clamped each frame to 0.2..1.1; reaching 1.0 counts as a
		/// miss.
		/// </summary>
		float _currentScale = 0.5f, _maxScaleThreshold = 1.0f, _minScaleThreshold = 0.2f;

		float _widthTargetBoundary;
		/// <summary>
		/// Choice cards released or flying below ContentBottom minus this height are sent back to
		/// their grid slots.
		/// </summary>
		float _bottomAreaHeight = 300;
		float _bottomAreaBoundary;
		/// <summary>
		/// Caps each velocity component of a dragged card to plus or minus this value, read from
		/// MAX_GROW_SPEED.
		/// </summary>
		float _maxShootingSpeed;
		bool _movementEnabled;

		override protected bool LoopIncludesClock { get { return true; } }

		GameSpeedManager speed;

		public LoopVocabGrow(UnitData data, QuestionManagerVocabCards questionManager, CanvasConfig canvasConfig, NativeViewsOnCanvasDimensions nativeElements, bool IsShowGamplayTutorialAtStart)
			: base(data, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart)
		{
			createTextCard = (x, y, z) => new TextCard(CanvasProps, x, y, z);
			this.questionManager = questionManager;
			_maxShootingSpeed = CanvasProps.Dims.MAX_GROW_SPEED ;
			// This must run first because it sets _widthTargetBoundary and _bottomAreaBoundary,
			// which the boundary, the batch and the speed manager all read.
			choiceCardGrid = _SetCardGridDimensions();
			targetBoundary = _CreateTargetBoundary();
			targetCard = _CreateBatch();
			speed = new GameSpeedManager(GameSpeedMode.GROW, _widthTargetBoundary, unitData.StreakRequired);
			_EnableMovement(true);
			hud.TIME_OUT += _OnCountDownTimeOut;
			hud.ResetTimer(1);
			hud.StartTimer();
		}

		public static async Task<IQuestionManager> PreloadStaticDataAsync(UnitData unitData)
		{
			return await QuestionManagerVocabCards.PreloadStaticDataAsync(unitData, preloadDataCount);
		}

		RoundRectangleFrame _CreateTargetBoundary()
		{
			SprArgs args = new SprArgs()
			{
				X = ContentLeft,
				Y = ContentTop,
				W = _widthTargetBoundary,
				H = _widthTargetBoundary,
				Radius = CanvasProps.Dims.RADIUS_MAIN
			};
			var lineAttributes = ColorConfig.GetLinePaintAttributes(ColorConfig.GameBoundary, CanvasProps.Dims.BOUNDARY_GROW_FRAME_STROKE_WIDTH);
			targetBoundary = new RoundRectangleFrame(args, lineAttributes);
			gameLayer.AddChild(targetBoundary);
			return targetBoundary;
		}

		private Card _CreateBatch()
		{
			// The index selects only the target picture, while the grid is filled from a shuffled
			// copy of the whole question list.
			var index = _currentBatchIndex;
			SprArgs args = new SprArgs()
			{
				X = ContentCenterX,
				Y = ContentTop + _widthTargetBoundary * 0.5f,
				W = _widthTargetBoundary,
				H = _widthTargetBoundary,
				Scale = _currentScale,
				AnchorX = 0.5f,
				AnchorY = 0.5f,
				ScaleAnchorX = 0.5f,
				ScaleAnchorY = 0.5f,
				Radius = CanvasProps.Dims.RADIUS_MAIN
			};
			targetCard = new PictureCard(CanvasProps, args, questionManager.GetQuestionDataByIndex(index), CardColorMode.PART_OF_SPEECH);
			gameLayer.AddChild(targetCard);

			var shuffledData = TableHelper.ShuffleListIntoNewList(QuestionData);
			
			GameObjectHelper.CreateCardGrid(CanvasProps, new CardGridArgs()
			{
				CreateCard = createTextCard,
				Vocab = shuffledData,
				Grid = choiceCardGrid,
				CardGroup = choiceCards,
				Parent = gameLayer,
				ColorMode = CardColorMode.CHOICE
			});

			GameObjectHelper.SetSpriteGroupTouchable<Card>(choiceCards, DragAndDrop, true);
			// The frame is brought in front so that the newly added target card does not cover it.
			targetBoundary.ToFront();
			return targetCard;
		}

		protected CardGridDimensions _SetCardGridDimensions()
		{
			_widthTargetBoundary = ContentWidth;
			_bottomAreaBoundary = ContentBottom - _bottomAreaHeight;
			var padding = CanvasProps.Dims.PADDING_MAIN;

			// Two columns share the width less one padding; for example, width 600 and padding 20
			// give 290-wide cards, centred at left+145 and left+455.
			float areaWidth = (ContentWidth - padding) * 0.5f;
			float cardHeight = CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN;
			// The grid starts 64 units below the square boundary, whose height equals its width.
			var offsetY = ContentTop + _widthTargetBoundary + 64;
			choiceCardGrid = new CardGridDimensions()
			{
				RowCount = 3,
				ColCount = 2,
				PaddingX = padding,
				PaddingY = padding,
				X = ContentLeft + areaWidth * 0.5f,
				Y = offsetY + padding + cardHeight,
				CardWidth = areaWidth,
				CardHeight = cardHeight,
				AdvanceX = areaWidth + padding,
				AdvanceY = cardHeight + padding,
				AnchorX = 0.5f,
				AnchorY = 1.0f
			};

			return choiceCardGrid;
		}

		protected void ResetCards()
		{
			targetCard.ResetState();
		}

		public bool HitTest(Sprite topObject, Sprite target)
		{
			return topObject.ObjectHitTest(target.GlobalBounds);
		}

		public void HighlightTest(Card card, Card tCard)
		{
			if (tCard != null)
			{
				// The target lights up only while the dragged card overlaps the boundary frame.
				if (HitTest(card, targetBoundary))
				{
					tCard.SetHighlighted(true);
				}
				else
				{
					tCard.SetHighlighted(false);
				}
			}
		}

		public void DragAndDrop(ISprite sprite, SpriteTouchedEventArgs e)
		{
			switch (e.EventType)
			{
				case SpriteTouchedEventType.TOUCH_DOWN:
					// On press, the card centres on the finger and comes to the front, and every
					// other idle card stops taking touches, so only one card is handled at a time.
					if (sprite.TouchHitTest(e))
					{
						e.StopPropagation = true;
						sprite.IsFocus = true;
						sprite.SetPositionGlobal(e.X, e.Y);
						sprite.ToFront();
						if (sprite is Card card){
						card.State = CardState.DRAG;
						}
						_SetIdleChoicesTouchable(false);
					}
					break;

				case SpriteTouchedEventType.TOUCH_MOVED:
					if (sprite.IsFocus)
					{
						e.StopPropagation = true;
						// Updates are made only when the finger is away from the card's anchor
						// point, so an unchanged point does not recompute velocity.
						if (e.X != sprite.GlobalBounds.GetX(sprite.AnchorX) || e.Y != sprite.GlobalBounds.GetY(sprite.AnchorY))
						{
							Card card = (Card)sprite;
							// Velocity is set from the new touch point before the card is moved
							// there, and each component is clamped to plus or minus
							// _maxShootingSpeed.
							card.SetVXLimitedFromNewGlobalPosition(e.X, -_maxShootingSpeed, _maxShootingSpeed);
							card.SetVYLimitedFromNewGlobalPosition(e.Y, -_maxShootingSpeed, _maxShootingSpeed);
							card.SetPositionGlobalLimited(e.X, e.Y, WindowLeft, WindowRight, 0, WindowBottom);
							HighlightTest(card, targetCard);
						}
					}
					break;

				case SpriteTouchedEventType.TOUCH_UP:
					if (sprite.IsFocus)
					{
						Card card = (Card)sprite;
						e.StopPropagation = true;
						// A release inside the bottom area, or with no vertical velocity, puts the
						// card back and re-enables the others; otherwise the card becomes SHOOT
						// and _CalculateMovement keeps it flying.
						if (card.Y > _bottomAreaBoundary || card.VY == 0)
						{
							card.ResetPosition();
							card.SetHighlighted(false);
							card.IsFocus = false;
							_SetIdleChoicesTouchable(true);
							card.State = CardState.IDLE;
							
						}
						else
						{
							card.State = CardState.SHOOT;
						}
						card.IsFocus = false;
					}
					break;
			}
		}

		private void _SetIdleChoicesTouchable(bool isTouchable)
		{
			// Only IDLE cards are toggled, so a card in flight keeps its current touch state; the
			// IsTouchable checks stop a listener from being added or removed twice.
			var cards = choiceCards.FindAll(x => x.State == CardState.IDLE);
			foreach (var card in cards)
			{
				if (isTouchable && !card.IsTouchable)
				{
					card.AddTouchEventListener(DragAndDrop, true);
					continue;
				}
				if (!isTouchable && card.IsTouchable)
				{
					card.AddTouchEventListener(DragAndDrop, false);
					continue;
				}
			}
		}

		protected override void SetGameObjectsToUntouchedPositionOnDialogueTakeOver()
		{
			// Every card that is dragged or in flight is returned, and its listener is removed and
			// then added, so it ends up touchable whatever its state was before.
			var dragCards = choiceCards.FindAll(x => x.State != CardState.IDLE);
			foreach (var card in dragCards)
			{
				card.State = CardState.IDLE;
				card.ResetPosition();
				card.SetHighlighted(false);
				card.IsFocus = false;
				card.AddTouchEventListener(DragAndDrop, false);
				card.AddTouchEventListener(DragAndDrop, true);
			}
			_SetIdleChoicesTouchable(true);
		}

		public void _CalculateMovement(float frameTime)
		{
			// Movement is scaled to a 16 ms frame; with a speed of 0.002 and a 32 ms frame, the
			// change is 0.004, so a scale of 0.5 becomes 0.504.
			float frameMod = frameTime / 16.0f;
			var change = speed.CurrentGameSpeed * frameMod;
			// The upper clamp sits 0.1 above the threshold so that the check at the end of this
			// method can see the scale reach 1.0.
			_currentScale = MathHelper.Clamp(_currentScale + change, _minScaleThreshold, _maxScaleThreshold + 0.1f);
			if (targetCard != null) {
				targetCard.Scale = _currentScale;

				var dragCards = choiceCards.FindAll(x => x.State == CardState.DRAG || x.State == CardState.SHOOT);

				foreach (var card in dragCards)
				{
					if (card.State == CardState.SHOOT)
					{
						float new_y = card.Y + (card.VY * frameMod);
						float new_x = card.X + (card.VX * frameMod);

						card.SetPositionLimited(new_x, new_y, WindowLeft, WindowRight, 0, WindowBottom);

						// When SetPositionLimited clamps a coordinate at a window edge, that
						// velocity component is negated, so the card bounces.
						card.VX = card.X != new_x ? card.VX * -1.0f : card.VX;
						card.VY = card.Y != new_y ? card.VY * -1.0f : card.VY;

						if ( card.Y > _bottomAreaBoundary)
						{
							card.ResetPosition();
							_SetIdleChoicesTouchable(true);
							card.State = CardState.IDLE;
							card.IsFocus = false;
							card.SetHighlighted(false);
						}
					}

					// Dragged cards are tested as well as shot ones, so simply dragging onto the
					// boundary also counts as an answer.
					if (card.State == CardState.SHOOT || card.State == CardState.DRAG)
					{
						if (HitTest(card, targetBoundary))
						{
							// A matching Key hides the card and scores it; a mismatch sends it
							// home, marks it wrong and tells the speed manager.
							if (card.Key == targetCard.Key)
							{
								card.AddTouchEventListener(DragAndDrop, false);
								card.IsFocus = false;
								card.IsVisible = false;
								card.State = CardState.IDLE;
								
								CorrectAnswer();
							}
							else
							{
								card.IsFocus = false;
								card.ResetPosition();
								card.SetIncorrect();
								_SetIdleChoicesTouchable(true);
								ResetCards();
								card.State = CardState.IDLE;
								speed.SetIncorrect();
								targetCard.SetIncorrectColor();
								IncorrectAnswer();
							}
							AnyUserAnswer();
						}
					}
				}
			}

			// This runs on every frame in which the scale is at or above 1.0, and each time asks
			// for a rebound and records a miss.
			if (_currentScale >= _maxScaleThreshold)
			{
				speed.SetBoundaryRebound();

				if (targetCard != null)
				{
					targetCard.SetIncorrectColor();
				}
				IncorrectAnswer();
				
			}
		}

		void _EnableMovement(bool enable)
		{
			// The flag keeps _CalculateMovement subscribed at most once and makes repeated calls
			// do nothing.
			if (enable && !_movementEnabled)
			{
				LogicFrameController.OnLogicFrame += _CalculateMovement;
				_movementEnabled = true;
				return;
			}

			if (!enable && _movementEnabled)
			{
				LogicFrameController.OnLogicFrame -= _CalculateMovement;
				_movementEnabled = false;
				return;
			}
		}

		public  void SentenceCorrectSequence()
		{
			OnSequenceComplete(targetCard);
		}

		public void OnSequenceComplete(ISprite sender)
		{
			NextQuestion();
		}

		public void OnNextButton(ISprite sender)
		{
			NextQuestion();
		}

		protected override void StartEndTransition()
		{
			base.OnEndTransitionFinished(stage, new SpriteSequenceEventEventArgs());
		}

		public void NextQuestion()
		{
			// The old target and grid are destroyed before the batch for the next index is built,
			// so only one set of cards stays on the layer.
			targetCard.Destroy();
			GameObjectHelper.DestroySpriteList(choiceCards);

			_currentBatchIndex = MathHelper.LoopIterator(_currentBatchIndex + 1, 0, QuestionData.Count - 1);

			targetCard = _CreateBatch();
		}

		public override void CorrectAnswer()
		{
			base.CorrectAnswer();
			 
			// The round ends once the score reaches the number of questions, or when the debug
			// bypass is set; movement stops before completion is signalled.
			if (_score >= QuestionData.Count || Config.MainConfig.Debug.IsGameBypassed)
			{
				_EnableMovement(false);
				base._OnNextButtonOnGameComplete();
				UnloadBackgroundObjects();
			}
			else
			{
				speed.SetCorrect();
				hud.ResetTimer(1);
				hud.StartTimer();
				SentenceCorrectSequence();
				return;
			}
		}

		public override void IncorrectAnswer()
		{
			base.IncorrectAnswer();
		}
		public void GameOver()
		{
			_EnableMovement(false);
			
		}

		protected override void UnloadBackgroundObjects()
		{
			questionManager?.Destroy();
			base.UnloadBackgroundObjects();
		}

		private void _DestroyAllGameObjects()
		{
			GameObjectHelper.DestroySpriteList(choiceCards);
			targetCard?.Destroy();
		}

		private void _CleanUpOnExit()
		{
			hud.TIME_OUT -= _OnCountDownTimeOut;
			_DestroyAllGameObjects();
			questionManager.Destroy();
		}

		public override void Destroy()
		{
			// The frame handler is removed before the cards are destroyed, so no logic frame runs
			// against destroyed sprites.
			speed.Destroy();
			_EnableMovement(false);
			_CleanUpOnExit();
			base.Destroy();
		}

		public override void Pause()
		{
			_EnableMovement(false);
			speed.OnPause();
			base.Pause();
		}

		public override void Resume()
		{
			// Movement and speed are not restarted after the level has been completed.
			if (!IsLevelComplete)
			{
				_EnableMovement(true);
				speed.OnResume();
			}
			base.Resume();
		}

		/// <summary>
		/// A timeout records a miss and marks every choice card and the target as incorrect; the
		/// timer is not restarted here.
		/// </summary>
		void _OnCountDownTimeOut(object sender, EventArgs args)
		{
			ResetCards();
			IncorrectAnswer();
			foreach (var card in choiceCards)
			{
				card.SetIncorrect();
			}
			targetCard.SetIncorrect();
			return;
		}

		public override void OnCountdownTimerEnabledChange()
		{
			// The HUD is always given true, whatever setting triggered this call.
			hud.OnCountdownTimerEnabledChange(true);
		}
	}

}
