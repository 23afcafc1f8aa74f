/*
 * Drives the gap-fill and vocabulary games the way a learner would, with taps, drags and Back,
 * then checks the screen dump, the running game loop, stored settings and saved scores. The four
 * answer pickers read the current loop's cards and targets by field name. Answer asks one of them
 * for a card and a target, then drops the card there. PlayToResults repeats Answer until the level
 * reports complete, ends the game and checks the saved 100%. Some tests change stored settings and
 * set them back in finally blocks, because every test in the App collection shares one app.
 */
using Android.Runtime;
using DraneRex.Shared.Animations;
using DraneRex.Shared.GameLoops;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.GFXSprites;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using Xunit;

namespace DraneRex.Tests;

/// <summary>
/// Units of the gap-fill and vocabulary games played to the end by touches on the game canvas, and
/// what a player does in a game: hints, the gameplay tutorial, pause, settings and quit. Where to
/// touch is read from the game's sprites (canvas pixels are the canvas view's pixels), as a player
/// sees them; a card hangs above the finger while dragged, so it is dropped half its height below
/// the middle of its target.
/// </summary>
[Collection("App")]
public class GameJobTests2
{
    // Each gives the card to drag and the target to drop it on.
    static (ISprite, ISprite) GapFillAnswer(IGameLoop loop)
    {
        // The group holding the sentence now in play; its card list and its sentence box give the
        // card and the target.
        var group = Field<GroupGapFill>(loop, "currentWordGroupCards");
        // Last takes the last card flagged as the target word, and throws if none is. The target
        // is the sentence box's current mask sprite, so the card is dropped on the gap.
        return (Field<List<CardWordOption>>(group, "cardList").Last(c => c.IsTargetWord), group.SentenceInBox.GetCurrentMask());
    }

    /// <summary>
    /// Same pair as GapFillAnswer, but with the first card not flagged as the target word, which
    /// makes the drop a wrong answer. First throws if every card is the target word.
    /// </summary>
    static (ISprite, ISprite) GapFillWrongAnswer(IGameLoop loop)
    {
        var group = Field<GroupGapFill>(loop, "currentWordGroupCards");
        return (Field<List<CardWordOption>>(group, "cardList").First(c => !c.IsTargetWord), group.SentenceInBox.GetCurrentMask());
    }

    static (ISprite, ISprite) VocabMatchAnswer(IGameLoop loop)
    {
        // Only a visible choice card is taken, and First throws when none is visible.
        var card = Field<List<Card>>(loop, "choiceCards").First(c => c.IsVisible);
        // Choice and target are paired by equal Key.
        return (card, Field<List<Card>>(loop, "targetCards").First(t => t.Key == card.Key));
    }

    static (ISprite, ISprite) VocabGrowAnswer(IGameLoop loop)
    {
        // The grow game has a single target card. Its Key picks the matching choice card, which is
        // dropped on the targetBoundary sprite and not on the card itself.
        var picture = Field<Card>(loop, "targetCard");
        return (Field<List<Card>>(loop, "choiceCards").First(c => c.Key == picture.Key), Field<ISprite>(loop, "targetBoundary"));
    }

    /// <summary>
    /// An id counts only when a space follows it in the screen dump. So "btn_gameplay_tutorial" is
    /// not found inside "btn_gameplay_tutorial_ok ".
    /// </summary>
    static bool Shows(string id) => AndroidHost.Screen().Contains(id + " ");

    /// <summary>Course 1, the chapter and unit rows given, Start; the game is on screen.</summary>
    static void OpenGame(int chapterRow, int unitRow, bool dismissTutorial = true)
    {
        // dismissTutorial goes on to StartGame. The tutorial test passes false and then finds the
        // tutorial's OK button showing.
        OpenUnit(chapterRow, unitRow);
        StartGame(dismissTutorial);
    }

