using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
// ============================ Game objects ============================
namespace DraneRex.Shared.GameObjects
{
    using DraneRex.Shared.GFXSprites;
    using DraneRex.Shared.GameConfig;
    using DraneRex.Shared.ContentData;
    using DraneRex.Shared.GFXGameEngine;

    public class GroupCorrections : GroupGapFill
    {
        public GroupCorrections(CanvasProperties canvasProps, SprArgs sprArgs, QuestionModelGrammar qData, int groupIndex, ObjectUseMode groupMode, bool isGrowIn)
            : base(canvasProps, sprArgs, new QuestionModelGrammarBatch(new List<QuestionModelGrammar> { qData }), groupIndex, groupMode, isGrowIn) { }
        public GroupCorrections Reset(CanvasProperties canvasProps, SprArgs sprArgs, QuestionModelGrammar qData, int groupIndex, ObjectUseMode groupMode, bool isGrowIn)
        { base.Reset(canvasProps, sprArgs, new QuestionModelGrammarBatch(new List<QuestionModelGrammar> { qData }), groupIndex, groupMode, isGrowIn); return this; }
        protected override PassageBoxAbstract _CreatePassage(int groupIndex) { return null; }
    }
    public class GameSpeedManager
    {
        public GameSpeedManager(GameSpeedMode mode, float travelDistance, int streakRequired) { }
        public float CurrentGameSpeed { get; }
        public void SetOffScreen() { }
        public void SetCorrect() { }
        public void SetIncorrect() { }
        public void SetLastChanceBonus() { }
        public void SetBoundaryRebound() { }
        public void OnGameSpeedUpdated() { }
        public void OnPause() { }
        public void OnResume() { }
        public void Destroy() { }
    }
    public static class GameObjectHelper
    {
        public static void DestroySpriteList<T>(List<T> list) where T : ISprite { }
        public static void SetSpriteGroupTouchable<T>(IEnumerable<T> sprites, SpriteTouchedEventHandler handler, bool touchable) where T : ISprite { }
        public static void HighlightTest(Card card, Card target) { }
        public static void HighlightTest(Card card, List<Card> targets) { }
        public static void PoolSpriteList<T>(List<T> active, List<T> pooled, int fromIndex) where T : ISprite { }
        public static void CreateCardGrid(CanvasProperties canvasProps, CardGridArgs args) { }
        public static List<Point2D> GetUnshuffledBlockChoicePositions(CanvasProperties canvasProps, int count, float cardWidth, float areaWidth, float areaTop, float areaBottom, float gap, bool centreVertically) { return null; }
        public static void SetCardsAtRandomPositions<T>(CanvasProperties canvasProps, List<T> cards, float left, float top, float width, float height) where T : Card { }
        public static List<Point2D> CalculateIndividualDestinationWordPositionsRelativeToPassageBox(CanvasProperties canvasProps, List<Card> cards, PassageBoxAbstract passage, float x, float y, float w, float h, AlignmentHorizontal alignH, AlignmentVertical alignV) { return null; }
    }
}

namespace DraneRex.Shared.ImageEditing
{
    using DraneRex.Shared.ContentData;
    using DraneRex.Shared.GameConfig;
    public class PictureEditingCanvas : DraneRex.Shared.GameLoops.ConfiguredCanvasWindow
    {
        public PictureEditingCanvas(List<QuestionModelVocabCard> vocabData, DraneRex.Shared.GFXGameEngine.CanvasConfig canvasConfig, NativeViewsOnCanvasDimensions nativeElements) : base(canvasConfig, nativeElements) { }
        public void Next() { }
        public void Prev() { }
        public string GetCurrentWord() { return ""; }
        public void ResetImage() { }
        public void SetEditMode(PictureEditingMode mode) { }
        public void SetSelectAll(bool all) { }
        public void SaveImageChangesToSession() { }
    }
}
namespace DraneRex.Shared.GameLoops
{
    public class GameplayTutorialTimer
    {
        public event DraneRex.Shared.GFXGameEngine.FrameTimer.FrameTimerEventHandler TimerComplete;
        public GameplayTutorialTimer(bool isGameplayUnderstood) { }
        public void Reset(float durationMs) { }
        public void Pause() { }
        public void Resume() { }
        public void Destroy() { }
        public void UserHasWorkedOutGameplay() { }
    }
}
