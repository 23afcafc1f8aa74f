using Android.Runtime;
using Android.Widget;
using DraneRex.Shared.GameObjects;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using Xunit;

namespace DraneRex.Tests;

[Collection("App")]
public class IntroJobTests
{
    /// <summary>A unit row opens its intro: titles, the tutorial's first page with an "n/m" counter, next and previous page.</summary>
    [Fact]
    public void IntroShowsTheUnitsTutorialPageByPage()
    {
        OpenUnit(1, 1);
        Assert.StartsWith("GameIntroActivity", AndroidHost.Screen());
        Assert.Equal("01. I am, you are", Text("txtUnitTitle"));
        Assert.Equal("1/2", Text("popupPageNumber"));
        Assert.Contains("We use am, is and are", AndroidHost.Screen());
        AndroidHost.Tap("btnNextPage");
        Assert.Equal("2/2", Text("popupPageNumber"));
        Assert.Contains("\"I am a student.\"", AndroidHost.Screen());
        Assert.DoesNotContain("We use am, is and are", AndroidHost.Screen());
        AndroidHost.Tap("btnPrevPage");
        Assert.Equal("1/2", Text("popupPageNumber"));
        Assert.Contains("We use am, is and are", AndroidHost.Screen());
        Assert.Equal("Start", Text("btnNext"));
        Assert.DoesNotContain("btnSkipOptionalUnit", AndroidHost.Screen());
    }