    /// <summary>One answer: Next first if it is showing, then the card dragged onto its target.</summary>
    static void Answer(Func<IGameLoop, (ISprite Card, ISprite Target)> answer)
    {
        var loop = GameState.CurrentGameLoop;
        // While Next is expected, a tap on the canvas comes before the drag.
        if (loop.ShouldNextButtonBeShowing)
        {
            AndroidHost.Tap(Canvas);
        }
        ISprite card, target;
        // The card and target are picked while holding
        // LogicFrameController.lockLogicForMultiThreads. The drag itself happens after the lock is
        // released.
        lock (LogicFrameController.lockLogicForMultiThreads)
        {
            (card, target) = answer(loop);
        }
        DropOn(card, target);
    }

    /// <summary>
    /// Highest saved score for the unit, or 0 when none is saved yet. DefaultIfEmpty keeps Max from
    /// throwing on an empty sequence.
    /// </summary>
    static int SavedScore(int unitId) => SavedScores(unitId).DefaultIfEmpty(0).Max();

    /// <summary>Plays the unit with right answers only to the results screen; its 100% is saved.</summary>
    static void PlayToResults(int chapterRow, int unitRow, int unitId, Func<IGameLoop, (ISprite, ISprite)> rightAnswer)
    {
        OpenGame(chapterRow, unitRow);
        var loop = GameState.CurrentGameLoop;
        // The results object from before this game, kept so the code below can check that
        // finishing the game replaced it.
        var results = GameState.ProgressCompleteInfo;
        // Capped at 30 answers. A game that never reports its level complete still leaves the
        // loop, and the checks after EndGame then fail.
        for (int answers = 0; !loop.IsLevelComplete && answers < 30; answers++)
        {
            Answer(rightAnswer);
        }
        EndGame();
        Assert.NotSame(results, GameState.ProgressCompleteInfo);
        Assert.Equal(100, GameState.ProgressCompleteInfo.GameScorePercent);
        // The stored score is polled with WaitUntil rather than read once.
        Assert.True(AndroidHost.WaitUntil(() => SavedScore(unitId) == 100));
        Assert.Equal(100, MenuManager.GetUnit(unitId).Score);
    }

    [Fact]
    public void GapFillUnitIsPlayedToTheResultsAndSaved() => PlayToResults(2, 1, 6, GapFillAnswer);

    [Fact]
    public void QaGapFillUnitIsPlayedToTheResultsAndSaved()
    {
        // When unit 6 has no score yet, it is played to its results first; unit 7 follows either
        // way.
        if (MenuManager.GetUnit(6).Score == 0)
        {
            PlayToResults(2, 1, 6, GapFillAnswer);
        }
        PlayToResults(2, 2, 7, GapFillAnswer);
    }

    [Fact]
    public void VocabMatchUnitIsPlayedToTheResultsAndSaved() => PlayToResults(3, 1, 9, VocabMatchAnswer);

    [Fact]
    public void VocabGrowUnitIsPlayedToTheResultsAndSaved()
    {
        // The vocabulary match unit 9 is played first when it has no score, then unit 10.
        if (MenuManager.GetUnit(9).Score == 0)
        {
            PlayToResults(3, 1, 9, VocabMatchAnswer);
        }
        PlayToResults(3, 2, 10, VocabGrowAnswer);
    }

    [Fact]
    public void HintsGiveWayToTheHintsButtonWhichGoesBackToTheIntroAndOnToTheSameGame()
    {
        OpenGame(2, 1);
        var loop = GameState.CurrentGameLoop;
        // Before any answer, the hints view shows and the tutorial button does not.
        Assert.True(Shows("hintsView") && !Shows("btn_show_tutorial"));

        // Three right answers in a row swap the hints for the tutorial button.
        for (int i = 0; i < 3; i++)
        {
            Answer(GapFillAnswer);
        }
        Assert.True(!Shows("hintsView") && Shows("btn_show_tutorial"));

        AndroidHost.Tap("btn_show_tutorial");
        string intro = AndroidHost.Screen();
        Assert.StartsWith("GameIntroActivity", intro);
        Assert.Contains("\"Present simple\"", intro);
        AndroidHost.Tap("btnNext");
        Assert.StartsWith("GameActivity", AndroidHost.Screen());
        // The same loop carries on after the intro. Its progress is 75, three right answers at 25
        // each, the same step seen as 25 after one answer in the settings test.
        Assert.Same(loop, GameState.CurrentGameLoop);
        Assert.Equal(75, loop.GetProgress());
    }

