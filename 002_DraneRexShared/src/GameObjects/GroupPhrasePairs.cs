/*
 * Builds a drag-and-drop matching exercise from phrase pairs. Each pair yields a target card
 * showing its A phrase and a draggable choice card showing its B phrase. Both sets are shuffled,
 * then laid out as a column of targets above a two-column grid of choices. DragAndDrop moves the
 * touched choice card, highlights the targets it overlaps vertically, and passes it to HitTest on
 * release. A drop with an equal Key merges the pair's joined text into the target, speaks it, logs
 * it and raises CorrectAnswer. A mismatch resets every solved card and raises IncorrectAnswer.
 */
using SkiaSharp;
using System.Collections.Generic;
using System.Linq;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using System;
using DraneRex.Shared.Helpers;
using System.Text.RegularExpressions;
using DraneRex.Shared.Models;
using DraneRex.Shared.TextToSpeech;
using DraneRex.Shared.ViewModels;


namespace DraneRex.Shared.GameObjects
{
    public class GroupPhrasePairs : Card, ISprite
    {
        /// <summary>
        /// Raised from HitTest after a choice card is dropped on an unsolved target with the same
        /// Key.
        /// </summary>
        public event GroupEventHandler CorrectAnswer;
        /// <summary>
        /// Raised from HitTest after a mismatched drop, once the solved cards have been reset.
        /// </summary>
        public event GroupEventHandler IncorrectAnswer;
        protected List<CardWordPair> choiceCards;
        protected List<CardWordPair> targetCards;
        protected List<QuestionModelPhrasePair> contentData;
        protected UnitData unitData;
        /// <summary>
        /// Joined written sentences this group has already sent to history, so each one is logged
        /// only once.
        /// </summary>
        private Dictionary<string, bool> alreadyLoggedSentences;
        /// <summary>
        /// Bottom edge of the lowest target card, set once by the constructor after layout.
        /// </summary>
        public float BottomOfTargetWords;
        private bool IsTutorial;

