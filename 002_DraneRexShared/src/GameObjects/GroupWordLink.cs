/*
 * Lays out one grammar question as word cards that the player links, by touching or dragging
 * across them, in the order of the correct phrases. Cards move between four lists: cardList holds
 * active cards in word-index order, cardListCorrect those below CountCorrectPhrases,
 * cardListInTransition fading distractors, and cardListPooled deactivated cards reused by the next
 * Reset. Each match in _Swipe advances _currentWordIndex and redraws the dotted link line to the
 * finger. After the last correct phrase, distractors fade, the correct cards tween onto
 * SentenceInBox, the box throbs and the group raises its own sequence-complete event.
 * ActivateGroup enables touch after construction or Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DraneRex.Shared.Audio;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.TextToSpeech;

using SkiaSharp;

namespace DraneRex.Shared.GameObjects
{
	public class GroupWordLink : Card, ISprite
	{
		/// <summary>
		/// Question being shown; it supplies the phrase texts, the correct and total phrase counts
		/// and the spoken text of the whole sentence.
		/// </summary>
		private QuestionModelGrammar qData;
		private int groupIndex;
		/// <summary>
		/// One slot per correct phrase, indexed by card WordIndex, giving where each correct card
		/// lands over SentenceInBox; rebuilt by _CreateSentenceInBox from cardListCorrect.
		/// </summary>
		private List<Point2D> CorrectSentenceDestinationPoints = new List<Point2D>();
		private List<Card> cardList;
		private List<Card> cardListInTransition;
		private List<Card> cardListPooled;
		protected List<Card> cardListCorrect;
		private Sprite mainCardLayer;
		private Sprite staticLayer;
		public PassageBoxSetCorrect SentenceInBox;
		protected LinePath linkLine;
		protected Point2D fingerCoords = new Point2D(0, 0);
		/// <summary>
		/// Count of correct phrases linked so far, which is also the index of the phrase the next
		/// touch must match; it is 0 after Reset or a time-out.
		/// </summary>
		protected int _currentWordIndex;
		public bool IsFingerDown;
		/// <summary>
		/// True only while at least one active card exists and the first one is fully opaque.
		/// </summary>
		public bool IsLineLinkActive => cardList.Count > 0 && cardList[0].Alpha == 1 ? true : false;
		public event GroupEventHandler CorrectSentence;
		public event GroupEventHandler CorrectAnswer;
		public event GroupEventHandler IncorrectAnswer;

		public override string SpokenTextValue => this.qData.SpokenTextValue;

		// Constructors -----------------------------------------------------------------
		public GroupWordLink(CanvasProperties canvasProps, SprArgs sprArgs, QuestionModelGrammar qData, int grpIndex, ObjectUseMode groupMode = ObjectUseMode.GAME) : base(canvasProps, sprArgs)
		{
			this.mainCardLayer = new Sprite();
			this.staticLayer = new Sprite();

			this.qData = qData;
			this.groupIndex = grpIndex;

			// staticLayer is added first so its children sit below mainCardLayer, which
			// _DestroyChoices relies on when it moves fading distractors there.
			this.AddChild(this.staticLayer);
			this.AddChild(this.mainCardLayer);
			this.cardList = new List<Card>(this.qData.CountAllPhrases);
			this.cardListInTransition = new List<Card>(this.qData.CountAllPhrases);
			this.cardListPooled = new List<Card>(this.qData.CountAllPhrases);
			this.cardListCorrect = new List<Card>(this.qData.CountCorrectPhrases);

			// Cards must exist before the link line, which starts at the first card's centre, and
			// before SentenceInBox, whose destination slots are computed from cardListCorrect.
			this._CreateCards(groupMode);
			this.linkLine = this._CreateLinkLine();
			this.mainCardLayer.AddChild(this.linkLine);
			// Called after the cards were added to mainCardLayer, so the line is moved behind
			// them.
			this.linkLine.ToBack();

			this.SentenceInBox = this._CreateSentenceInBox();
		}

		public virtual GroupWordLink Reset(CanvasProperties canvasProps, SprArgs sprArgs, QuestionModelGrammar qData, int grpIndex, ObjectUseMode groupMode = ObjectUseMode.GAME)
		{
			this.Reset(canvasProps, sprArgs);

			this.qData = qData;
			this.IsFingerDown = false;
			this.groupIndex = grpIndex;
			this._currentWordIndex = 0;
			// Every card, including ones still fading, goes back to the pool so _CreateCards below
			// reuses them instead of allocating new ones.
			this._PoolAllCards();
			// Undoes any Y tween applied by MoveGroupToCenter or MoveGroupToCenterNoThrob.
			this.mainCardLayer.Y = 0;
			this._CreateCards(groupMode);

			// Set line link position correctly to first card in group
			this.linkLine.X = this.cardList[0].CenterX;
			this.linkLine.Y = this.cardList[0].CenterY;
			this.linkLine.ResetPath();

			// Reuses the existing box with the new question and recomputes the destination slots
			// for the new correct cards.
			this.SentenceInBox = this._CreateSentenceInBox();
			this.linkLine.IsVisible = true;

			return this;
		}

		private void _CreateCards(ObjectUseMode groupMode)
		{
			// One card per phrase: an index below CountCorrectPhrases is a correct phrase and
			// anything from there up is a distractor, e.g. 5 phrases with 3 correct gives cards 0
			// to 2 correct and 3 to 4 distractors.
			for (int i = 0; i < this.qData.CountAllPhrases; i++)
			{
				// The card at CorrectOptionIndex and every distractor (index at or past
				// CountCorrectPhrases) get the INCORRECT colour scheme; the rest are CHOICE, each
				// with a tutorial variant.
				CardConfiguration cardConfiguration = new CardConfiguration(this.qData.CorrectOptionIndex == i || i >= this.qData.CountCorrectPhrases
					? groupMode == ObjectUseMode.GAME ? CardColorMode.INCORRECT : CardColorMode.TUT_OBJECT
					: groupMode == ObjectUseMode.GAME ? CardColorMode.CHOICE : CardColorMode.TUT_CHOICE)
				{ BatchIndex = this.groupIndex};

				SprArgs sprArgs = new SprArgs()
				{
					X = 0,
					Y = 0,
					W = this.CanvasProps.Window.ContentWidth,
					H = this.CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN,
					ScaleAnchorY = 0.5f,
					ScaleAnchorX = 0.5f,
					Radius = this.CanvasProps.Dims.RADIUS_MAIN
				};

				CardWordLink cardWordLink;
				// Pooled cards are taken from the front of the pool and reset to this question's
				// phrase; a new card is built only when the pool is empty. The trailing i gives
				// each card its position among the phrases.
				if (this.cardListPooled.Count > 0)
				{
					cardWordLink = (CardWordLink)this.cardListPooled[0];
					cardWordLink.Reset(this.CanvasProps, sprArgs, this.qData.FalseOrCorrectPhraseAsWrittenAt(i), this.qData.FalseOrCorrectPhraseAsPronouncedAt(i), cardConfiguration, i);
					this.cardListPooled.RemoveAt(0);
				}
				else
				{
					cardWordLink = new CardWordLink(this.CanvasProps, sprArgs, this.qData.FalseOrCorrectPhraseAsWrittenAt(i), this.qData.FalseOrCorrectPhraseAsPronouncedAt(i), cardConfiguration, i);
				}

				this.mainCardLayer.AddChild(cardWordLink);
				this.mainCardLayer.IsVisible = true;
				this.cardList.Add(cardWordLink);
			}

			if (this.SentenceInBox != null) { this.SentenceInBox.IsVisible = false; }
			// Filters on WordIndex while keeping cardList order, so cardListCorrect[k] is the card
			// for correct phrase k; with 3 correct phrases it holds the cards with WordIndex 0, 1
			// and 2.
			this.cardListCorrect = (from x in this.cardList where x.WordIndex < this.qData.CountCorrectPhrases select x).ToList();

			// Called last, once every card has been added and sized.
			this.SetCardPositions();
		}

		private PassageBoxSetCorrect _CreateSentenceInBox()
		{
			SprArgs sprArgs = new SprArgs()
			{
				X = 0,
				Y = 0,
				W = this._w,
				H = this.CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN,
				Radius = this.CanvasProps.Dims.RADIUS_MAIN,
				ScaleAnchorY = 0.5f,
				ScaleAnchorX = 0.5f
			};

			// Reset Sentence In Box
			if (this.SentenceInBox != null)
			{
				this.SentenceInBox.Reset(this.CanvasProps, sprArgs, new CardConfiguration(CardColorMode.CORRECT), this.qData);
			}
			else
			{
				this.SentenceInBox = new PassageBoxSetCorrect(this.CanvasProps, sprArgs, new CardConfiguration(CardColorMode.CORRECT), this.qData);
			}
			// Hidden until the correct cards reach their slots; _OnCardsInGroupPosition or
			// _OnGroupAtCenter shows it.
			this.SentenceInBox.IsVisible = false;
			this.mainCardLayer.AddChild(this.SentenceInBox);

			// Needs cardListCorrect already filled; the points are later looked up by WordIndex,
			// so there must be one per correct card.
			this.CorrectSentenceDestinationPoints = GameObjectHelper.CalculateIndividualDestinationWordPositionsRelativeToPassageBox(
				this.CanvasProps,
				this.cardListCorrect,
				this.SentenceInBox,
				0, 0, // x & y
				this.W,
				this.H,
				AlignmentHorizontal.LEFT,
				AlignmentVertical.TOP);

			return this.SentenceInBox;
		}

		protected virtual void SetCardPositions()
		{
			// Shuffles a copy so cardList keeps its word-index order, which _Swipe,
			// _DestroyChoices and MoveCardsToFormGroup depend on; only the on-screen layout is
			// random.
			List<Card> cardListShuffled = TableHelper.ShuffleListIntoNewList<Card>(this.cardList); 
			GameObjectHelper.SetCardsAtRandomPositions<Card>(this.CanvasProps, cardListShuffled, 0f, 0f, this.W, this.H);
		}

		private LinePath _CreateLinkLine()
		{
			SprArgs sprArgs = new SprArgs();
			sprArgs.X = this.cardList[0].CenterX;
			sprArgs.Y = this.cardList[0].CenterY;
			// A zero-length dash with a round cap draws a dot of LINE_LINK_DIAMETER, repeated
			// every LINE_LINK_GAP along the path, so the link shows as a dotted line.
			PaintAttributes paint = new PaintAttributes()
			{
				Stroke = new SKPaint()
				{
					Style = SKPaintStyle.Stroke,
					Color = DraneRex.Shared.GameConfig.ColorConfig.GameLinkLine,
					StrokeWidth = this.CanvasProps.Dims.LINE_LINK_DIAMETER,
					StrokeCap = SKStrokeCap.Round,
					PathEffect = SKPathEffect.CreateDash(new float[] { 0, this.CanvasProps.Dims.LINE_LINK_GAP }, 0)
				}
			};

			return new LinePath(sprArgs, paint);
		}

		public virtual void SetFingerCoordinates(float x, float y)
		{
			// Coordinates are stored as given and later passed to AddGlobalPointToPath; the
			// tutorial subclass converts them to group-local values instead.
			this.fingerCoords.X = x;
			this.fingerCoords.Y = y;
			this.IsFingerDown = true;
			this._CalculateLineLink();
		}

		protected virtual void AddFingerCoordinatesToLine()
		{
			this.linkLine.AddGlobalPointToPath(this.fingerCoords.X, this.fingerCoords.Y);
		}

		public void FingerUp()
		{
			// Redrawing on release drops the segment that followed the finger.
			this.IsFingerDown = false;
			this._CalculateLineLink();
		}

		// line is drawn and destroyed,
		protected virtual void _CalculateLineLink()
		{
			// Skipped when cardListCorrect is empty, as after _PoolAllCards. The path is drawn
			// from two linked cards up, or from one while the finger is down: with
			// _currentWordIndex 2 and the finger down it runs card 0, card 1, finger; after
			// release, card 0, card 1.
			if (this.linkLine != null && this.cardListCorrect.Count > 0)
			{
				if (this._currentWordIndex > 1 || (this.IsFingerDown && this._currentWordIndex == 1))
				{
					this.linkLine.ClearPath();

					// Populate line link with coordinates (Not destroyed if animations are happening over it)
					for (int i = 0; i < this._currentWordIndex; i++)
					{
						if (i < this.cardListCorrect.Count)
						{
							this.linkLine.AddToPath(this.cardListCorrect[i].CenterX, this.cardListCorrect[i].CenterY);
						}
					}

					// Draw line to finger position
					if (this.IsFingerDown && this._currentWordIndex < this.qData.CountCorrectPhrases)
					{
						// No finger segment is added once every correct phrase is linked.
						this.AddFingerCoordinatesToLine();
					}

					// Draw Line
					this.linkLine.SetPath();
					return;
				}
			}

			// With one card linked and the finger lifted, a single point has nothing to join, so
			// the path is reset; with nothing linked neither branch changes the line.
			if (!this.IsFingerDown && this._currentWordIndex == 1)
			{
				this.linkLine?.ResetPath();
			}
		}

		// Incorrect Sentence Choice Animation-------------------------------------------------
		private void _DestroyChoices()
		{
			// Walks from the end down to CountCorrectPhrases so RemoveAt keeps lower indices
			// valid, removing each distractor while the correct cards, which the swap check keeps
			// in the first slots, stay; e.g. 5 phrases with 3 correct removes index 4 then 3.
			for (int i = this.cardList.Count - 1; i >= this.qData.CountCorrectPhrases; i--)
			{
				Card card = this.cardList[i];
				card.AddTouchEventListener(this._Swipe, false);
				this.cardList.RemoveAt(i);
				this.cardListInTransition.Add(card);

				this.mainCardLayer.RemoveChild(card); // So incorrect options stay below the correct layer
				this.staticLayer.AddChild(card);

				card.FadeOutAndDestroy();
				// Once the fade finishes, _DestroySprite moves the card from cardListInTransition
				// to the pool.
				card.SPRITE_READY_TO_BE_DESTROYED += this._DestroySprite;
			}
		}

		private void _DestroySprite(ISprite sender, SpriteSequenceEventEventArgs e)
		{
			Card card = (Card)sender;
			this.cardListInTransition.Remove(card);
			this.cardListPooled.Add(card);
			card.Deactivate();
			// Unsubscribing here keeps a reused card from calling this handler again after a later
			// fade.
			card.SPRITE_READY_TO_BE_DESTROYED -= this._DestroySprite;
		}
		// 2 green boxes---------------------------------------------------------------------

		public void OnCountDownTimeOut()
		{
			// Every active card is marked incorrect and set back to IDLE; cards below
			// _currentWordIndex were taken off touch when linked, so touch is turned back on for
			// them, relying on cardList being in link order.
			for (int i = 0; i < this.cardList.Count; i++)
			{
				Card card = this.cardList[i];
				if (i < this._currentWordIndex)
				{
					card.AddTouchEventListener(this._Swipe, true);
				}
				card.SetIncorrect();
				card.State = CardState.IDLE;
			}

			// Progress and the line start over, so the next touch must match the first phrase
			// again.
			this._currentWordIndex = 0;
			this.IsFingerDown = false;
			this.linkLine.ResetPath();
		}

		public void SetToUntouchedPosition()
		{
		}

		// Group correct and throb animation --------------------------------------------------
		public void MoveCardsToFormGroup()
		{
			// Remove link line - but should not be destroyed!
			if (this.linkLine != null) { this.linkLine.IsVisible = false; }

			// reset option positions to form correct sentence
			for (int i = this.qData.CountCorrectPhrases - 1; i >= 0; i--)
			{
				// The first CountCorrectPhrases slots of cardList hold the correct cards in word
				// order; the loop runs from the last one down to index 0.
				Card card = this.cardList[i];
				this._MoveIndividualCardToGroupPosition(card, i);
			}
		}

		private void _MoveIndividualCardToGroupPosition(Card card, int index)
		{
			// The slot comes from the card's WordIndex rather than from the loop index.
			Point2D destination = this.CorrectSentenceDestinationPoints[card.WordIndex];
			ColorConfigExtensions.SetTempCardPaintAttributes(card.PaintProperties, CardColorMode.CORRECT_HIGHLIGHTED);
			card.CreateTween(new TweenArgs()
			{
				TweenValues = new TweenValues { X = destination.X, Y = destination.Y },
				Duration = 300,
				TweenProperties = new TweenProperties { Ease = EaseType.IN_OUT_SINE }
			});

			// Only index 0 gets the completion hook; every card shares the same tween duration, so
			// its finish stands for the group.
			if (index == 0) { card.SPRITE_SEQUENCE_COMPLETE += this._OnCardsInGroupPosition; }
		}

		private void _OnCardsInGroupPosition(ISprite sender, SpriteSequenceEventEventArgs e)
		{
			// Unsubscribes first so the card does not call this again when reused from the pool.
			sender.SPRITE_SEQUENCE_COMPLETE -= this._OnCardsInGroupPosition;
			// The box is shown before the cards go to the pool, so it carries the finished
			// sentence from here on.
			this.SentenceInBox.IsVisible = true;
			this._ThrobGroup();

			if (this.linkLine != null) { this.linkLine.IsVisible = false; }
			this._PoolAllCards(); // So they don't slow things down
		}

		public virtual void MakeOptionCardsAppear(bool isGrowWhenAppears)
		{
			// Does nothing when isGrowWhenAppears is false.
			if (isGrowWhenAppears)
			{
				foreach (Card card in this.cardList)
				{
					card.MakeAppear();
				}
			}
		}

		// Actions and Timeline-----------------------------------------------------------
		public void MoveGroupToCenter(float y)
		{
			// Tweens the whole card layer, including SentenceInBox and the link line, to the given
			// Y; Reset puts it back to 0.
			this.mainCardLayer.CreateTween(new TweenArgs()
			{
				TweenValues = new TweenValues { Y = y },
				Duration = 300,
				TweenProperties = new TweenProperties { Ease = EaseType.IN_OUT_SINE }
			});

			this.mainCardLayer.SPRITE_SEQUENCE_COMPLETE += this._OnGroupAtCenter;
		}

		private void _OnGroupAtCenter(ISprite sender, SpriteSequenceEventEventArgs e)
		{
			sender.SPRITE_SEQUENCE_COMPLETE -= this._OnGroupAtCenter;
			// Same ending as _OnCardsInGroupPosition but without hiding the link line.
			this.SentenceInBox.IsVisible = true;
			this._ThrobGroup();
			this._PoolAllCards(); // So they don't slow things down
		}

        private void _OnGroupAtCenterNoThrob(ISprite sender, SpriteSequenceEventEventArgs e)
        {
            // Unlike _OnGroupAtCenter, this neither shows nor throbs SentenceInBox, so no group
            // sequence-complete event follows.
            sender.SPRITE_SEQUENCE_COMPLETE -= this._OnGroupAtCenterNoThrob;
            this._PoolAllCards(); // So they don't slow things down
        }

        public void MoveGroupToCenterNoThrob(float y)
        {
            this.mainCardLayer.CreateTween(new TweenArgs()
            {
                TweenValues = new TweenValues { Y = y },
                Duration = 300,
                TweenProperties = new TweenProperties { Ease = EaseType.IN_OUT_SINE }
            });

            this.mainCardLayer.SPRITE_SEQUENCE_COMPLETE += this._OnGroupAtCenterNoThrob;
        }

        // Correct Sentence ----------------------------------------------------------------
        private void _ThrobGroup()
		{
			// Throb Correct Sentence Box
			this.SentenceInBox.SetCorrect();
			// The box's sequence completion is forwarded as this group's own through
			// _OnGroupThrobbed.
			this.SentenceInBox.SPRITE_SEQUENCE_COMPLETE += this._OnGroupThrobbed;
		}

		private void _OnGroupThrobbed(ISprite sender, SpriteSequenceEventEventArgs e)
		{
			sender.SPRITE_SEQUENCE_COMPLETE -= this._OnGroupThrobbed;
			this.InvokeSpriteSequenceComplete();
		}

		// Words-----------------------------------------------------------------------
		private void _DuplicateWordCardSwapCheck(Card card, int currentWordIndex)
		{
			// _Swipe matches by text, so the pressed card may carry the expected phrase but sit in
			// another slot, such as a second "the". Pressed WordIndex 3 with currentWordIndex 0
			// swaps cardList[0] and [3]; cardListCorrect[0] gets the pressed card and, as 3 is a
			// correct slot, cardListCorrect[3] the displaced one; renumbering then gives them
			// WordIndex 0 and 3.
			int indexOfCardPressed = card.WordIndex;
			if (indexOfCardPressed != currentWordIndex) //  i.e. the card in currentWordIndex place is not correct/touchable
			{
				// Swap the buttons in the lists 
				Card cardInCurrentWordIndex = this.cardList[currentWordIndex];
				this.cardList[currentWordIndex] = card;
				this.cardList[indexOfCardPressed] = cardInCurrentWordIndex;

				// Swap the buttons in the main correct sentence stuff
				this.cardListCorrect[currentWordIndex] = card;

				// (Maintaining the card list will keep the throbbing visual acurate)
				if (indexOfCardPressed < this.qData.CountCorrectPhrases)
				{
					// A distractor with the same text has no slot in cardListCorrect, so only
					// cardList receives the displaced card.
					this.cardListCorrect[indexOfCardPressed] = cardInCurrentWordIndex;
				}

				// Update all the card's word indexes to their new positions
				for (int i = 0; i < this.cardList.Count; i++)
				{
					// Makes WordIndex equal to list position again, which the slot lookup in
					// _MoveIndividualCardToGroupPosition assumes.
					this.cardList[i].WordIndex = i;
				}
			}
		}

		public void SpeakCurrentSentence()
		{
			string textToSpeak = this.qData.SpokenTextValue;
			// True is passed exactly when the question is on conversation line A.
			int tempInt = this.qData.ConversationLine == ConversationLineType.A ? 1 : 0;
			TextToSpeechPlayer.Speak(textToSpeak, tempInt == 1); // Opposite natlang to text displayed
		}

		private void _Swipe(ISprite card, SpriteTouchedEventArgs e)
		{
			switch (e.EventType)
			{
				// Only touch-down and touch-move are handled; other event types are ignored.
				case SpriteTouchedEventType.TOUCH_DOWN:
				// TOUCH_MOVED is handled like TOUCH_DOWN, so the player can link cards by dragging
				// across them.
				case SpriteTouchedEventType.TOUCH_MOVED:

					Card cardPressed = (Card)card;
					if (card.TouchHitTest(e))
					{
						// Stops the event once a card is hit so no sprite beneath it also
						// responds.
						e.StopPropagation = true;
						// Compares text, not the card's index, so any card reading the expected
						// phrase counts, including a duplicate or a distractor with the same text.
						if (cardPressed.Key == this.qData.FalseOrCorrectPhraseAsWrittenAt(this._currentWordIndex))
						{
							// Choices may be mixed up between words an highlights and color is maintained by index
							this._DuplicateWordCardSwapCheck(cardPressed, this._currentWordIndex);
							// Linked cards stop listening, so dragging back over them cannot link
							// them twice.
							cardPressed.SetCorrect(this.qData.IndexInBatch);
							cardPressed.AddTouchEventListener(this._Swipe, false);
							this._currentWordIndex++;
							this.CorrectAnswer?.Invoke(this);

							// All correct phrases are linked: distractors fade, the correct cards
							// move onto the box, and speech is stopped before the whole sentence
							// is spoken.
							if (this._currentWordIndex >= this.qData.CountCorrectPhrases)
							{
								this._DestroyChoices();
								this.MoveCardsToFormGroup(); // Underlying group animation
								TextToSpeechPlayer.Stop();
								this.SpeakCurrentSentence();
								this.CorrectSentence?.Invoke(this);
							}
							else
							{
                                // Speech is stopped on the first link only; later words are spoken
                                // without a Stop call first.
                                if (this._currentWordIndex == 1)
								{ 
									TextToSpeechPlayer.Stop();
								}
								// The hit sound depends on progress against the correct phrase
								// count.
								AudioSFXPlayer.PlayAudio(AudioHelper.GetLinkingHitSound(this._currentWordIndex, this.qData.CountCorrectPhrases));
								this._CalculateLineLink();
								// speak word
								string textToSpeak = cardPressed.SpokenTextValue;
								int tempInt = this.qData.ConversationLine == ConversationLineType.A ? 1 : 0;
								TextToSpeechPlayer.Speak(textToSpeak, tempInt == 1);
							}
						}
						else
						{
							// Incorrect feedback and IncorrectAnswer happen only while the card is
							// IDLE; OnCountDownTimeOut sets cards back to IDLE after SetIncorrect.
							if (cardPressed.State == CardState.IDLE)
							{
								cardPressed.SetIncorrect();
								this.IncorrectAnswer?.Invoke(this);
							}
						}
					}
					break;
			}
		}

        public void PlayLastAudoSound()
        {
            // Replays the hit sound for the current progress without changing any state.
            AudioSFXPlayer.PlayAudio(AudioHelper.GetLinkingHitSound(this._currentWordIndex, this.qData.CountCorrectPhrases));
        }

		public override void MakeExitOnFinishedCorrectAndDestroy()
		{
			this.SentenceInBox.MakeExitOnFinishedCorrectAndDestroy();
			// ReadyToBeDestroyed runs when the box's exit sequence completes.
			this.SentenceInBox.SPRITE_SEQUENCE_COMPLETE += this.ReadyToBeDestroyed;
		}

		public float CorrectSentenceHeight() => this.SentenceInBox.H;

		#region Pooling and Group Destruction
		private void _PoolAllCards()
		{
			// Active and fading cards both go to the pool. Each loses touch and both handlers this
			// class attaches, so a reused card starts without stale callbacks, and is deactivated;
			// iterating from the end keeps RemoveAt indices valid.
			for (int i = this.cardList.Count - 1; i >= 0; i--)
			{
				Card card = this.cardList[i];
				card.AddTouchEventListener(this._Swipe, false);
				card.SPRITE_SEQUENCE_COMPLETE -= this._OnCardsInGroupPosition;
				card.SPRITE_READY_TO_BE_DESTROYED -= this._DestroySprite;
				this.cardList.RemoveAt(i);
				this.cardListPooled.Add(card);
				card.Deactivate();
			}
			for (int i = this.cardListInTransition.Count - 1; i >= 0; i--)
			{
				Card card = this.cardListInTransition[i];
				card.AddTouchEventListener(this._Swipe, false);
				card.SPRITE_SEQUENCE_COMPLETE -= this._OnCardsInGroupPosition;
				card.SPRITE_READY_TO_BE_DESTROYED -= this._DestroySprite;
				this.cardListInTransition.RemoveAt(i);
				this.cardListPooled.Add(card);
				card.Deactivate();
			}

			// Emptying it also makes _CalculateLineLink skip drawing until new cards are created.
			this.cardListCorrect.Clear(); // constant list length used for checking
		}

		public virtual void ActivateGroup()
		{
			// Turns touch on for cardList only; fading and pooled cards are left as they are.
			GameObjectHelper.SetSpriteGroupTouchable<Card>(this.cardList, this._Swipe, true);
		}

		public override void Deactivate()
		{
			GameObjectHelper.SetSpriteGroupTouchable<Card>(this.cardList, this._Swipe, false);
			GameObjectHelper.SetSpriteGroupTouchable<Card>(this.cardListPooled, this._Swipe, false);
			// Box handlers are removed and the box hidden before the cards are pooled and the base
			// deactivates.
			this.SentenceInBox.SPRITE_SEQUENCE_COMPLETE -= this._OnGroupAtCenter;
			this.SentenceInBox.SPRITE_SEQUENCE_COMPLETE -= this._OnGroupThrobbed;
			this.SentenceInBox.IsVisible = false;
			this._PoolAllCards();
			base.Deactivate();
		}

		// Memory Cleanup -----------------------------------------------------------
		private void _RemoveGroupListeners(List<Card> grp)
		{
			for (int i = grp.Count - 1; i >= 0; i--)
			{
				grp[i].SPRITE_SEQUENCE_COMPLETE -= this._OnCardsInGroupPosition;
				grp[i].SPRITE_READY_TO_BE_DESTROYED -= this._DestroySprite;
			}
		}

		private void _RemoveAllListeners()
		{
			this._RemoveGroupListeners(this.cardListInTransition);
			this._RemoveGroupListeners(this.cardListPooled);
			this._RemoveGroupListeners(this.cardList);
			this._RemoveGroupListeners(this.cardListCorrect);
		}
		private void _DestroyAllGroups()
		{
			GameObjectHelper.DestroySpriteList(this.cardListInTransition);
			GameObjectHelper.DestroySpriteList(this.cardListPooled);
			GameObjectHelper.DestroySpriteList(this.cardList);
			GameObjectHelper.DestroySpriteList(this.cardListCorrect);
		}

		public override void Destroy()
		{
			// Touch and sequence handlers are detached before the card lists are destroyed, and
			// base.Destroy runs last.
			this.mainCardLayer.SPRITE_SEQUENCE_COMPLETE -= this._OnGroupAtCenter;
			this.mainCardLayer.SPRITE_SEQUENCE_COMPLETE -= this._OnGroupThrobbed;
			// Turn off events
			GameObjectHelper.SetSpriteGroupTouchable<Card>(this.cardList, this._Swipe, false);
			GameObjectHelper.SetSpriteGroupTouchable<Card>(this.cardListPooled, this._Swipe, false);

			// Breakdown these Groups
			this._DestroyAllGroups();
			this._RemoveAllListeners();

			base.Destroy();
		}
		#endregion
	}
}