    [Fact]
    public void AWrongWordBreaksTheStreakAndBringsTheHintsBack()
    {
        OpenGame(2, 1);
        for (int i = 0; i < 3; i++)
        {
            Answer(GapFillAnswer);
        }
        Assert.False(Shows("hintsView"));
        // One wrong word after three right ones drops progress from 75 to 0.
        Answer(GapFillWrongAnswer);
        Assert.Equal(0, GameState.CurrentGameLoop.GetProgress());
        Assert.True(Shows("hintsView") && !Shows("btn_show_tutorial"));
    }

    [Fact]
    public void GameplayTutorialShowsAtStartAfterTheDelayAndOnItsButtonUntilNotWanted()
    {
        // A learner who has not yet played a gap fill.
        AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipGapFill, true);
        AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsUnderstoodGameTypeGapFill, false);
        // false leaves the tutorial up, so its Start button and its check box can be checked.
        OpenGame(2, 1, false);
        Assert.Contains("btn_gameplay_tutorial_ok Button \"Start\"", AndroidHost.Screen());
        Assert.True(Shows("checkBox"));
        // The animation is read from the current activity's gameViewModel and must be a
        // TutAbstract.
        Assert.IsAssignableFrom<TutAbstract>(Field<object>(Field<object>(AndroidHost.CurrentActivity, "gameViewModel"), "thisGameplayAnimation"));
        // Two canvas screenshots are compared byte by byte. Any difference within 3000 ms counts
        // as the tutorial moving.
        string frame = Path.GetTempFileName();
        AndroidHost.Shot(Canvas, frame);
        byte[] first = File.ReadAllBytes(frame);
        // It moves (between holds of half a second).
        Assert.True(AndroidHost.WaitUntil(() =>
        {
            AndroidHost.Shot(Canvas, frame);
            return !first.SequenceEqual(File.ReadAllBytes(frame));
        }, 3000));
        File.Delete(frame);
        AndroidHost.Tap("btn_gameplay_tutorial_ok");
        Assert.False(Shows("btn_gameplay_tutorial_ok"));

        // No answer for the delay: it comes back, to be closed with OK only.
        Assert.True(AndroidHost.WaitUntil(() => Shows("btn_gameplay_tutorial_ok"), 15000));
        // On its return after the delay, the tutorial's button reads OK instead of Start and the
        // check box is gone.
        Assert.Contains("btn_gameplay_tutorial_ok Button \"OK\"", AndroidHost.Screen());
        Assert.False(Shows("checkBox"));
        // A canvas tap does not close the returned tutorial; only OK does.
        AndroidHost.Tap(Canvas);
        Assert.True(Shows("btn_gameplay_tutorial_ok"));
        AndroidHost.Tap("btn_gameplay_tutorial_ok");
        Assert.False(Shows("btn_gameplay_tutorial_ok"));

        // Opened from its own button, the tutorial does close on a canvas tap.
        AndroidHost.Tap("btn_gameplay_tutorial");
        Assert.True(Shows("btn_gameplay_tutorial_ok"));
        AndroidHost.Tap(Canvas);
        Assert.False(Shows("btn_gameplay_tutorial_ok"));

        // "Do not show this again" at the next start keeps it away from the start after.
        AndroidHost.Back();
        // Two Backs leave the game and its intro. The first txtUnit row and btnNext then start a
        // game again.
        AndroidHost.Back();
        AndroidHost.Tap("txtUnit", 1);
        AndroidHost.Tap("btnNext");
        Assert.True(AndroidHost.WaitUntil(() => Shows("btn_gameplay_tutorial_ok")));
        // The check box is ticked before OK, and the setting then reads false.
        AndroidHost.Tap("checkBox");
        AndroidHost.Tap("btn_gameplay_tutorial_ok");
        Assert.False(AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsShowTipGapFill));
        AndroidHost.Back();
        AndroidHost.Back();
        AndroidHost.Tap("txtUnit", 1);
        AndroidHost.Tap("btnNext");
        // The pause button marks the game as up; with the setting off, no tutorial shows with it.
        Assert.True(AndroidHost.WaitUntil(() => Shows("btn_pause_on_game_screen")));
        Assert.False(Shows("btn_gameplay_tutorial_ok"));
    }

    [Fact]
    public void PauseListsTheSentencesPlayedSoFarAndSpeaksThem()
    {
        AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled, true);
        OpenGame(2, 1);
        Answer(GapFillAnswer);
        // After one answer the history holds two sentences, one for each of the two listen taps
        // below.
        var played = GameState.CurrentGameLoop.GetInGameHistory().Select(h => h.Sentence).ToList();
        Assert.Equal(2, played.Count);

        AndroidHost.Tap("btn_pause_on_game_screen");
        string dialog = AndroidHost.Screen();
        Assert.Contains("dialog DialoguePause", dialog);
        Assert.All(played, sentence => Assert.Contains($"txtSentence ClickableSelectableTextView \"{sentence}\"", dialog));
        // The scene takes no touches while the pause dialog is open. After btnNo it takes them
        // again.
        Assert.False(((TouchableCanvasWindow)GameState.CurrentGameLoop).SceneIsTouchable);

        // Output captured by Out is searched for speak lines: the first row's GB button and the
        // second row's US button give one sentence each.
        string said = Out(() =>
        {
            AndroidHost.Tap("btnListenGB", 1);
            AndroidHost.Tap("btnListenUS", 2);
        });
        Assert.Contains($"speak: {played[0]}", said);
        Assert.Contains($"speak: {played[1]}", said);

        AndroidHost.Tap("btnNo");
        Assert.DoesNotContain("DialoguePause", AndroidHost.Screen());
        Assert.True(((TouchableCanvasWindow)GameState.CurrentGameLoop).SceneIsTouchable);
    }

    [Fact]
    public void SettingsFromTheGameChangeTheRunningGame()
    {
        OpenGame(2, 1);
        // The countdown clock sprite of the game's HUD, kept to see a settings change reach the
        // running game.
        var clock = Field<ISprite>(Field<Hud>(GameState.CurrentGameLoop, "hud"), "countdownClock");
        Assert.True(clock.IsVisible);
        try
        {
            AndroidHost.Tap("btn_settings");
            Assert.StartsWith("AppOptionsActivity", AndroidHost.Screen());
            // Wiping progress and the consent change are not offered while a game is under way.
            Assert.False(Shows("btnClearUserData") || Shows("btnGDPRChange"));
            // Unticking time counting turns the countdown timer setting off and hides the clock.
            AndroidHost.Tap("chkEnabledTimeCounting");
            AndroidHost.Back();
            Assert.StartsWith("GameActivity", AndroidHost.Screen());
            Assert.False(AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsCountdownTimerEnabled));
            Assert.False(clock.IsVisible);
            Answer(GapFillAnswer);
            // The game still takes answers after the settings screen: one right answer gives 25.
            Assert.Equal(25, GameState.CurrentGameLoop.GetProgress());
        }
        finally
        {
            // The timer setting is put back even when an assert fails.
            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsCountdownTimerEnabled, true);
        }
    }

    [Fact]
    public void QuitAsksWithTheProgressAndSavesNoResult()
    {
        OpenGame(2, 1);
        // Best saved score before playing; quitting must leave it as it is.
        int saved = SavedScore(6);
        Answer(GapFillAnswer);

        // btn_backToMenu opens the intro, and Back from there asks for confirmation, showing
        // progress 25/100 from the one answer.
        AndroidHost.Tap("btn_backToMenu");
        Assert.StartsWith("GameIntroActivity", AndroidHost.Screen());
        AndroidHost.Back();
        string dialog = AndroidHost.Screen();
        Assert.Contains("dialog DialogueConfirm", dialog);
        Assert.Contains("prgBar ProgressBar progress 25/100", dialog);
        AndroidHost.Tap("btnYes");

        Assert.StartsWith("UnitActivity", AndroidHost.Screen());
        // After Yes, the game loop is cleared and no new score is saved.
        Assert.Null(GameState.CurrentGameLoop);
        Assert.Equal(saved, SavedScore(6));
    }
}
