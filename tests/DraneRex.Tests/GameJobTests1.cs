using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.Runtime;
using DraneRex.Droid.Activities;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using Xunit;

namespace DraneRex.Tests;

/// <summary>
/// A unit of each of five game types played from the course list to the results screen by
/// touches on the game canvas, at the sprites' places read from the running game loop.
/// </summary>
[Collection("App")]
public class GameJobTests1
{
    const string Canvas = "gameActivityCanvasView";

    [Fact]
    public void SmashUnitIsPlayedToTheResults()
    {
        int before = StartUnit(1);
        Shoot(ChoicesShown<CardWordOption>().First(c => !c.IsTargetWord));
        Play(() => Choices<CardWordOption>().SingleOrDefault(c => c.IsTargetWord) is { } card ? () => Shoot(card) : null);
        Finish(1, before, 89);
    }

    [Fact]
    public void SentenceLinkUnitIsPlayedToTheResults()
    {
        int before = StartUnit(2);
        var cards = ChoicesShown<CardWordLink>();
        TouchShown(cards.First(c => c.Key != cards.MinBy(m => m.WordIndex).Key));
        Play(() => Choices<CardWordLink>().MinBy(c => c.WordIndex) is { } card ? () => TouchShown(card) : null);
        Finish(2, before, 89);
    }

    [Fact]
    public void CorrectionsUnitIsPlayedToTheResults()
    {
        int before = StartUnit(5);
        Play(() => Choices<CardWordOption>().SingleOrDefault(c => c.IsTargetWord) is { } card ? () => DropOnGap(card) : null);
        Finish(5, before, 100);
    }

    [Fact]
    public void PhrasePairsUnitIsPlayedToTheResults()
    {
        int before = StartUnit(3);
        var card = ChoicesShown<CardWordPair>().First();
        DropOn(card, Sprites<CardWordPair>().First(t => !t.IsTouchable && t.Key != card.Key));
        Play(() => Choices<CardWordPair>().FirstOrDefault() is { } c ? () => DropOnPair(c) : null);
        Finish(3, before, 86);
    }

