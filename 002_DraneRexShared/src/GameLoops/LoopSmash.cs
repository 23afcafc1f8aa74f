/*
 * Runs a grammar game in which sentence lines scroll down toward a boundary and the player flings
 * word cards up into the lowest line. Lines live in lineLayer, which moves down each logic frame
 * by the GameSpeedManager's speed. New lines are stacked above the highest one so the space above
 * the window stays filled. Each frame, _CalculateMovement moves any flung card, checks whether it
 * reached the current line, and sends correct, incorrect or boundary-rebound outcomes to the base
 * GameLoop and the speed manager. Answered lines go to a transition list, while lines and choice
 * cards are pooled and reused. Movement runs only while _CalculateMovement is subscribed to
 * LogicFrameController.OnLogicFrame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Audio;
using DraneRex.Shared.Config;
using System.Threading.Tasks;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.ViewModels;
using Xamarin.Essentials;
using DraneRex.Shared.TextToSpeech;
using DraneRex.Shared.Models;

namespace DraneRex.Shared.GameLoops {
	/// <summary>
	/// Game loop for the smash mode: sentence lines fall toward a boundary line, and the player
	/// drags or flings one of the word cards into the current line.
	/// </summary>
	public class LoopSmash : GameLoop, IGameLoop {
		# region Private Properties
		
        /// <summary>
        /// Supplies the question data. Each line takes the question at _nextNewSentenceIndex, and
        /// each choice set takes the question at _currentSentenceIndex.
        /// </summary>
        private QuestionManagerGrammar questionManager;
        /// <summary>
        /// Unanswered lines in layer coordinates: index 0 is the current (lowest) line, and each
        /// later entry sits higher on screen.
        /// </summary>
        private List<PassageBoxSmash> activeLines = new List<PassageBoxSmash>(preloadLineCount);
        /// <summary>
        /// Spare lines kept off screen for reuse. _CreateLine takes from the end, so the pool is
        /// last in, first out.
        /// </summary>
        private List<PassageBoxSmash> pooledLines = new List<PassageBoxSmash>(2);
        /// <summary>
        /// Answered lines still on screen. They are held here until they fade out or until the next
        /// batch starts, then pooled.
        /// </summary>
        private List<PassageBoxSmash> correctLinesInTransition = new List<PassageBoxSmash>(2);

        /// <summary>
        /// Number of lines stacked upward when the loop is built.
        /// </summary>
        private const int preloadLineCount = 10;

        /// <summary>
        /// Choice cards for the current question. The last one created holds the target phrase.
        /// </summary>
        private List<CardWordOption> activeChoices = new List<CardWordOption>(3);
        private List<CardWordOption> pooledChoices = new List<CardWordOption>(3);
		
		/// <summary>
		/// Index of the question the player is answering. It is incremented in CorrectAnswer,
		/// before new choices are built.
		/// </summary>
		private int _currentSentenceIndex = 0;
		/// <summary>
		/// Index of the question the next created line will use. After preloading it is ten ahead
		/// of the current index.
		/// </summary>
		private int _nextNewSentenceIndex = 0;

		/// <summary>
		/// Window top, in screen space. Subtracting lineLayer.Y converts it to layer coordinates,
		/// which is how the movement code compares it with line positions.
		/// </summary>
		private float _lineTopThreshold;
		
		/// <summary>
		/// Y above which lines must stay. A line whose bottom passes it triggers a boundary
		/// rebound, and a card released below it counts as not thrown.
		/// </summary>
		private float _bottomAreaBoundary;

		/// <summary>
		/// Cap on a flung card's movement per axis per frame, before the frame-time scale is
		/// applied.
		/// </summary>
		private float _maxShootingSpeed;
		
		#endregion
		
		#region GameObjects
		
		/// <summary>
		/// Visual marker drawn along _bottomAreaBoundary. It turns to the incorrect colour on a
		/// rebound and is hidden at the end of the game.
		/// </summary>
		private ThresholdLine thresholdLine;

		/// <summary>
		/// Gives the per-frame scroll speed. Speed changes are reported to it on correct,
		/// incorrect, off-screen and rebound events.
		/// </summary>
		private GameSpeedManager speed;

		/// <summary>
		/// Parent of all active lines. Moving its Y scrolls every line at once.
		/// </summary>
		private Sprite lineLayer;
		
		#endregion

		#region Private Properties
		
		private float _pad;
		
		/// <summary>
		/// Width of one choice card: two cards side by side plus one pad fill the content width.
		/// </summary>
		private float _choiceCardWidth;
		
		/// <summary>
		/// Batch colour counter. SetLineCurrent increases it after the last line of each batch.
		/// </summary>
		private int _colorIndex;
		
		/// <summary>
		/// The card being dragged or flung in the current frame, or null.
		/// </summary>
		private CardWordAbstract cardShooting;
		
		/// <summary>
		/// Alternates between two wall-bounce sounds. Its value cycles 0, 1, 0.
		/// </summary>
		private int bounceCount = 0;

		
		#endregion
		
		#region Private GameObjects

		/// <summary>
		/// Caches the unshuffled choice positions for each number of choices, so the layout is
		/// computed once per count.
		/// </summary>
		private Dictionary<int, List<Point2D>> StandardPositions = new Dictionary<int, List<Point2D>>();
		
		#endregion
		
		#region Constructors

        public LoopSmash(UnitData data, QuestionManagerGrammar questionManager, CanvasConfig canvasConfig, NativeViewsOnCanvasDimensions nativeElements, bool IsShowGamplayTutorialAtStart) :
            base(data, canvasConfig, nativeElements, IsShowGamplayTutorialAtStart)
		{
            // The order of the steps below matters. _bottomAreaBoundary and _choiceCardWidth must
            // exist before _CreateChoices, lineLayer must exist before _PreloadLines, and speed
            // must be set before movement is enabled because _CalculateMovement reads it.
            this.questionManager = questionManager;
            
			_pad = CanvasProps.Dims.PADDING_MAIN;
			
			// The shooting cap scales with the screen: ContentWidth times a ratio.
			_maxShootingSpeed = ContentWidth * CanvasProps.Dims.MAX_SHOOTING_WINDOW_RATIO;
			
			// The return value is ignored here; the call is made to fill _choiceCardWidth.
			_GetChoiceCardWidth();
			
			_lineTopThreshold = WindowTop;
			
			// Reserves room under the boundary for two rows of choice cards with padding, plus the
			// stroke width of the boundary line.
			_bottomAreaBoundary = ContentBottom - 2f * _pad - 2f * CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN - CanvasProps.Dims.BOUNDARY_SMASH_LINE_STROKE_WIDTH;
			
			// The line is placed half a stroke below the boundary, so its stroke sits just under
			// _bottomAreaBoundary.
			thresholdLine = new ThresholdLine(CanvasProps,
			                                  new SprArgs {Y = _bottomAreaBoundary + CanvasProps.Dims.BOUNDARY_SMASH_LINE_STROKE_WIDTH * 0.5f, X = ContentLeft, W = CanvasProps.Dims.BOUNDARY_SMASH_LINE_STROKE_WIDTH, H = CanvasProps.Dims.BOUNDARY_SMASH_LINE_STROKE_WIDTH });
			// The horizontal path spans the full content width from the line's left edge.
			thresholdLine.SetPath(new List<Vertex> {new Vertex(0,0),new Vertex(ContentWidth,0) });
			
			gameLayer.AddChild(thresholdLine);
			
			lineLayer = new Sprite();
			// lineLayer is added after the threshold line.
			gameLayer.AddChild(lineLayer);
			
			// Fills the stack of lines starting just above the window top, which also makes the
			// first line current.
			_PreloadLines();

            _CreateChoices();
			_SetChoicesTouchable(true);

            // The speed manager is given the distance from window top to boundary and the streak
            // needed to finish.
            speed = new GameSpeedManager(GameSpeedMode.SMASH, (_bottomAreaBoundary - WindowTop), unitData.StreakRequired);
            
            _EnableMovement(true);
        }

        #endregion
        
        /// <summary>
        /// Preloads questions before the loop exists, using the buffer counts defined in the base
        /// class.
        /// </summary>
        public static async Task<IQuestionManager> PreloadStaticDataAsync(UnitData unitData) {
            return await QuestionManagerGrammar.PreloadStaticDataAsync(unitData, preloadDataCount, bufferLoadDataCount, bufferMinSpareDataCount);
        }

        #region Private Functions

        /// <summary>
        /// The first line's bottom sits one pad above _lineTopThreshold. Each later line is placed
        /// one pad above the previous one's Y, giving a column of ten lines above the window.
        /// </summary>
        private void _PreloadLines() {
            _CreateLine(_lineTopThreshold);
            for (int i = 1; i < preloadLineCount; i++) {
                _CreateLine(activeLines[activeLines.Count - 1].Y);
            }
        }

        /// <summary>
        /// For a challenge unit the tutorial follows the unit of the question being answered;
        /// otherwise it uses the unit's own id.
        /// </summary>
        public override int GetTutorialUnitId() {
            if (!unitData.IsChallenge)
                return unitData.UnitId;
            
            return questionManager.GetQuestionDataByIndex(_currentSentenceIndex).UnitId;
        }

        /// <summary>
        /// Places a new line so that its bottom is one pad above posY. For example, with posY 0, a
        /// height of 60 and a pad of 10, the line's Y is -70.
        /// </summary>
        private void _CreateLine(float posY) {
	        var questionData = questionManager.GetQuestionDataByIndex(_nextNewSentenceIndex);
            var spr = new SprArgs {
                X = ContentLeft, Y = WindowTop, W = ContentWidth, H = CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN, Radius = CanvasProps.Dims.RADIUS_MAIN
            };

            PassageBoxSmash line;

            if (pooledLines.Count > 0) {
                var pooled = pooledLines[pooledLines.Count - 1];
                // A pooled line is reset with the new question and an unfocused colour config, so
                // no state from its last use carries over.
                pooled.Reset(CanvasProps, spr, pooled.CardConfig.Reset(CardColorMode.UNFOCUSED), questionData, false, false);
                line = pooled;
                pooledLines.RemoveAt(pooledLines.Count - 1);
            } else {
                // With an empty pool a new line is built with the same arguments.
                line = new PassageBoxSmash(CanvasProps, spr, new CardConfiguration(CardColorMode.UNFOCUSED), questionData, false, false);
            }

            line.Y = posY - line.H - _pad;
            activeLines.Add(line);
            
            // Adding the line to lineLayer puts it in layer coordinates, so it moves with the
            // layer from then on.
            lineLayer.AddChild(line);

            // The first line in an empty list becomes the current line at once.
            if (activeLines.Count == 1) {
                SetLineCurrent(line);
            }

            // Moves to the next question and asks the manager to load it ahead of use.
            _nextNewSentenceIndex++;
            questionManager.LoadQuestionData(_nextNewSentenceIndex);
        }

        public override List<History> GetInGameHistory() {
            return HistoryViewModel.GetSessionSentenceHistoryList();
        }

        // goes here when:
        // 2. new active line is created
        // 1. new line is correct
        private void SetLineCurrent(PassageBoxSmash line) {
            // After the level is complete no line is made current and nothing more is logged.
            if (IsLevelComplete)
                return;
            
            // Logs the passed line's sentence into the session history whenever the front entry
            // exists.
            if (activeLines[0] != null)
                LogSentence(line.SentenceHistoryObject);
				
            line.SetCurrent(_colorIndex);
            // The colour index advances only after the last line of a batch, so every line in a
            // batch shares one colour.
            if (line.IsLastInBatch) _colorIndex++;
        }

        /// <summary>
        /// Runs when the last line of a batch finishes its correct animation. It unsubscribes first
        /// so a pooled line does not fire it again.
        /// </summary>
        private void _AfterCorrectThrob(ISprite sender, SpriteSequenceEventEventArgs e) {
            sender.SPRITE_SEQUENCE_COMPLETE -= _AfterCorrectThrob;

            if (_isInEndSequence) {
                UnloadBackgroundObjects();
            } else {
                // Every answered line fades out after a hold. Only the line at index 0 is hooked
                // to _RemoveCorrectLines, so the pooling runs once for the group.
                for (int i = correctLinesInTransition.Count - 1; i >= 0; i--) {
                    var line = correctLinesInTransition[i];
                    line.FadeOutAndDestroyWithDelay(Durations.TIMER_HOLD_CORRECT_CARD_BEFORE_FADE_OUT_SMASH);
                    if (i == 0) {
                        line.SPRITE_READY_TO_BE_DESTROYED += _RemoveCorrectLines;
                    }
                }
            }
        }

        // Correct and completed batch
        protected override void StartEndTransition() {
	        for (int i = correctLinesInTransition.Count - 1; i >= 0; i--) {
                var line = correctLinesInTransition[i];
                line.MakeExitOnFinishedCorrectAndDestroy();
                if (i == 0) {
                    line.SPRITE_READY_TO_BE_DESTROYED += OnEndTransitionFinished;
                }
            }
		}

        /// <summary>
        /// When a new batch's first line is answered, lines from the previous batch that are still
        /// in transition are pooled at once, before the new one joins the list.
        /// </summary>
        private void _ClearCorrectLines(PassageBoxSmash currentLine) {
            if (currentLine.IndexInBatch == 0 && correctLinesInTransition.Count > 0) {

                // Walks down from index 1 when there are more than two entries, otherwise from the
                // last index. With three entries it pools indices 1 and 0; with one entry it pools
                // index 0.
                for (int i = correctLinesInTransition.Count > 2 ? 1 : correctLinesInTransition.Count - 1; i >= 0; i--)
                {
                    var line = correctLinesInTransition[i];

                    correctLinesInTransition.RemoveAt(i);
                    // The line is moved from lineLayer to gameLayer, parked off screen at 500 past
                    // the window's right and bottom, and its handlers are removed before it enters
                    // the pool.
                    line.Deactivate();
                    gameLayer.AddChild(line);
                    line.SetPosition(WindowRight + 500, WindowBottom + 500);
                    line.SPRITE_READY_TO_BE_DESTROYED -= _RemoveCorrectLines;
                    line.SPRITE_SEQUENCE_COMPLETE -= _AfterCorrectThrob;
                    pooledLines.Add(line);
                }
            }
        }

        // Immediately returns correct lines to the pool and resets the Y Position
        private void _RemoveCorrectLines(ISprite sender, SpriteSequenceEventEventArgs e) {
            ((Card)sender).SPRITE_READY_TO_BE_DESTROYED -= _RemoveCorrectLines;
            
            // Uses the same start index as _ClearCorrectLines: at most the first two answered
            // lines are pooled.
            for (int i = correctLinesInTransition.Count > 2 ? 1 : correctLinesInTransition.Count - 1; i >= 0; i--)
            {
                var line = correctLinesInTransition[i];

                correctLinesInTransition.RemoveAt(i);

                line.SPRITE_READY_TO_BE_DESTROYED -= _RemoveCorrectLines;
                line.SPRITE_SEQUENCE_COMPLETE -= _AfterCorrectThrob;

                // Reparenting to gameLayer takes the line out of lineLayer so it no longer scrolls
                // with the active lines.
                gameLayer.AddChild(line);
                line.Deactivate();
                line.SetPosition(WindowRight + 500, WindowBottom + 500);
                pooledLines.Add(line);
            }
        }

	    /// <summary>
	    /// Handles a correct hit: it reads the sentence aloud, clears the previous batch if needed,
	    /// moves the line from active to transition, and promotes the next line.
	    /// </summary>
	    private void _SetLineCorrect(PassageBoxSmash line) {
	        TextToSpeechPlayer.Stop();
	        TextToSpeechPlayer.Speak(line.SpokenTextValue, line.IsQuestion);
            // Must run before the line is added to correctLinesInTransition, so only older lines
            // are cleared.
            _ClearCorrectLines(line);

            correctLinesInTransition.Add(line);
            // The answered line is always the front of activeLines, because only the top line can
            // be hit.
            activeLines.RemoveAt(0);
            line.SetCorrect(0);

            // Refills the stack, creating a line if activeLines became empty.
            AddLinesIfNecessaryAndReturnTopLine();

            // During the end sequence the next line is not made current.
            if (_isInEndSequence == false)
                SetLineCurrent(activeLines[0]);

            if (line.IsLastInBatch) {
                line.SPRITE_SEQUENCE_COMPLETE += _AfterCorrectThrob;
            } else {
                if (_isInEndSequence == false) {
                    // Swaps places: the answered line takes the next line's higher Y, and the next
                    // line is put one pad under the answered line's new bottom. This keeps
                    // answered lines above the current one.
                    line.Y = activeLines[0].Y;
                    activeLines[0].Y = line.Bottom + _pad;
                }
            }

            if (_isInEndSequence) {
                // In the end sequence the whole layer is tweened so the first answered line's top
                // lands on ContentTop. For example, if that line's top is -400 in layer
                // coordinates, the layer moves to ContentTop + 400.
                lineLayer.CreateTween(new TweenArgs {
                    Duration = Durations.TWEEN_TIME_SMASH_LINE_TO_TOP_ON_COMPLETE,
                    TweenValues = new TweenValues { Y = ContentTop - correctLinesInTransition[0].Top },
                    TweenProperties = new TweenProperties { Ease = EaseType.OUT_BACK }
                });
            }
        }

        // SETUP

        private float _GetChoiceCardWidth() {
            // For example, a content width of 700 and a pad of 20 give cards (700 - 20) * 0.5 =
            // 340 wide.
            _choiceCardWidth = (ContentWidth - _pad) * 0.5f;
            return _choiceCardWidth;
        }

        /// <summary>
        /// Parks each active card off screen in the pool, marked CORRECT, then empties the active
        /// list.
        /// </summary>
        private void _RemoveChoices() {
            foreach (var card in activeChoices) {
                card.Deactivate();
                card.SetPosition(WindowRight + 500, WindowBottom + 500);
                card.State = CardState.CORRECT;
                pooledChoices.Add(card);
            }

            activeChoices.Clear();
        }

        private void _CreateChoices() {
            var queData = questionManager.GetQuestionDataByIndex(_currentSentenceIndex);
	        
	        // One card per false phrase plus one for the target.
	        var countSolutions = queData.CountFalsePhrases + 1;
	        bool isTarget;
	        
	        if (!StandardPositions.TryGetValue(countSolutions, out var standardPos)) {
		        // The positions are computed for the area between the boundary stroke plus a pad
		        // and ContentBottom, then cached by count.
		        standardPos = GameObjectHelper.GetUnshuffledBlockChoicePositions(CanvasProps, countSolutions, _GetChoiceCardWidth(), ContentWidth, _bottomAreaBoundary + CanvasProps.Dims.BOUNDARY_SMASH_LINE_STROKE_WIDTH + _pad, ContentBottom, _pad, true);
                StandardPositions.Add(countSolutions, standardPos);
	        }
	        
	        // The shuffled copy decides which slot each card gets, so the target's position
	        // differs between questions while the cached layout stays unchanged.
	        var shuffledIndexList = TableHelper.ShuffleListIntoNewList(standardPos);

            for (int i = 0; i < countSolutions; i++) {

	            // Indices below the last take the false phrases in order; the last index takes the
	            // target phrase.
	            var writtenLabel = i < countSolutions - 1 ? queData.FalsePhraseAsWrittenAt(i) : queData.TargetPhraseAsWritten();
	            var pronouncedLabel = i < countSolutions - 1 ? queData.FalsePhraseAsPronouncedAt(i) : queData.TargetPhraseAsPronounced();
                isTarget = (i < countSolutions - 1 ? 0 : 1) == 1;
                		        
		        
                // Card X is measured from ContentLeft, and the horizontal anchor is the card's
                // centre.
                var spr = new SprArgs { X = ContentLeft + shuffledIndexList[i].X, Y = shuffledIndexList[i].Y, W = _choiceCardWidth, H = CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN, AnchorX = 0.5f, ScaleAnchorX = 0.5f, ScaleAnchorY = 0.5f, Radius = CanvasProps.Dims.RADIUS_MAIN };

                CardWordOption choice;
                if (pooledChoices.Count > 0) {
                    var pooled = pooledChoices[pooledChoices.Count - 1];
                    // A pooled card is reset with the new labels and target flag.
                    pooled.Reset(CanvasProps, spr, writtenLabel, pronouncedLabel, GrammarWordBoxType.FIXED_WIDTH, isTarget);
                    choice = pooled;
                    pooledChoices.RemoveAt(pooledChoices.Count - 1);
                } else {
                    choice = new CardWordOption(CanvasProps, spr, writtenLabel, pronouncedLabel, new CardConfiguration(CardColorMode.CHOICE), GrammarWordBoxType.FIXED_WIDTH, isTarget);
                }

                gameLayer.AddChild(choice);
                activeChoices.Add(choice);

                // For the first question on a device that is not high-spec, the appear animation
                // is not played.
                if (ThisDevice.IsHighSpec || _currentSentenceIndex > 0)
                    choice.MakeAppear();

            }
        }

        /// <summary>
        /// Clears focus on every active card, then turns touch handling on or off. A card not yet
        /// in the requested state goes through AddTouchEventListener; otherwise IsTouchable is set
        /// directly.
        /// </summary>
        private void _SetChoicesTouchable(bool isTouchable) {
            foreach (var choice in activeChoices) {
                choice.IsFocus = false;

                if (isTouchable) {
                    if (!choice.IsTouchable)
                        choice.AddTouchEventListener(ShootCard, true);
                    else
                        choice.IsTouchable = true;
                } else {
                    if (choice.IsTouchable)
                        choice.AddTouchEventListener(ShootCard, false);
                    else
                        choice.IsTouchable = false;
                }

            }
        }

        /// <summary>
        /// Same as _SetChoicesTouchable, but only for cards in the IDLE state, so a card being
        /// dragged or flung keeps its handling.
        /// </summary>
        private void _SetIdleChoicesTouchable(bool isTouchable) {
            foreach (var choice in activeChoices.FindAll(x => x.State == CardState.IDLE)) {
                choice.IsFocus = false;

                if (isTouchable) {
                    if (!choice.IsTouchable)
                        choice.AddTouchEventListener(ShootCard, true);
                    else
                        choice.IsTouchable = true;
                } else {
                    if (choice.IsTouchable)
                        choice.AddTouchEventListener(ShootCard, false);
                    else
                        choice.IsTouchable = false;
                }

            }
        }

        #endregion

        #region Game Functions

        /// <summary>
        /// Touch handler for choice cards. The drag position and the last move's displacement
        /// become the card's fling velocity, which _CalculateMovement then applies each frame.
        /// </summary>
        public void ShootCard(ISprite sprite, SpriteTouchedEventArgs e) {
            switch (e.EventType) {

                case SpriteTouchedEventType.TOUCH_DOWN:
                    if (sprite.TouchHitTest(e)) {
                        // Stops propagation so cards underneath do not also take the touch.
                        e.StopPropagation = true;

                        sprite.IsFocus = true;
                        // Lifts the card one card height above the finger. It is kept between the
                        // window's sides, and vertically between the current line's centre on
                        // screen and the window bottom.
                        sprite.SetPositionGlobalLimited(e.X, e.Y - sprite.GlobalBounds.H, WindowLeft, WindowRight, activeLines[0].CenterY + lineLayer.Y, WindowBottom);

                        (sprite as Card)?.SetHighlighted(true);
                        sprite.ToFront();
                    }
                    break;

                case SpriteTouchedEventType.TOUCH_MOVED:
                    if (sprite.IsFocus) {
                        e.StopPropagation = true;

                        var thisCard = ((Card)sprite);
                        var preX = thisCard.X;
                        var preY = thisCard.Y;
                        thisCard.State = CardState.DRAG;
                        // While one card is dragged, the other idle cards stop taking touches.
                        _SetIdleChoicesTouchable(false);

                        sprite.SetPositionGlobalLimited(e.X, e.Y - sprite.GlobalBounds.H, WindowLeft, WindowRight, activeLines[0].CenterY + lineLayer.Y, WindowBottom);

                        // Velocity is this move's displacement, and only changes on an axis that
                        // moved. A finger held still keeps the last velocity.
                        if (thisCard.X != preX) thisCard.VX = thisCard.X - preX;
                        if (thisCard.Y != preY) thisCard.VY = thisCard.Y - preY;
                    }
                    break;

                case SpriteTouchedEventType.TOUCH_UP:
                    if (sprite.IsFocus) {

                        e.StopPropagation = true;

                        sprite.IsFocus = false;

                        var thisCard = (Card)sprite;
                        thisCard.SetHighlighted(false);

                        // A card released with its bottom still below the boundary goes back to
                        // its slot; one released above it is flung.
                        if (thisCard.Bottom > _bottomAreaBoundary) {
                            thisCard.ResetPosition();

                            _SetIdleChoicesTouchable(true);

                            thisCard.State = CardState.IDLE;
                        } else {
                            thisCard.State = CardState.SHOOT;
                        }


                    }
                    
                break;
                // Any other touch event drops focus and zeroes the velocity without changing the
                // card's state.
                default:
                    if (sprite.IsFocus) {
                        e.StopPropagation = true;

                        sprite.IsFocus = false;

                        var thisCard = (Card)sprite;
                        thisCard.SetHighlighted(false);
                        thisCard.VX = 0;
                        thisCard.VY = 0;
                    }
	                
	                
                break;

            }

        }

        /// <summary>
        /// Makes sure lines fill the space up to the window top, then returns the highest active
        /// line. Comparisons use layer coordinates, because _lineTopThreshold - lineLayer.Y is the
        /// window top inside lineLayer.
        /// </summary>
        private PassageBoxSmash AddLinesIfNecessaryAndReturnTopLine() {
            if (activeLines.Count == 0) {
	            // With no active lines, a new one is stacked above the highest answered line if
	            // there is one, otherwise just above the window top.
	            if (correctLinesInTransition.Count > 0) {
		            _CreateLine(correctLinesInTransition[correctLinesInTransition.Count - 1].Y);
	            }
	            else {
		            _CreateLine(_lineTopThreshold - lineLayer.Y);
	            }
	            SetLineCurrent(activeLines[0]);
            } while (
	            activeLines[activeLines.Count - 1].Y > _lineTopThreshold - lineLayer.Y
            ) {
	            // If an answered line sits above the highest active line, the new line is stacked
	            // on the answered line so they do not overlap.
	            if (correctLinesInTransition.Count > 0 && correctLinesInTransition[correctLinesInTransition.Count - 1].Y < activeLines[activeLines.Count - 1].Y) {
		            _CreateLine(correctLinesInTransition[correctLinesInTransition.Count - 1].Y);
	            }
	            else {
		            _CreateLine(activeLines[activeLines.Count - 1].Y);
	            }
            }

            return activeLines[activeLines.Count - 1];
        }

        #region Movement

        /// <summary>
        /// Per-frame logic that scrolls lines, moves flung cards, detects hits and checks the
        /// boundary.
        /// </summary>
        private void _CalculateMovement(float frameTime) {
            // Scales movement by the real frame time. For example, a 33 ms frame against a 16.7 ms
            // target gives about 2, so the frame moves twice as far.
            var frameMod = frameTime / LogicFrameController.TargetFrameTime;

            float lineBottom;

            lineBottom = WindowTop + lineLayer.Y;

            AddLinesIfNecessaryAndReturnTopLine();

            var topLine = activeLines[0];

            // IsSpeedingUp
            if (topLine.Y < _lineTopThreshold - lineLayer.Y) {
                speed.SetOffScreen();
            }

            foreach (var correctLine in correctLinesInTransition) {
                if (correctLine.Y < _lineTopThreshold - lineLayer.Y) {
                    speed.SetOffScreen();
                    break;
                }
            }

            var tempCurrSpeed = speed.CurrentGameSpeed;

            var dY = tempCurrSpeed * frameMod;
            // Scrolls every line down by the speed for this frame.
            lineLayer.Y += dY;

            // Screen-space bottom of the current line, measured after this frame's scroll. It is
            // the height a card must reach to hit.
            lineBottom = topLine.Bottom + lineLayer.Y;

            foreach (var card in activeChoices) {
                if (card.State == CardState.SHOOT) {
                    // Each axis step is clamped to plus or minus _maxShootingSpeed before the
                    // position is applied.
                    var tempY = card.Y + MathHelper.Clamp(card.VY * frameMod, -_maxShootingSpeed, _maxShootingSpeed);
                    var tempX = card.X + MathHelper.Clamp(card.VX * frameMod, -_maxShootingSpeed, _maxShootingSpeed);
                    card.X = tempX;

                    // Hitting a side wall flips the horizontal velocity toward the inside and
                    // plays a bounce sound.
                    if (card.Left < ContentLeft) {
                        card.Left = ContentLeft;
                        card.VX = Math.Abs(card.VX);
                        _PlayBounce();
                    } else if (card.Right > ContentRight) {
                        card.Right = ContentRight;
                        card.VX = -Math.Abs(card.VX);
                        _PlayBounce();
                    }

                    card.Y = tempY;

                    // A card that passes the line's bottom is held one pixel above it. Its
                    // vertical velocity is made downward, and the hit check below then sees the
                    // contact.
                    if (card.Top < lineBottom - 1) {
                        card.Top = lineBottom - 1;
                        card.VY = Math.Abs(card.VY);
                    }
                    else if (card.Bottom > WindowBottom + lineLayer.Y) {
                        card.Bottom = WindowBottom + lineLayer.Y;
                    }

                    // A flung card that falls back under the boundary returns to its slot as an
                    // idle card.
                    if (card.Bottom > _bottomAreaBoundary) {
                        card.ResetPosition();
                        card.SetHighlighted(false);
                        card.IsFocus = false;
                        _SetIdleChoicesTouchable(true);
                        card.State = CardState.IDLE;
                    }
                }
            }

            cardShooting = null;
            for (var i = 0; i < activeChoices.Count; i++) {
                var thisCard = activeChoices[i];
                // Only the first card that is flung or being dragged is checked, so a card dragged
                // up to the line also counts as a hit.
                if (thisCard.State == CardState.SHOOT || thisCard.State == CardState.DRAG) {
                    cardShooting = thisCard;
                    break;
                }
            }

            // A hit is a card top at or above the current line's bottom.
            if (cardShooting != null && cardShooting.Top <= lineBottom - 1) {
                if (cardShooting.IsTargetWord) {
                    // CorrectAnswer runs first because it advances _currentSentenceIndex, which
                    // _CreateChoices reads below.
                    CorrectAnswer();

                    // The bonus applies when the line was hit low. For example, with WindowTop 0
                    // and a boundary at 1000, a line bottom past 800 gives the bonus.
                    if ((lineBottom) > 0.8 * (_bottomAreaBoundary - WindowTop))
                        speed.SetLastChanceBonus();
                    else speed.SetCorrect();

                    _SetLineCorrect(topLine);

                    _SetChoicesTouchable(false);
                    
                    _RemoveChoices();

                    if (_isInEndSequence == false) {
                        _CreateChoices();

                        _SetChoicesTouchable(true);
                    }
                } else {
                    // A wrong card sends the line and the speed manager the incorrect state, and
                    // the card returns to its slot.
                    IncorrectAnswer();
                    topLine.SetIncorrect();
                    speed.SetIncorrect();
                    cardShooting.State = CardState.IDLE;
                    cardShooting.ResetPosition();
                    cardShooting.SetIncorrect();
                    cardShooting.IsFocus = false;
                    
                    // Turning touch off and on again resets focus and touch on all cards after the
                    // miss.
                    _SetChoicesTouchable(false);
                    _SetChoicesTouchable(true);
                }

                AnyUserAnswer();

            }

            // Refills lines after any change, then re-reads the current line before checking the
            // boundary.
            AddLinesIfNecessaryAndReturnTopLine();
            topLine = activeLines[0];

            // The line's bottom is compared with the boundary in layer coordinates.
            if (topLine.Bottom > _bottomAreaBoundary - lineLayer.Y) {
                if (topLine != null) topLine.SetIncorrect();
                thresholdLine.SetIncorrectColor();
                _SetOptionCardsIncorrectOnBoundaryRebound();
                IncorrectAnswer();
                speed.SetBoundaryRebound();
            }
        }

        /// <summary>
        /// Plays WALL_BOUNCE_1 and WALL_BOUNCE_2 in turn: the counter goes 0, 1, then wraps back to
        /// 0 once it reaches 2.
        /// </summary>
        private void _PlayBounce() {
            AudioSFXPlayer.PlayAudio(bounceCount == 0 ? SoundClip.WALL_BOUNCE_1 : SoundClip.WALL_BOUNCE_2);
            bounceCount++;
            if (bounceCount > 1) bounceCount = 0;
        }

        #endregion

        /// <summary>
        /// On pause, cards are returned to their slots as idle and unfocused, and touch is reset on
        /// all choices.
        /// </summary>
        private void ResetCardOnPause() {
            foreach (var card in activeChoices.FindAll(x => x.IsFocus = true)) {
                card.State = CardState.IDLE;
                card.ResetPosition();
                card.SetHighlighted(false);
                card.IsFocus = false;
            }
            _SetChoicesTouchable(false);
            _SetChoicesTouchable(true);
        }
        
        /// <summary>
        /// Only cards being dragged are returned to their slots when a dialogue takes over. Touch
        /// is then reset on all choices.
        /// </summary>
        protected override void SetGameObjectsToUntouchedPositionOnDialogueTakeOver() { 
            foreach (var card in activeChoices.FindAll(x => x.State == CardState.DRAG)) {
                card.State = CardState.IDLE;
                card.ResetPosition();
                card.SetHighlighted(false);
                card.IsFocus = false;
            }
            _SetChoicesTouchable(false);
            _SetChoicesTouchable(true);
        }
        
        //Must be completed *after* the other direct object calls.
        private void _SetOptionCardsIncorrectOnBoundaryRebound() {
            foreach (var card in activeChoices.FindAll(x => x.IsFocus = true)) {
                card.State = CardState.IDLE;
                card.ResetPosition();
                card.SetHighlighted(false);
                card.IsFocus = false;
            }
            // Every active card shows the incorrect state after a rebound.
            foreach (var card in activeChoices) {
                card.SetIncorrect();
            }
            _SetChoicesTouchable(false);
            _SetChoicesTouchable(true);
        }

        private bool _movementEnabled = false;

        /// <summary>
        /// Subscribes or unsubscribes _CalculateMovement at most once. The flag stops a double
        /// subscription, which would run movement twice per frame.
        /// </summary>
        private void _EnableMovement(bool enable) {
            if (enable && !_movementEnabled) {
                LogicFrameController.OnLogicFrame += _CalculateMovement;
                _movementEnabled = true;
            }
            else if (!enable && _movementEnabled) {
                LogicFrameController.OnLogicFrame -= _CalculateMovement;
                _movementEnabled = false;
            }
        }

        #endregion

        #region Public Functions



        /// <summary>
        /// Each correct answer moves to the next question. Once _score, as updated by
        /// base.CorrectAnswer, reaches the required streak (or the debug bypass is on), movement
        /// stops and the completion path starts.
        /// </summary>
        public override void CorrectAnswer() {
            base.CorrectAnswer();
            
        	_currentSentenceIndex++;

            if (_score >= unitData.StreakRequired || MainConfig.Debug.IsGameBypassed) {
                AudioSFXPlayer.PlayAudio(SoundClip.LAST_CORRECT_ANSWER);
	            _EnableMovement(false);
	            OnGameQuestionsComplete();
	            thresholdLine.IsVisible = false;
            }
	        else {
                // Otherwise the hit sound is chosen from the current score and the required
                // streak.
                AudioSFXPlayer.PlayAudio(AudioHelper.GetCorrectHitSound(_score, unitData.StreakRequired));
	        }

		}

        /// <summary>
        /// Speech is stopped before the next-button handling for a finished game runs.
        /// </summary>
        public override void OnNextButton() {
            base.OnNextButton();
            TextToSpeechPlayer.Stop();
            _OnNextButtonOnGameComplete();
        }

	    public override void IncorrectAnswer() {
            base.IncorrectAnswer();
            AudioSFXPlayer.PlayAudio(SoundClip.DUD);
        }
        
        public void GameOver()
        {
            _EnableMovement(false);
        }

        /// <summary>
        /// Removes both line event handlers from each line in the given list.
        /// </summary>
        private void _RemovePassageGroupListeners(List<PassageBoxSmash> grp) {
            for (int i = grp.Count - 1; i >= 0; i--) {
                grp[i].SPRITE_SEQUENCE_COMPLETE -= _AfterCorrectThrob;
                grp[i].SPRITE_READY_TO_BE_DESTROYED -= _RemoveCorrectLines;
            }
        }

        /// <summary>
        /// Removes handlers from pooled lines, then destroys both pools and the question manager
        /// before the base unload.
        /// </summary>
        protected override void UnloadBackgroundObjects() {
            _RemovePassageGroupListeners(pooledLines);

            GameObjectHelper.DestroySpriteList(pooledLines);
            GameObjectHelper.DestroySpriteList(pooledChoices);
            
            questionManager?.Destroy();
            
            base.UnloadBackgroundObjects();
        }

        /// <summary>
        /// Destroys every line and choice card in the active, pooled and transition lists.
        /// </summary>
        private void _DestroyAllGameObjects() {
            // words
            GameObjectHelper.DestroySpriteList(activeLines);
            GameObjectHelper.DestroySpriteList(pooledLines);
            GameObjectHelper.DestroySpriteList(correctLinesInTransition);

            // Choices
            GameObjectHelper.DestroySpriteList(activeChoices);
            GameObjectHelper.DestroySpriteList(pooledChoices);
        }

        private void _RemoveAllListeners() {
            _RemovePassageGroupListeners(activeLines);
            _RemovePassageGroupListeners(pooledLines);
            _RemovePassageGroupListeners(correctLinesInTransition);
        }

        /// <summary>
        /// The frame handler is detached and touch is turned off before the line handlers are
        /// removed and the objects destroyed.
        /// </summary>
        private void _CleanUpOnExit() {
            speed.Destroy();
            _EnableMovement(false);
            _SetChoicesTouchable(false);
            _RemoveAllListeners();
            _DestroyAllGameObjects();
            questionManager?.Destroy();
        }

        #endregion
        public override void OnGameSpeedChange() {
            speed.OnGameSpeedUpdated();
            base.OnGameSpeedChange();
        }

        /// <summary>
        /// This loop runs without a clock.
        /// </summary>
        protected override bool LoopIncludesClock => false;
        
        public override void Destroy() {
            _CleanUpOnExit();
            base.Destroy();
        }
        /// <summary>
        /// Cards are reset and movement stops before the speed manager and the base class pause.
        /// </summary>
        public override void Pause() {
            ResetCardOnPause();
            _EnableMovement(false);
            speed.OnPause();
            base.Pause();
        }

        public override void Resume() {
            // After the level is complete, resume does not restart movement or the speed manager.
            if (!IsLevelComplete) {
                speed.OnResume();
                _EnableMovement(true);
            }
            base.Resume();
        }

        /// <summary>
        /// Start adds nothing to the base behaviour.
        /// </summary>
        public override void Start() {
            base.Start();
        }
    }
}