        public GroupPhrasePairs(
            CanvasProperties canvasProps,
            SprArgs sprArgs,
            List<QuestionModelPhrasePair> contentData,
            UnitData unitData,
            bool IsTutorial = false
        ) : base(canvasProps, sprArgs)
        {
            this.contentData = contentData;
            this.unitData = unitData;
            this.IsTutorial = IsTutorial;
            alreadyLoggedSentences = new Dictionary<string, bool>(contentData.Count);
            this.contentData = contentData;
            choiceCards = new List<CardWordPair>(contentData.Count);
            targetCards = new List<CardWordPair>(contentData.Count);
            for (int i = 0; i < contentData.Count; i++)
            {
                QuestionModelPhrasePair d = contentData[i];
                // Target card showing the A phrase in a minimum-width box; the tutorial colour
                // mode is used when IsTutorial is set.
                CardWordPair c0 = new CardWordPair(
                    CanvasProps,
                    new SprArgs
                    {
                        X = 0,
                        Y = 0,
                        W = CanvasProps.Dims.CARD_WIDTH_MIN_VOCAB,
                        H = CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN,
                        ScaleAnchorY = 0.5f,
                        ScaleAnchorX = 0.5f,
                        Radius = CanvasProps.Dims.RADIUS_MAIN
                    },
                    d.APhraseAsWritten,
                    d.APhraseAsPronounced,
                    new CardConfiguration(IsTutorial ? CardColorMode.TUT_OBJECT : CardColorMode.UNFOCUSED)
                    {
                        BatchIndex = 0
                    },
                    GrammarWordBoxType.MIN_WIDTH,
                    d.MatchKey,
                    d.UniquePairKey
                );
                targetCards.Add(c0);
                AddChild(c0);
                // The choice card is half the group width less half a padding, so two fit side by
                // side; for example, W 400 and padding 10 give width 195, with columns at X 0 and
                // 200.
                CardWordPair c1 = new CardWordPair(
                    CanvasProps,
                    new SprArgs
                    {
                        X = 0,
                        Y = 0,
                        ScaleAnchorY = 0.5f,
                        ScaleAnchorX = 0.5f,
                        W = (W * 0.5f) - (CanvasProps.Dims.PADDING_MAIN * 0.5f),
                        H = CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN,
                        Radius = CanvasProps.Dims.RADIUS_MAIN
                    },
                    d.BPhraseAsWritten,
                    d.BPhraseAsPronounced,
                    new CardConfiguration(IsTutorial ? CardColorMode.TUT_CHOICE : CardColorMode.CHOICE),
                    GrammarWordBoxType.FIXED_WIDTH,
                    d.MatchKey,
                    d.UniquePairKey
                );
                choiceCards.Add(c1);
                AddChild(c1);
            }
            // Both lists are shuffled separately before layout; subclasses can override
            // ReturnShuffledCards to keep content order.
            targetCards = ReturnShuffledCards(targetCards);
            choiceCards = ReturnShuffledCards(choiceCards);
            //======SET POS======
            //targetCards
            //Top to bottom
            float dY = (CanvasProps.Dims.PADDING_MAIN + CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN);
            float iY = 0;
            for (int i = 0; i < targetCards.Count; i++)
            {
                iY = CanvasProps.Dims.PADDING_MAIN + i * dY;
                targetCards[i].Top = iY;
                targetCards[i].SetInitialPosition(targetCards[i].X, targetCards[i].Y);
            }
            // Requires at least one pair; with an empty contentData the index here is -1 and the
            // list access throws.
            BottomOfTargetWords = targetCards[targetCards.Count - 1].Bottom;
            //choiceCards
            //Top to bottom, left to right
            int idx = 0;
            // Choices start one row step plus one padding below the last target's top; this local
            // Y, and X below, hide the sprite's own X and Y properties.
            float Y = iY + dY + CanvasProps.Dims.PADDING_MAIN;
            // At most three rows of two are laid out, so only the first six shuffled choice cards
            // get grid positions; any others keep X and Y of 0.
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    if (idx < choiceCards.Count)
                    {
                        float X = j * W * 0.5f;
                        iY = Y + i * dY;
                        choiceCards[idx].X = X;
                        choiceCards[idx].Top = iY;
                        choiceCards[idx].SetInitialPosition(X, choiceCards[idx].Y);
                        idx++;
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing when isGrowWhenAppears is false; otherwise choice cards use MakeAppear and
        /// target cards fade in.
        /// </summary>
        public virtual void MakeOptionCardsAppear(bool isGrowWhenAppears)
        {
            if (isGrowWhenAppears)
            {
                foreach (CardWordPair c in choiceCards)
                {
                    c.MakeAppear();
                }
                foreach (CardWordPair c in targetCards)
                {
                    c.FadeIn();
                }
            }
        }
        public override void MakeExitOnFinishedCorrectAndDestroy()
        {
            // Runs in reverse so index 0 is told to exit last, and only its destroy-ready event is
            // wired to the group's ReadyToBeDestroyed.
            for (int i = targetCards.Count - 1; i >= 0; i--)
            {
                Card c = targetCards[i];
                c.MakeExitOnFinishedCorrectAndDestroy();
                if (i == 0)
                {
                    c.SPRITE_READY_TO_BE_DESTROYED += ReadyToBeDestroyed;
                }
            }
        }
        protected virtual List<CardWordPair> ReturnShuffledCards(List<CardWordPair> cards)
        {
            return TableHelper.ShuffleListIntoNewList(cards);
        }
        protected void _MergeCards(CardWordPair tCard, CardWordPair optionCard)
        {
            /// Update the target card with the merged phrase text of the option card
            _ResetTargetCard(tCard, optionCard);
        }
        /// <summary>
        /// Rebuilds the card in place at its current X and Y. If several pairs share the card's Key
        /// as MatchKey, FindLast picks the last one, and that pair supplies the restored A phrase
        /// and the keys.
        /// </summary>
        protected void _ResetTargetCard(CardWordPair card, CardWordPair cardToGetMergedTextFrom = null)
        {
            /// Each target card is reset to its initial pair,
            /// unless an option card provides the merged phrase text
            QuestionModelPhrasePair pair = contentData.FindLast((x) => x.MatchKey == card.Key);
            /// Ensure only the correctly matching option card provides the merged phrase text
            string visibleTextA = "";
            string visibleTextB = "";
            if (cardToGetMergedTextFrom != null)
            {
                // With a merge source, both texts come from the dropped card's own pair; the
                // spoken form depends on CategoryIsSpoken.
                QuestionModelPhrasePair mergedPair = _GetPhrasePairByKey(cardToGetMergedTextFrom.UniquePairKey);
                visibleTextA = mergedPair.JoinedPhrasesAsWritten;
                visibleTextB = mergedPair.GetJoinedPhrasesAsPronounced(unitData.CategoryIsSpoken);
            }
            else
            {
                visibleTextA = pair.APhraseAsWritten;
                visibleTextB = pair.APhraseAsPronounced;
            }
            card.Reset(
                CanvasProps,
                new SprArgs
                {
                    X = card.X,
                    Y = card.Y,
                    Scale = 1,
                    W = CanvasProps.Dims.CARD_WIDTH_MIN_VOCAB,
                    H = CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN,
                    Radius = CanvasProps.Dims.RADIUS_MAIN
                },
                visibleTextA,
                visibleTextB,
                new CardConfiguration(IsTutorial ? CardColorMode.TUT_OBJECT : CardColorMode.UNFOCUSED)
                {
                    BatchIndex = 0
                },
                GrammarWordBoxType.MIN_WIDTH,
                pair.MatchKey,
                pair.UniquePairKey);
        }

        /// <summary>
        /// Undoes only solved matches: correct targets get their A phrase back, and correct choice
        /// cards are shown again, returned to their start and made draggable.
        /// </summary>
        public virtual GroupPhrasePairs ResetCards()
        {
            /// Target cards
            foreach (CardWordPair tCard in targetCards.Where((x) => x.State == CardState.CORRECT))
            {
                tCard.ResetState();
                _ResetTargetCard(tCard);
            }
            /// Option cards
            foreach (CardWordPair oCard in choiceCards.Where((x) => x.State == CardState.CORRECT))
            {
                oCard.ResetState();
                oCard.IsVisible = true;
                oCard.AnchorX = 0;
                oCard.AnchorY = 0;
                oCard.Alpha = 1;
                oCard.ResetPosition();
                oCard.SetHighlighted(false);
                oCard.IsFocus = false;
                oCard.AddTouchEventListener(DragAndDrop, true);
            }
            /// Incorrect cards were already fixed if timed-out->ResetState()
            return this;
        }
        public void Pause()
        {
            // Returns every unsolved choice card to its start, idle, visible and unfocused; solved
            // cards are left as they are.
            foreach (CardWordPair oCard in choiceCards.Where((x) => x.State != CardState.CORRECT))
            {
                oCard.ResetPosition();
                oCard.SetHighlighted(false);
                oCard.AddTouchEventListener(DragAndDrop, false);
                oCard.AddTouchEventListener(DragAndDrop, true);
                oCard.State = CardState.IDLE;
                oCard.IsVisible = true;
                oCard.IsFocus = false;
                oCard.AnchorX = 0;
                oCard.AnchorY = 0;
            }
        }

        /// <summary>
        /// On timeout every card, solved or not, is restored to its starting text and place, and
        /// all are then marked incorrect.
        /// </summary>
        public void OnCountDownTimeOut()
        {
            foreach (CardWordPair tCard in targetCards)
            {
                tCard.ResetState();
                tCard.IsFocus = false;
                _ResetTargetCard(tCard);
            }
            foreach (CardWordPair oCard in choiceCards)
            {
                oCard.ResetState();
                oCard.IsFocus = false;
                oCard.IsVisible = true;
                oCard.ResetPosition();
                oCard.AnchorX = 0;
                oCard.AnchorY = 0;
                oCard.AddTouchEventListener(DragAndDrop, false);
                oCard.AddTouchEventListener(DragAndDrop, true);
            }
            foreach (CardWordPair tCard in targetCards)
            {
                tCard.SetIncorrect();
            }
            foreach (CardWordPair oCard in choiceCards)
            {
                oCard.SetIncorrect();
            }
        }

        public void SetToUntouchedPosition()
        {
            // Like Pause, but also calls ResetState before each unsolved choice card is set back
            // to idle.
            foreach (CardWordPair oCard in choiceCards.Where((x) => x.State != CardState.CORRECT))
            {
                oCard.ResetState();
                oCard.AnchorX = 0;
                oCard.AnchorY = 0;
                oCard.ResetPosition();
                oCard.SetHighlighted(false);
                oCard.AddTouchEventListener(DragAndDrop, false);
                oCard.AddTouchEventListener(DragAndDrop, true);
                oCard.State = CardState.IDLE;
                oCard.IsFocus = false;
            }
        }
        public void HitTest(CardWordPair card)
        {
            // Only unsolved targets are tested, and only vertical overlap counts; the first
            // overlapping target decides the outcome even if others overlap too.
            IEnumerable<CardWordPair> correctables = targetCards.Where((x) => x.State != CardState.CORRECT);
            bool isHit = false;
            foreach (CardWordPair tCard in correctables)
            {
                bool flag = card.ObjectHitTestVerticalOnly(tCard.GlobalBounds);
                if (flag == true)
                {
                    /// For the hit check loop
                    /// Stop as soon as first hit card is found
                    isHit = true;
                    // Any choice card with the target's Key is accepted, not only the one built
                    // from the same pair; the merged text then comes from the dropped card's pair.
                    if (card.Key == tCard.Key)
                    {
                        // Detached so the hidden, solved card can no longer be dragged.
                        card.AddTouchEventListener(DragAndDrop, false);
                        card.SetCorrectAndHide();
                        // The target is merged before SetCorrect, so the solved card shows the
                        // joined text.
                        _MergeCards(tCard, card);
                        _Speak(card);
                        tCard.SetCorrect(0);
                        _LogIfSentence(card);
                        CorrectAnswer?.Invoke(this);
                        break;
                    }
                    else
                    {
                        card.ResetPosition();
                        card.SetIncorrect();
                        // A wrong drop also reverts every earlier correct match in this group.
                        ResetCards();
                        IncorrectAnswer?.Invoke(this);
                        tCard.SetIncorrect();
                        break;
                    }
                }
            }
            /// When not dropped on any target card, still need to reset the card position
            if (isHit == false)
            {
                card.ResetPosition();
                card.SetHighlighted(false);
            }
        }
        private static string _StripPunctuation(string s)
        {
            // Removes only the characters . , ! ? and :; for example, "Yes, please!" becomes "Yes
            // please".
            return Regex.Replace(s, @"[.,!?:]", "");
        }
        /// <summary>
        /// Builds history rows: the joined sentences of solved choice cards, plus the separate A
        /// and B phrases of unsolved ones with punctuation stripped.
        /// </summary>
        public List<History> GetInGameVocabAndHistory()
        {
            /// Excludes grammar words
            /// The correct target will be shown in context, and the incorrect words will have been heard already
            List<History> hAll = new List<History>();
            // Holds the raw written phrases already added, shared by the A and B checks, so a
            // phrase appearing in several pairs or on both sides is listed once; the check uses
            // unstripped text.
            List<string> SentenceStringChecker = new List<string>();
            foreach (CardWordPair tCard in choiceCards.Where((x) => x.State == CardState.CORRECT))
            {
                QuestionModelPhrasePair pair = _GetPhrasePairByKey(tCard.UniquePairKey);
                hAll.Add(new History
                {
                    Sentence = pair.JoinedPhrasesAsWritten,
                    SpokenText = pair.GetJoinedPhrasesAsPronounced(unitData.CategoryIsSpoken)
                });
            }
            List<History> hA = new List<History>();
            List<History> hB = new List<History>();
            foreach (CardWordPair oCard in choiceCards.Where((x) => x.State != CardState.CORRECT))
            {
                QuestionModelPhrasePair pair = _GetPhrasePairByKey(oCard.UniquePairKey);
                if (!SentenceStringChecker.Contains(pair.APhraseAsWritten))
                {
                    hA.Add(new History
                    {
                        Sentence = _StripPunctuation(pair.APhraseAsWritten),
                        SpokenText = _StripPunctuation(pair.APhraseAsPronounced)
                    });
                    SentenceStringChecker.Add(pair.APhraseAsWritten);
                }
                if (!SentenceStringChecker.Contains(pair.BPhraseAsWritten))
                {
                    hB.Add(new History
                    {
                        Sentence = _StripPunctuation(pair.BPhraseAsWritten),
                        SpokenText = _StripPunctuation(pair.BPhraseAsPronounced)
                    });
                    SentenceStringChecker.Add(pair.BPhraseAsWritten);
                }
            }
            // Each list is sorted by sentence before TableHelper combines the three.
            hAll = hAll.OrderBy((x) => x.Sentence).ToList();
            hA = hA.OrderBy((x) => x.Sentence).ToList();
            hB = hB.OrderBy((x) => x.Sentence).ToList();
            return TableHelper.CopyFromListToList<History>(TableHelper.CopyFromListToList<History>(hB, hA), hAll);
        }

        private void _LogIfSentence(CardWordPair card)
        {
            QuestionModelPhrasePair pair = _GetPhrasePairByKey(card.UniquePairKey);
            string key = pair.JoinedPhrasesAsWritten;
            // Keyed by joined written text, so two pairs producing the same sentence are logged
            // once per group instance.
            if (alreadyLoggedSentences.ContainsKey(key) == false)
            {
                alreadyLoggedSentences.Add(key, true);
                HistoryViewModel.AddSentenceToHistoryList(
                    new History
                    {
                        Sentence = pair.JoinedPhrasesAsWritten,
                        SpokenText = pair.GetJoinedPhrasesAsPronounced(unitData.CategoryIsSpoken)
                    }
                );
            }
        }

        protected QuestionModelPhrasePair _GetPhrasePairByKey(string uniqueKey)
        {
            // Returns the first pair with this unique key, or the type's default when none
            // matches.
            return contentData.Find((x) => x.UniquePairKey == uniqueKey);
        }

        private void _Speak(CardWordPair c)
        {
            // Stops current speech before speaking the matched pair's joined pronounced text.
            TextToSpeechPlayer.Stop();
            TextToSpeechPlayer.Speak(_GetPhrasePairByKey(c.UniquePairKey).GetJoinedPhrasesAsPronounced(unitData.CategoryIsSpoken), false);
        }

        /// <summary>
        /// The targetCards parameter hides the field. Each unsolved target is highlighted exactly
        /// while the dragged card overlaps it vertically, so the highlight follows the card.
        /// </summary>
        public void HighlightTest(Card card, List<CardWordPair> targetCards)
        {
            IEnumerable<CardWordPair> correctables = targetCards.Where((x) => x.State != CardState.CORRECT);
            foreach (CardWordPair tCard in correctables)
            {
                bool flag = card.ObjectHitTestVerticalOnly(tCard.GlobalBounds);
                tCard.SetHighlighted(flag);
            }
        }
        public void DragAndDrop(ISprite sprite, SpriteTouchedEventArgs e)
        {
            switch (e.EventType)
            {
                // Any other event type is ignored.
                default:
                    return;
                case SpriteTouchedEventType.TOUCH_DOWN:
                    // Only a touch that lands on the card starts a drag; otherwise the event is
                    // not stopped.
                    if (sprite.TouchHitTest(e))
                    {
                        e.StopPropagation = true;
                        sprite.IsFocus = true;
                        // Anchored at bottom centre so the card hangs from the touch point.
                        sprite.AnchorX = 0.5f;
                        sprite.AnchorY = 1;
                        sprite.SetPositionGlobal(e.X, e.Y);
                        sprite.ToFront();
                        (sprite as Card)?.SetHighlighted(true);
                        /// Using Where before-hand to ensure two cards are not active at the same time
                        /// IMPORTANT: Use where here prior to the operation, to get the reference, but not under the new .SetSpriteGroupTouchable<T>
                        /// Avoid using h.Where() in SetSpriteGroupTouchable<T>, as this will create a new LINQ reference
                        IEnumerable<CardWordPair> h = choiceCards.Where((x) => x.IsFocus == false && x.State != CardState.CORRECT);
                        GameObjectHelper.SetSpriteGroupTouchable(h, DragAndDrop, false);
                        return;
                    }
                    break;
                case SpriteTouchedEventType.TOUCH_MOVED:
                    // Only the card that took focus on touch-down follows the finger.
                    if (sprite.IsFocus == true)
                    {
                        e.StopPropagation = true;
                        sprite.SetPositionGlobal(e.X, e.Y);
                        HighlightTest((Card)sprite, targetCards);
                        return;
                    }
                    break;
                case SpriteTouchedEventType.TOUCH_UP:
                    // A release on a card without focus is ignored.
                    if (sprite.IsFocus == true)
                    {
                        (sprite as Card)?.SetHighlighted(false);
                        /// Set false before button events which may alter the rest of the group
                        e.StopPropagation = true;
                        /// Using Where before-hand to ensure two cards are not active at the same time
                        /// IMPORTANT: Use where here prior to the operation, to get the reference, but not under the new .SetSpriteGroupTouchable<T>
                        /// Avoid using h.Where() in SetSpriteGroupTouchable<T>, as this will create a new LINQ reference
                        IEnumerable<CardWordPair> h = choiceCards.Where((x) => x.IsFocus == false && x.State != CardState.CORRECT);
                        // Other unsolved cards are made touchable again before HitTest runs.
                        GameObjectHelper.SetSpriteGroupTouchable(h, DragAndDrop, true);
                        HitTest((CardWordPair)sprite);
                        // Anchors and focus are cleared only after HitTest has run on the dropped
                        // position.
                        sprite.AnchorX = 0;
                        sprite.AnchorY = 0;
                        sprite.IsFocus = false;
                    }
                    break;
            }
        }
        public int GetCardCount()
        {
            // One target card per pair, so this equals the number of pairs.
            return targetCards.Count;
        }
        public void Activate()
        {
            // Enables dragging on every choice card, solved ones included.
            GameObjectHelper.SetSpriteGroupTouchable(choiceCards, DragAndDrop, true);
        }
    }
}