    /// <summary>For the German-speaking user the intro shows the translated titles and tutorial rows; with the translation option off it shows none.</summary>
    [Fact]
    public void IntroShowsTranslationsWhileTheOptionIsOn()
    {
        SetOption("chkShowTranslations", true);
        OpenUnit(1, 1);
        Assert.Equal("_Das Verb „to be“ (sein)", Text("popupBarTransChapter"));
        Assert.Equal("_Aussagesätze", Text("txtUnitTitleTrans"));
        Assert.Contains("\"Das Verb „to be“ (sein)\"", AndroidHost.Screen());
        Assert.Equal("Tip: Highlight a word to translate it.", Text("txtTipMessage"));

        try
        {
            SetOption("chkShowTranslations", false);
            OpenUnit(1, 1);
            string screen = AndroidHost.Screen();
            Assert.DoesNotContain("popupBarTransChapter", screen);
            Assert.DoesNotContain("txtUnitTitleTrans", screen);
            Assert.DoesNotContain("Das Verb", screen);
            Assert.Contains("We use am, is and are", screen);
        }
        finally
        {
            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsUseTranslations, true);
        }
    }

    /// <summary>Skip on the optional unit 3 moves the intro on to unit 4.</summary>
    [Fact]
    public void SkipOnAnOptionalUnitGoesToTheNextUnit()
    {
        CompleteEarlierUnits(3);
        SetOption("chkEnabledTTS", true);
        OpenUnit(1, 3);
        Assert.Equal("03. Match the pairs", Text("txtUnitTitle"));
        AndroidHost.Tap("btnSkipOptionalUnit");
        Assert.Equal("04. Listen: am, is, are", Text("txtUnitTitle"));
        Assert.Equal(4, MenuManager.UnitId);
        Assert.DoesNotContain("btnSkipOptionalUnit", AndroidHost.Screen());
    }

    /// <summary>The listening unit 4 warns while speech is off: its Next stays locked until speech is ticked on and then starts the game; Skip moves on to unit 5.</summary>
    [Fact]
    public void ListeningUnitWarnsWhileSpeechIsOff()
    {
        try
        {
            CompleteEarlierUnits(3);
            SetOption("chkEnabledTTS", false);
            OpenUnit(1, 3);
            AndroidHost.Tap("btnSkipOptionalUnit");
            Assert.Equal("04. Listen: am, is, are", Text("txtUnitTitle"));
            Assert.Contains("dialog DialogueWarningTTS", AndroidHost.Screen());
            AndroidHost.Tap("btnSkip");
            Assert.DoesNotContain("DialogueWarningTTS", AndroidHost.Screen());
            Assert.Equal("05. Correct the sentences", Text("txtUnitTitle"));

            OpenUnit(1, 3);
            AndroidHost.Tap("btnSkipOptionalUnit");
            AndroidHost.Tap("btnNextInAudioWarning");
            Assert.Contains("dialog DialogueWarningTTS", AndroidHost.Screen());
            AndroidHost.Tap("chkTTS");
            Assert.True(AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled));
            AndroidHost.Tap("btnNextInAudioWarning");
            Assert.True(AndroidHost.WaitUntil(() => AndroidHost.Screen().StartsWith("GameActivity") && GameState.CurrentGameLoop != null));
            Assert.Equal(4, GameState.CurrentGameLoop.UnitData.UnitId);
            AndroidHost.Back();
            AndroidHost.Back();
            Assert.Null(GameState.CurrentGameLoop);
        }
        finally
        {
            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsTextToSpeechEnabled, true);
        }
    }

    /// <summary>A unit played to its end: the results save the score and any new achievement, show the stars, the sentence history and a share line; Replay goes back to the unit's intro, and Next, tapped as the results fade in, goes on to the next unit's. A chapter's last unit played to its end: the first chapter's award asks for the store review, and Next goes to the intro of the next unit.</summary>
    [Fact]
    public void ResultsScreenAfterAFinishedGame()
    {
        // A learner with no progress yet, so that the awards are the first ones.
        Task.Run(AppDataViewModel.ClearUserProgressData).Wait();
        using var printed = new Printed();
        OpenUnit(1, 1);
        PlaySmashToResults();
        var info = GameState.ProgressCompleteInfo;
        Assert.Equal(100, info.GameScorePercent);
        Assert.True(AndroidHost.WaitUntil(() => SavedScores(1).SequenceEqual(new[] { 100 })));
        Assert.Equal(100, MenuManager.GetUnit(1).Score);
        string firstRow = AndroidHost.Screen().Split("row 1")[1].Split("row 2")[0];
        Assert.Contains("\"01. I am, you are\"", firstRow);
        Assert.Equal(3, firstRow.Split("@drawable/ic_star_full_24dp").Length - 1);
        Assert.Equal("Finished in under a minute", info.Achievement.Title);
        Assert.True(AndroidHost.WaitUntil(() => Saved<Achievement>("ACHIEVEMENTS").Any(a => a.Id == info.Achievement.Id)));

        AndroidHost.Tap("btnSentenceHistory");
        Assert.Contains("dialog DialoguePause", AndroidHost.Screen());
        AndroidHost.Back();
        Assert.DoesNotContain("DialoguePause", AndroidHost.Screen());
        AndroidHost.Tap("btnShareProgressComplete");
        Assert.True(AndroidHost.WaitUntil(() => printed.ToString().Contains("share: ")));
        AndroidHost.Tap("btnReplay");
        Assert.StartsWith("GameIntroActivity", AndroidHost.Screen());
        Assert.Equal("01. I am, you are", Text("txtUnitTitle"));
        PlaySmashToResults();
        AndroidHost.Tap("btnNext");
        Assert.Equal("02. Is he at home?", Text("txtUnitTitle"));

        CompleteEarlierUnits(8);
        OpenUnit(2, 3);
        PlaySmashToResults();
        info = GameState.ProgressCompleteInfo;
        Assert.Equal("Starter", Text("txtProgressCompleteHeader"));
        Assert.Equal("First chapter completed", info.Achievement.Title);
        Assert.True(AndroidHost.WaitUntil(() => printed.ToString().Contains("review: "), 5000));
        Assert.Equal("Words and pictures", Text("btnNext"));
        AndroidHost.Tap("btnNext");
        Assert.StartsWith("GameIntroActivity", AndroidHost.Screen());
        Assert.Equal("01. Match the pictures", Text("txtUnitTitle"));
        // This unit has no tutorial, so the last unit's pages are gone.
        Assert.DoesNotContain("We use the present simple", AndroidHost.Screen());
    }

    /// <summary>From the unit's intro: Start, past the gameplay tutorial, every target word shot up, End, and on
    /// to the results screen's list.</summary>
    static void PlaySmashToResults()
    {
        StartGame();
        Play(() => Choices<CardWordOption>().FirstOrDefault(c => c.IsTargetWord) is { } card ? () => Shoot(card) : null);
        EndGame();
        Assert.True(AndroidHost.WaitUntil(() => AndroidHost.Screen().Contains("btnNext"), 20000));
    }

    /// <summary>Ticks or unticks a check box of the options screen, opened from the course list.</summary>
    static void SetOption(string checkBox, bool on)
    {
        CourseList();
        AndroidHost.Tap("btnOptions");
        if (((CheckBox)AndroidHost.FindView(checkBox)).Checked != on) AndroidHost.Tap(checkBox);
        AndroidHost.Back();
    }
}