    [Fact]
    public void ListeningUnitIsPlayedToTheResultsWithSpeechOn()
    {
        AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled, false);
        AndroidHost.Launch(typeof(MainActivity));
        AndroidHost.Tap("btnOptions");
        AndroidHost.Tap("chkEnabledTTS");
        Assert.True(AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled));
        var heard = new StringWriter();
        var console = Console.Out;
        Console.SetOut(TextWriter.Synchronized(heard));
        try
        {
            int before = StartUnit(4);
            Play(() => Choices<CardWordLink>().MinBy(c => c.WordIndex) is { } card ? () => TouchShown(card) : null);
            Finish(4, before, 100);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.True(Regex.Matches(heard.ToString(), @"^speak: .+[.?!]$", RegexOptions.Multiline).Count >= 8, heard.ToString());
    }

    /// <summary>From the course list to the game of the unit (chapter 1), past the gameplay tutorial.
    /// Earlier units not done yet are first marked done by the app's own test script, so that the
    /// unit is open whatever ran before. Gives the unit's score before.</summary>
    static int StartUnit(int unitId)
    {
        var unit = MenuManager.GetUnit(unitId);
        if (!unit.IsPlayable)
        {
            var earlier = MenuManager.FullUnitList.Where(u => u.ChapterId == unit.ChapterId && u.UnitOrder < unit.UnitOrder && u.Score == 0).Select(u => u.UnitId).ToList();
            Task.Run(() => GameState.LogUnitsCompletedAsTestScript(earlier)).Wait();
            Task.Run(MenuManager.UpdateContentPlayableAndProgress).Wait();
        }
        int before = MenuManager.GetUnit(unitId).Score;
        AndroidHost.Launch(typeof(MainActivity));
        // A game left by an earlier test (its screens torn down by Launch, not closed) ends, as on a fresh start.
        lock (LogicFrameController.lockLogicForMultiThreads)
        {
            GameState.DestroyGameLoop();
        }
        AndroidHost.Tap("txtCourseTitle", 2);
        AndroidHost.Tap("txtChapterTitle", 1);
        AndroidHost.Tap("txtUnit", unit.UnitOrder);
        AndroidHost.Tap("btnNext");
        Assert.True(AndroidHost.WaitUntil(() => AndroidHost.Screen().Contains("btn_backToMenu")));
        if (AndroidHost.Screen().Contains("btn_gameplay_tutorial_ok"))
        {
            AndroidHost.Tap("btn_gameplay_tutorial_ok");
        }
        return before;
    }

    /// <summary>Plays until the game shows its End button: a canvas tap while Next shows, otherwise
    /// the move given (null while there is none to make).</summary>
    static void Play(Func<Action> move)
    {
        var loop = GameState.CurrentGameLoop;
        var clock = Stopwatch.StartNew();
        while (!loop.ShouldEndGameButtonBeShowing)
        {
            Assert.True(clock.ElapsedMilliseconds < 60000, "the game did not end");
            var next = loop.ShouldNextButtonBeShowing ? () => AndroidHost.Touch(Canvas, 540, 900) : move();
            if (next == null)
            {
                AndroidHost.Wait(20);
            }
            else
            {
                next();
            }
        }
    }

    /// <summary>End is tapped; the results screen shows this game's score, saved as the unit's best.</summary>
    static void Finish(int unitId, int before, int percent)
    {
        var loop = GameState.CurrentGameLoop;
        Assert.True(AndroidHost.WaitUntil(() =>
        {
            if (loop.ShouldEndGameButtonBeShowing)
            {
                AndroidHost.Touch(Canvas, 540, 900);
            }
            return AndroidHost.Screen().StartsWith("ProgressCompleteActivity");
        }));
        Assert.Equal(percent, GameState.ProgressCompleteInfo.GameScorePercent);
        int best = Math.Max(before, percent);
        Assert.Equal(best, MenuManager.GetUnit(unitId).Score);
        Assert.True(AndroidHost.WaitUntil(() => Task.Run(() => DatabaseManager.GetFromOpenDatabaseAsync<UnitProgress>(DataBaseType.SAVE_DATA,
            "SELECT * FROM " + DatabaseManager.GetDbTableName(DbTable.PROGRESS))).Result.Any(p => p.UnitId == unitId && p.Score == best)));
    }

    /// <summary>A card dragged up from its place toward the falling line.</summary>
    static void Shoot(CardWordAbstract card)
    {
        var b = Bounds(card);
        AndroidHost.Drag(Canvas, b.MidX, b.MidY, b.MidX, 1);
    }

    /// <summary>A tap on a part of the card that no card drawn over it covers (cards may lie on each other).</summary>
    static void TouchShown(Card card)
    {
        var cards = Sprites<Card>().Where(c => c.IsTouchable).ToList();
        var over = cards.Skip(cards.IndexOf(card) + 1).Select(Bounds).ToList();
        var b = Bounds(card);
        var (x, y) = (from fy in new[] { 0.5f, 0.2f, 0.8f } from fx in new[] { 0.5f, 0.1f, 0.9f, 0.3f, 0.7f }
                      select (b.Left + fx * b.W, b.Top + fy * b.H)).First(p => !over.Any(o => p.Item1 > o.Left && p.Item1 < o.Right && p.Item2 > o.Top && p.Item2 < o.Bottom));
        AndroidHost.Touch(Canvas, x, y);
    }

    static void DropOnGap(CardWordOption card) => DropOn(card, ((GroupGapFill)card.Parent.Parent).SentenceInBox.GetCurrentMask());

    static void DropOnPair(CardWordPair card) => DropOn(card, Sprites<CardWordPair>().First(t => !t.IsTouchable && t.State != CardState.CORRECT && t.Key == card.Key));

    /// <summary>A card dragged onto another: it hangs above the finger, so the finger ends half a card
    /// below the other's middle.</summary>
    static void DropOn(ISprite card, ISprite onto)
    {
        SpriteBounds from = Bounds(card), to = Bounds(onto);
        AndroidHost.Drag(Canvas, from.MidX, from.MidY, to.MidX, to.MidY + from.H / 2);
    }

    /// <summary>The visible cards that take touches now (those just marked wrong too), not those on the move.</summary>
    static List<T> Choices<T>() where T : Card => Sprites<T>().Where(c => c.IsTouchable && (c.State == CardState.IDLE || c.State == CardState.INCORRECT)).ToList();

    static List<T> ChoicesShown<T>() where T : Card
    {
        List<T> found = null;
        Assert.True(AndroidHost.WaitUntil(() => (found = Choices<T>()).Count > 1));
        return found;
    }

    static SpriteBounds Bounds(ISprite sprite)
    {
        lock (LogicFrameController.lockLogicForMultiThreads)
        {
            return sprite.GlobalBounds;
        }
    }

    /// <summary>The visible sprites of a type on the current game's stage, drawn first first.</summary>
    static List<T> Sprites<T>()
    {
        var stage = (ISprite)typeof(TouchableCanvasWindow).GetField("stage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameState.CurrentGameLoop);
        var found = new List<T>();
        lock (LogicFrameController.lockLogicForMultiThreads)
        {
            Walk(stage, found);
        }
        return found;
    }

    static void Walk<T>(ISprite sprite, List<T> found)
    {
        if (sprite.IsVisible)
        {
            if (sprite is T t)
            {
                found.Add(t);
            }
            foreach (var child in sprite.Children.ToList())
            {
                Walk(child, found);
            }
        }
    }
}
