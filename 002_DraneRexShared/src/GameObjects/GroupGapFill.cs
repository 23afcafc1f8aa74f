/*
 * Runs one gap-fill passage: a sentence box with masked gaps plus a set of option cards the player
 * drags onto the current gap. The constructor and Reset build the sentence box, take its current
 * mask as the drop target and create the options, reusing pooled cards before making new ones,
 * then shuffle them into place and enable touch. DragAndDrop follows each drag and, on release,
 * HitTest decides the mark; a correct drop fills the gap, clears the options and either finishes
 * the passage or builds options for the next gap. Cards move between three lists, on screen,
 * fading out and pooled, and Deactivate and Destroy both cover all three.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.GameConfig;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;
using DraneRex.Shared.TextToSpeech;

namespace DraneRex.Shared.GameObjects
{
    public class GroupGapFill : Card, ISprite
    {
        /// <summary>
        /// Batch whose first sentence sizes the card lists; it is also handed to the sentence box.
        /// </summary>
        protected QuestionModelGrammarBatch qData;
        /// <summary>
        /// cardList holds the options on screen, cardListInTransition those fading out, and
        /// cardListPooled deactivated cards that CreateOptionCards takes back from index 0 before
        /// creating new ones.
        /// </summary>
        protected List<CardWordOption> cardList, cardListPooled, cardListInTransition;
        /// <summary>
        /// Caches PADDING_MAIN for option card widths and layout.
        /// </summary>
        protected float _pad;
        /// <summary>
        /// Raised in DragAndDrop when a correct drop completes the passage; CorrectAnswer fires on
        /// every correct drop and IncorrectAnswer on a wrong card dropped over the gap.
        /// </summary>
        public event GroupEventHandler CorrectPassage;
        public event GroupEventHandler CorrectAnswer;
        public event GroupEventHandler IncorrectAnswer;
        /// <summary>
        /// Parent of the sentence box and the live option cards; added after staticLayer.
        /// </summary>
        protected Sprite mainCardLayer;
        /// <summary>
        /// Receives the cards that DestroyChoices takes out of mainCardLayer while they fade out.
        /// </summary>
        private Sprite staticLayer;
        public PassageBoxAbstract SentenceInBox;
        /// <summary>
        /// Mask card of the current gap: the drop target for HitTest and HighlightTest, replaced
        /// whenever a new gap starts.
        /// </summary>
        protected Card mainFalseWord;
        /// <summary>
        /// Option card flagged IsTargetWord among the current options, looked up again after each
        /// CreateOptionCards.
        /// </summary>
        protected CardWordOption correctWord;

        private ObjectUseMode groupMode;
        /// <summary>
        /// Set by SetGroupAsCorrect; while true, CreateOptionCards builds nothing. Cleared by the
        /// constructor and by Reset.
        /// </summary>
        private bool _groupIsAlreadySetCorrect;

        /// <summary>
        /// Spoken text, written text and history all come from the sentence box.
        /// </summary>
        public override string SpokenTextValue { get {  return SentenceInBox.SpokenTextValue; } }
        public string WrittenTextValue { get {  return SentenceInBox.WrittenTextValue; } }
        public History SentenceHistoryObject { get { return SentenceInBox.SentenceHistoryObject;}   }
        /// <summary>
        /// Sentence box Y plus its height.
        /// </summary>
        public float BottomOfBox { get {
            return SentenceInBox.Y+SentenceInBox.H;
        }}
        /// <summary>
        /// Positions keyed by card count; SetOptionCardPositions uses an entry when one exists
        /// instead of computing the layout.
        /// </summary>
        private Dictionary<int, List<Point2D>> StandardPositions = new Dictionary<int, List<Point2D>>();

        public GroupGapFill(
            CanvasProperties canvasProps,
            SprArgs sprArgs,
            QuestionModelGrammarBatch qData,
            int groupIndex,
            ObjectUseMode groupMode,
            bool isGrowIn
        ) : base(canvasProps, sprArgs)
        {
            mainCardLayer = new Sprite();
            staticLayer = new Sprite();
            _pad = canvasProps.Dims.PADDING_MAIN;

            _groupIsAlreadySetCorrect = false;
            this.qData = qData;

            // Capacity is the first sentence's false phrases plus one correct option, e.g. 3 false
            // phrases give room for 4 cards.
            cardList = new List<CardWordOption>(qData.SentenceList[0].CountFalsePhrases+1);
            cardListPooled = new List<CardWordOption>(qData.SentenceList[0].CountFalsePhrases+1);
            cardListInTransition = new List<CardWordOption>(qData.SentenceList[0].CountFalsePhrases+1);
            // Both layers must be in place before _CreatePassage and CreateOptionCards add
            // children to mainCardLayer.
            AddChild(staticLayer);
            AddChild(mainCardLayer);

            SentenceInBox = _CreatePassage(groupIndex);
            // Read once the passage exists; this mask becomes the drop target.
            mainFalseWord =  SentenceInBox.GetCurrentMask();

            CreateOptionCards( groupMode, isGrowIn);
            this.groupMode = groupMode;
            // Looked up after the cards are built; FindLast returns null if no option is flagged
            // as the target.
            correctWord = cardList.FindLast(x=>x.IsTargetWord);
        }


        public virtual GroupGapFill Reset(
            CanvasProperties canvasProps,
            SprArgs sprArgs,
            QuestionModelGrammarBatch qData,
            int groupIndex,
            ObjectUseMode groupMode,
            bool isGrowIn
        ){
            _groupIsAlreadySetCorrect = false;
            // Card-level reset with the new canvas and sprite arguments, before the group state is
            // rebuilt.
            Reset(canvasProps, sprArgs);
            this.qData = qData;
            _pad = canvasProps.Dims.PADDING_MAIN;
            // Returns every active and fading card to the pool so CreateOptionCards reuses them
            // instead of allocating.
            _PoolAllCards();
            IsVisible = true;
            Alpha = 1;
            SentenceInBox = _CreatePassage(groupIndex);
            mainFalseWord =  SentenceInBox.GetCurrentMask();

            CreateOptionCards( groupMode);
            this.groupMode = groupMode;
            correctWord = cardList.FindLast(x=>x.IsTargetWord);
            return this;
        }
        /// <summary>
        /// The default places the sentence at Y 0; tutorial subclasses return PADDING_MAIN instead.
        /// </summary>
        protected virtual float _GetSentenceY(){
            return 0;
        }
        protected virtual float _GetSentenceAnchorY(){
            return  0;
        }
        /// <summary>
        /// Creates the PassageBoxGapFill on first use and resets the existing one on later calls,
        /// so Reset keeps a single sentence box; it is centred horizontally (X at half the width,
        /// AnchorX 0.5), spans the full width and sits at the Y a subclass chooses.
        /// </summary>
        protected virtual PassageBoxAbstract _CreatePassage(int groupIndex){
            SprArgs passageArgs = new SprArgs(){
                X = _w*0.5f, 
                Y = _GetSentenceY(), 
                W = _w,
                H= CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN,
                Radius = CanvasProps.Dims.RADIUS_MAIN,
                ScaleAnchorY = 0.5f,
                ScaleAnchorX = 0.5f,
                AnchorX = 0.5f,
                AnchorY = _GetSentenceAnchorY()
            };
            
            if(SentenceInBox!=null)
                SentenceInBox.Reset(CanvasProps, passageArgs, new CardConfiguration(CardColorMode.INDEXED){ BatchIndex = groupIndex, BrightMasks = true}, qData, true);
            else
                SentenceInBox = new PassageBoxGapFill(CanvasProps, passageArgs, new CardConfiguration(CardColorMode.INDEXED){ BatchIndex = groupIndex, BrightMasks = true}, qData);

            // The background stays off until SetPassageCorrect turns it on.
            SentenceInBox.DrawBackground = false;
            mainCardLayer.AddChild(SentenceInBox);

            return SentenceInBox;
        }

        /// <summary>
        /// Every false phrase (index at or past CountCorrectPhrases) and the correct option become
        /// cards; other correct phrases do not. E.g. CountCorrectPhrases 3, CountAllPhrases 5,
        /// CorrectOptionIndex 1: indices 1, 3 and 4 pass, giving one correct and two false cards.
        /// </summary>
        protected virtual bool IsOptionCard(QuestionModelGrammar currentQData, int cardIndex){
            if (currentQData.CorrectOptionIndex != cardIndex && cardIndex < currentQData.CountCorrectPhrases ){
                return false;
            }
            return true;
        }

        /// <summary>
        /// Half the width left after one padding, e.g. W 600 and padding 20 give 290;
        /// CreateOptionCards gives each card the same width.
        /// </summary>
        protected float _GetChoiceCardWidth(){
            return (W - CanvasProps.Dims.PADDING_MAIN) * 0.5f;
        }

        /// <summary>CreateOptionCards: correct options that are not currently in the sentence, and also false options
        /// </summary>
        protected void CreateOptionCards( ObjectUseMode groupMode, bool isGrowIn=true){
            // Skipped once the group is set correct, so no options reappear after it.
            if (!_groupIsAlreadySetCorrect){
                QuestionModelGrammar currentQData = this.SentenceInBox.GetCurrentQuestionData();
                for (int i = 0; i < (currentQData.CountAllPhrases ); i++){
                    
                    if (IsOptionCard(currentQData, i)){
                        // Tutorial groups use the TUT_CHOICE colour mode, all others CHOICE.
                        CardColorMode cardColorMode = groupMode == ObjectUseMode.TUTORIAL ? CardColorMode.TUT_CHOICE : CardColorMode.CHOICE;
                        SprArgs optargs = new SprArgs(){
                            X = 0,
                            Y = 0,
                            W = W * 0.5f -_pad*.5f,
                            ScaleAnchorY = 0.5f,
                            ScaleAnchorX = 0.5f,
                            Scale = 1,
                            Radius = CanvasProps.Dims.RADIUS_MAIN,
                            H= CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN,
                            Alpha = 1
                        };
                        CardWordOption card;
                        // A new card is made only when the pool is empty; otherwise the first
                        // pooled card is reset with the same arguments and removed from the pool.
                        if (this.cardListPooled.Count == 0){
                            card = new CardWordOption(
                                CanvasProps,
                                optargs,
                                currentQData.FalseOrCorrectPhraseAsWrittenAt(i),
                                currentQData.FalseOrCorrectPhraseAsPronouncedAt(i),
                                new CardConfiguration(cardColorMode),
                                GrammarWordBoxType.BOUNDED_WIDTH,
                                currentQData.CorrectOptionIndex == i
                            );
                        }
                        else{
                            card = this.cardListPooled[0];
                            card.Reset(
                                CanvasProps,
                                optargs,
                                currentQData.FalseOrCorrectPhraseAsWrittenAt(i),
                                currentQData.FalseOrCorrectPhraseAsPronouncedAt(i),
                                new CardConfiguration(cardColorMode),
                                GrammarWordBoxType.BOUNDED_WIDTH,
                                currentQData.CorrectOptionIndex == i
                            );
                            this.cardListPooled.RemoveAt(0);
                        }
                        mainCardLayer.AddChild(card);
                        card.IsVisible = true;
                        // Tracked in cardList, the list that positioning and touch handling work
                        // on.
                        this.cardList.Add(card);
                    }
                }

                // Runs once after all cards exist, since the layout depends on the card count.
                SetOptionCardPositions(isGrowIn);
            }
        }

        protected virtual void SetOptionCardPositions(bool IsGrowIn=true){
            // Cards and positions are each shuffled, so both the order of phrases and the
            // placement vary between calls.
            List<CardWordOption> cards = TableHelper.ShuffleListIntoNewList<CardWordOption>(cardList);
            List<Point2D> pos;
            // Computed positions start one padding below the sentence box, with cards as wide as
            // _GetChoiceCardWidth.
            if (!StandardPositions.TryGetValue(cards.Count, out pos))
                pos = GameObjectHelper.GetUnshuffledBlockChoicePositions(CanvasProps, cards.Count, this._GetChoiceCardWidth(), W, SentenceInBox.Bottom+_pad, H, CanvasProps.Dims.CARD_HEIGHT_TEXT_MAIN*0.5f, true);
            pos = TableHelper.ShuffleListIntoNewList<Point2D>(pos);

            // Indexes cards by the position count, so the layout must not return more positions
            // than there are cards.
            for (int i = 0; i < pos.Count; i++)
            {
                CardWordOption card = cards[i];
                card.CenterX = pos[i].X;
                card.Top = pos[i].Y;
                // Stores the placed spot as the card's initial position; the ResetPosition calls
                // in this class send cards back after a missed or cancelled drag.
                card.SetInitialPosition(card.X, card.Y);
            }

            // Touch is enabled and the cards shown only after every card has its place.
            ActivateGroup();
            MakeOptionCardsAppear(IsGrowIn);
        }

        /// <summary>
        /// On timeout every option is marked incorrect, sent home, unhighlighted and unfocused, its
        /// anchors reset from the drag values (0.5, 1) to (0, 0), and touch is turned back on for
        /// all options.
        /// </summary>
        public virtual void OnCountDownTimeOut(){
            SentenceInBox.OnCountDownTimeOut();
            foreach (CardWordOption card in this.cardList)
            {
                card.SetIncorrect();
                card.ResetPosition();
                card.SetHighlighted(false);
                card.IsFocus = false;
                card.AnchorX = 0f;
                card.AnchorY = 0f;
            }
            GameObjectHelper.SetSpriteGroupTouchable<CardWordOption>(cardList, DragAndDrop, true);
        }

        /// <summary>
        /// Same lookup the constructor uses for correctWord; subclasses call it after options are
        /// rebuilt.
        /// </summary>
        protected CardWordOption GetCorrectCurrentOption(){
            return cardList.FindLast(x=>x.IsTargetWord);
        }

        /// <summary>
        /// Walks backwards so RemoveAt skips no entry. The target card is pooled and deactivated at
        /// once; every other card moves from mainCardLayer to staticLayer, fades out and is pooled
        /// by _DestroySprite when it reports ready to be destroyed.
        /// </summary>
        public void DestroyChoices(){
            for (int i = cardList.Count -1; i >= 0 ; i--){
                CardWordOption tempCard = cardList[i];
                tempCard.AddTouchEventListener(DragAndDrop, false);
                cardList.RemoveAt(i);
                if(tempCard.IsTargetWord){
                    cardListPooled.Add(tempCard);
                    tempCard.Deactivate();
                    // Drops any earlier _DestroySprite subscription so the card cannot be pooled a
                    // second time.
                    tempCard.SPRITE_READY_TO_BE_DESTROYED-=_DestroySprite;
                }
                else{
                    cardListInTransition.Add(tempCard);
                    mainCardLayer.RemoveChild(tempCard);
                    staticLayer.AddChild(tempCard);
                    tempCard.FadeOutAndDestroy();
                    tempCard.SPRITE_READY_TO_BE_DESTROYED+=_DestroySprite;
                }
            }
        }
        
        /// <summary>
        /// Runs once per faded card: moves it from the transition list to the pool, deactivates it
        /// and unsubscribes itself.
        /// </summary>
        private void _DestroySprite(ISprite sender, SpriteSequenceEventEventArgs e){
            CardWordOption tempCard = (CardWordOption)sender;
            cardListInTransition.Remove(tempCard);
            cardListPooled.Add(tempCard);
            tempCard.Deactivate();
            tempCard.SPRITE_READY_TO_BE_DESTROYED-=_DestroySprite;
        }

        /// <summary>
        /// One-shot: unsubscribes before raising the group's sequence-complete, so a later throb of
        /// the sentence box does not raise it again.
        /// </summary>
        protected void _OnThrobbed(ISprite sender, SpriteSequenceEventEventArgs e){
            SentenceInBox.SPRITE_THROBBED-=_OnThrobbed;
            this.InvokeSpriteSequenceComplete();
        }

        /// <summary>
        /// Shows the sentence background, marks it correct and waits for its SPRITE_THROBBED, which
        /// raises the group's sequence-complete through _OnThrobbed.
        /// </summary>
        public virtual void SetPassageCorrect(){
            SentenceInBox.DrawBackground = true;
            SentenceInBox.SetCorrect();
            SentenceInBox.SPRITE_THROBBED+=_OnThrobbed;
        }

        /// <summary>
        /// The flag is set last; from then on CreateOptionCards ignores calls until Reset.
        /// </summary>
        public void SetGroupAsCorrect(){
            SetPassageCorrect();
            DestroyChoices();
            _groupIsAlreadySetCorrect = true;
        }

        /// <summary>
        /// Overlap is tested both ways on global bounds, so either box reaching into the other
        /// counts. Any overlap gives CORRECT for the target card and INCORRECT for others; no
        /// overlap gives NOTHING.
        /// </summary>
        public Mark HitTest(CardWordOption card){
            Card cardWithIndex = mainFalseWord;
            if (card.ObjectHitTest(cardWithIndex.GlobalBounds) || cardWithIndex.ObjectHitTest(card.GlobalBounds)){
                if (card.IsTargetWord){
                    return Mark.CORRECT;
                }
                return Mark.INCORRECT;
            }
            return Mark.NOTHING;
        }

        /// <summary>
        /// Touch handler attached to every option card; a drag is tracked through the sprite's
        /// IsFocus flag from TOUCH_DOWN until TOUCH_UP or any other event type.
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
                        // Anchor (0.5, 1) puts the card's bottom centre at the touch point that
                        // SetPositionGlobal moves it to.
                        sprite.AnchorX = 0.5f;
                        sprite.AnchorY = 1f;

                        sprite.SetPositionGlobal(e.X, e.Y);
                        sprite.ToFront();
                        (sprite as Card)?.SetHighlighted(true);
                        // Turns touch off on the other cards whose State is not IDLE while this
                        // one is held.
                        GameObjectHelper.SetSpriteGroupTouchable<CardWordOption>(cardList.Where(x=>!x.IsFocus && x.State != CardState.IDLE), DragAndDrop, false);

                    } break;

                case SpriteTouchedEventType.TOUCH_MOVED:
                    if (sprite.IsFocus)
                    {
                        e.StopPropagation = true;
                        sprite.SetPositionGlobal(e.X, e.Y);
                        // Gives highlight feedback while the dragged card is over the current gap.
                        GameObjectHelper.HighlightTest((Card)sprite, mainFalseWord);
                    }break;

                case SpriteTouchedEventType.TOUCH_UP:
                    if (sprite.IsFocus)
                    {
                        sprite.IsFocus = false;
                        CardWordOption card = (CardWordOption)sprite;
                        card.SetHighlighted(false);
                        e.StopPropagation = true;

                        switch (HitTest(card))
                        {
                            case Mark.CORRECT:
                                // The accepted card stops taking touch before the choices are
                                // cleared.
                                card.AddTouchEventListener(DragAndDrop, false);
                                TextToSpeechPlayer.Stop();
                                // Speech in progress is stopped before the sentence is spoken,
                                // with its IsQuestion flag passed along.
                                TextToSpeechPlayer.Speak(this.SentenceInBox.SpokenTextValue, this.SentenceInBox.IsQuestion);
                                this.SentenceInBox.SetWordCorrect();
                                CorrectAnswer?.Invoke(this);
                                // Runs before the completion check, so the old options are fading
                                // or pooled before any new ones are created.
                                DestroyChoices();
                                
                                if (this.SentenceInBox.IsPassageComplete()){
                                    SetPassageCorrect();
                                    CorrectPassage?.Invoke(this);
                                }
                                else{
                                    // Re-read after SetWordCorrect so the next drop is tested
                                    // against the passage's current gap; fresh options are then
                                    // built for it and correctWord updated.
                                    mainFalseWord = this.SentenceInBox.GetCurrentMask();
                                    CreateOptionCards(groupMode);
                                    correctWord = cardList.FindLast(x=>x.IsTargetWord);
                                }
                                break;
                            case Mark.INCORRECT:
                                // The wrong card goes home and is marked incorrect, the gap mask
                                // is marked as well, and every option gets touch back with anchors
                                // reset to (0, 0).
                                card.ResetPosition();
                                card.SetIncorrect();
                                this.SentenceInBox.GetCurrentMask().SetIncorrect();
                                IncorrectAnswer?.Invoke(this);
                                GameObjectHelper.SetSpriteGroupTouchable<CardWordOption>(cardList, DragAndDrop, true);
                                card.AnchorX = 0f;
                                card.AnchorY = 0f;
                                break;
                            case Mark.NOTHING:
                            default:
                                // Dropped away from the gap: the card returns home, its highlight
                                // is cleared, touch is restored and HighlightTest runs again with
                                // the card back in place.
                                card.ResetPosition();
                                card.SetHighlighted(false);
                                GameObjectHelper.SetSpriteGroupTouchable<CardWordOption>(cardList, DragAndDrop, true);
                                GameObjectHelper.HighlightTest(card, mainFalseWord);
                                card.AnchorX = 0f;
                                card.AnchorY = 0f;
                                break;
                        }
                    }break;
    
                default:
                {
                    // Any other event type ends a held drag the same way as a drop away from the
                    // gap.
                    if (sprite.IsFocus)
                    {    
                        Card card = (Card)sprite;
                        card.ResetPosition();
                        card.IsFocus = false;
                        card.SetHighlighted(false);
                        //Need to get all of them since States may be induced after selection
                        GameObjectHelper.SetSpriteGroupTouchable<CardWordOption>(cardList, DragAndDrop, true);
                        GameObjectHelper.HighlightTest(card, mainFalseWord);
                        card.AnchorX = 0f;
                        card.AnchorY = 0f;
                    }
                }break;
            }
        }

        /// <summary>
        /// Only cards whose State is not IDLE are reset. Removing the listener before adding it
        /// back leaves the card with one subscription, and State is forced to IDLE so a later call
        /// skips it.
        /// </summary>
        public void SetToUntouchedPosition(){
            List<CardWordOption> cardsToReset = cardList.FindAll(x=>x.State != CardState.IDLE);
            foreach (CardWordOption tempCard in cardsToReset)
            {
                tempCard.ResetPosition();
                tempCard.SetHighlighted(false);
                tempCard.AddTouchEventListener(DragAndDrop, false);
                tempCard.AddTouchEventListener(DragAndDrop, true);
                tempCard.State = CardState.IDLE;
                tempCard.IsFocus = false;
                tempCard.AnchorX = 0f;
                tempCard.AnchorY = 0f;
            }
        }

        /// <summary>
        /// Pausing puts any dragged card back and clears its touch state.
        /// </summary>
        public void Pause(){
            SetToUntouchedPosition();
        }

        public float CorrectSentenceHeight(){
            return this.SentenceInBox.H;
        }

        /// <summary>
        /// Cards are always shown; the grow-in animation runs only when requested.
        /// </summary>
        public virtual void MakeOptionCardsAppear(bool isGrowWhenAppears){
            foreach (CardWordOption card in this.cardList)
            {
                card.IsVisible = true;
                if (isGrowWhenAppears){
                    card.MakeAppear();
                }
            } 
        }

        public void ActivateGroup(){
            GameObjectHelper.SetSpriteGroupTouchable<CardWordOption>(cardList, DragAndDrop, true);
        }


        /// <summary>
        /// Both loops walk backwards for RemoveAt. Unsubscribing _DestroySprite first means a fade
        /// that finishes later cannot add the same card to cardListPooled a second time.
        /// </summary>
        private void _PoolAllCards(){
            for (int i = cardList.Count -1; i >= 0 ; i--){
                CardWordOption tempCard = cardList[i];
                tempCard.SPRITE_READY_TO_BE_DESTROYED-=_DestroySprite;
                tempCard.AddTouchEventListener(DragAndDrop, false);
                cardList.RemoveAt(i);
                cardListPooled.Add(tempCard);
                tempCard.Deactivate();
            }

            for (int i = cardListInTransition.Count -1; i >= 0 ; i--){
                CardWordOption tempCard = cardListInTransition[i];
                tempCard.SPRITE_READY_TO_BE_DESTROYED-=_DestroySprite;
                tempCard.AddTouchEventListener(DragAndDrop, false);
                cardListInTransition.RemoveAt(i);
                cardListPooled.Add(tempCard);
                tempCard.Deactivate();
            }
        }

        /// <summary>
        /// Touch is turned off for all three lists before the cards are pooled and the group itself
        /// is deactivated.
        /// </summary>
        public override void Deactivate()
        {
            GameObjectHelper.SetSpriteGroupTouchable<CardWordOption>(cardList, DragAndDrop, false);
            GameObjectHelper.SetSpriteGroupTouchable<CardWordOption>(cardListPooled, DragAndDrop, false);
            GameObjectHelper.SetSpriteGroupTouchable<CardWordOption>(cardListInTransition, DragAndDrop, false);
            _PoolAllCards();
            base.Deactivate();
        }
        /// <summary>
        /// Destroys from the end and leaves the list empty.
        /// </summary>
        private void _DestroyGameObjectGroup<T>(List<T> grp) where T: Sprite{
            for (int i = grp.Count -1; i >= 0 ; i--){
                grp[i].Destroy();
                grp.RemoveAt(i);
            }
        }

        /// <summary>
        /// This is called at the end of the execution for the object
        /// </summary>
        private void _DestroyAllGameObjects(){
            _DestroyGameObjectGroup<CardWordOption>(cardListPooled);
            _DestroyGameObjectGroup<CardWordOption>(cardListInTransition);
            _DestroyGameObjectGroup<CardWordOption>(cardList);
        }
        /// <summary>
        /// Detaches touch from all three lists, destroys every card in them, then destroys the
        /// group itself.
        /// </summary>
        public override void Destroy(){
            GameObjectHelper.SetSpriteGroupTouchable<CardWordOption>(cardList, DragAndDrop, false);
            GameObjectHelper.SetSpriteGroupTouchable<CardWordOption>(cardListPooled, DragAndDrop, false);
            GameObjectHelper.SetSpriteGroupTouchable<CardWordOption>(cardListInTransition, DragAndDrop, false);
            _DestroyAllGameObjects();
            base.Destroy();
        }


        /// <summary>
        /// The sentence box runs the exit animation; the group is marked ready to be destroyed when
        /// that box reports its sequence complete.
        /// </summary>
        public override void MakeExitOnFinishedCorrectAndDestroy(){
            SentenceInBox.MakeExitOnFinishedCorrectAndDestroy();
            SentenceInBox.SPRITE_SEQUENCE_COMPLETE+=ReadyToBeDestroyed;
        }
    }
}   
