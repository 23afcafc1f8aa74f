using System.Text.RegularExpressions;
using Android.Runtime;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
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
    [Fact]
    public void SmashUnitIsPlayedToTheResults()
    {
        int before = StartUnit(1);
        var choices = ChoicesShown<CardWordOption>();
        // A passage slides in from above the game's window, which clips it: what shows of it lies under the HUD.
        float passageTop = Math.Max(Bounds(Sprites<PassageBoxSmash>().First()).Top, ((TouchableCanvasWindow)GameState.CurrentGameLoop).WindowTop);
        Assert.True(passageTop >= Bounds(Sprites<Hud>().Single()).Bottom, "the passage starts under the HUD");
        Shoot(choices.First(c => !c.IsTargetWord));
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
        CourseList();
        AndroidHost.Tap("btnOptions");
        AndroidHost.Tap("chkEnabledTTS");
        Assert.True(AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled));
        using var heard = new Printed();
        int before = StartUnit(4);
        Play(() => Choices<CardWordLink>().MinBy(c => c.WordIndex) is { } card ? () => TouchShown(card) : null);
        Finish(4, before, 100);
        Assert.True(Regex.Matches(heard.ToString(), @"^speak: .+[.?!]$", RegexOptions.Multiline).Count >= 8, heard.ToString());
    }

    /// <summary>From the course list to the game of the unit (chapter 1), its earlier units done,
    /// past the gameplay tutorial. Gives the unit's score before.</summary>
    static int StartUnit(int unitId)
    {
        CompleteEarlierUnits(unitId);
        int before = MenuManager.GetUnit(unitId).Score;
        OpenUnit(1, MenuManager.GetUnit(unitId).UnitOrder);
        StartGame();
        return before;
    }

    /// <summary>End is tapped; the results screen shows this game's score, saved as the unit's best.</summary>
    static void Finish(int unitId, int before, int percent)
    {
        EndGame();
        Assert.Equal(percent, GameState.ProgressCompleteInfo.GameScorePercent);
        int best = Math.Max(before, percent);
        Assert.Equal(best, MenuManager.GetUnit(unitId).Score);
        Assert.True(AndroidHost.WaitUntil(() => SavedScores(unitId).Contains(best)));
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
}
