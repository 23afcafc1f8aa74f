/*
 * Checks the app's content and save data through its static managers after the shared App fixture
 * has started the app once, so courses, units and settings are already loaded. One test saves a
 * unit's progress and rebuilds the menu to read the best score back. A theory preloads a unit of
 * each game type and counts the questions its question manager built.
 */
using DraneRex.Shared.Audio;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.TextToSpeech;
using DraneRex.Shared.ViewModels;
using SkiaSharp;
using Xunit;

namespace DraneRex.Tests;

[Collection("App")]
public class DataTests
{
    [Fact]
    public async Task LoadingFillsCoursesChaptersUnitsAndSettings()
    {
        Assert.Equal("English Grammar: Starter", MenuManager.GetCourse(1).CourseTitle);
        Assert.Equal(3, MenuManager.GetCount(MenuManager.CountType.TotalChaptersForCourse, 1));
        Assert.Equal(5, MenuManager.GetUnitListForChapter(1).Count);
        Assert.True(MenuManager.GetUnit(11).IsPlayable);
        Assert.False(MenuManager.GetUnit(12).IsPlayable || MenuManager.GetChapter(5).IsPlayable);
        // The German title matches the de-DE locale the fixture sets before launching.
        Assert.Equal("Aussagesätze", MenuManager.GetUnit(1).TitleTrans);
        Assert.Equal(50, AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntGameSpeed));
        var saved = await DatabaseManager.GetFromOpenDatabaseAsync<AppData>(DataBaseType.SAVE_DATA, "SELECT * FROM APP_DATA");
        // One saved APP_DATA row is expected for each member of AppOptionEnum.
        Assert.Equal(Enum.GetValues<AppOptionEnum>().Length, saved.Count);
    }

    [Fact]
    public async Task FinishedUnitProgressIsSavedAndReadBack()
    {
        MenuManager.SetCurrentCourseById(1);
        MenuManager.SetCurrentUnit(MenuManager.GetUnit(2));
        // The expected score is the better of 80 and the unit's score so far, since tests sharing
        // the collection may have saved more: an earlier 89 stays 89, and an earlier 0 becomes 80.
        int best = Math.Max(80, MenuManager.GetUnit(2).Score);
        await GameState.SaveProgressDataAsync(2, 80, 30);
        await MenuManager.Init(true);
        await MenuManager.UpdateContentPlayableAndProgress();
        Assert.Equal(best, MenuManager.GetUnit(2).Score);
    }

    [Theory]
    [InlineData(1, GameLoopType.SMASH, 16)]
    [InlineData(2, GameLoopType.LINK, 16)]
    [InlineData(3, GameLoopType.PHRASE_PAIRS, 6)]
    [InlineData(4, GameLoopType.LISTEN_AND_LINK, 16)]
    [InlineData(5, GameLoopType.CORRECT, 16)]
    [InlineData(6, GameLoopType.GAP_FILL, 3)]
    [InlineData(7, GameLoopType.QA_GAP_FILL, 3)]
    [InlineData(9, GameLoopType.VOCAB_MATCH, 6)]
    [InlineData(10, GameLoopType.VOCAB_GROW, 6)]
    public async Task QuestionManagerBuildsQuestionsFromContent(int unitId, GameLoopType gameType, int minimum)
    {
        MenuManager.SetCurrentCourseById(1);
        UnitData unit = await UnitDataManager.GetUnitDataAsync(unitId.ToString());
        Assert.Equal(gameType, unit.GameLoop);
        await GameState.PreloadGameAsync(unit);
        // Per question: its false options, or its pictures.
        IEnumerable<int> options = GameState.PreloadedQuestionManager switch
        {
            QuestionManagerGrammar g => g.questionData.Select(q => q.CountFalsePhrases),
            QuestionManagerGrammarBatch b => b.questionData.SelectMany(p => p.SentenceList).Select(q => q.CountFalsePhrases),
            QuestionManagerPhrasePairs p => p.QuestionData.Select(q => q.wordB.Length),
            QuestionManagerVocabCards v => v.QuestionData.Select(c => c.ImageList.Count),
            _ => new int[0]
        };
        Assert.Equal(unitId, GameState.PreloadedQuestionManager.UnitId);
        // This passes only with at least the minimum number of questions and none with zero
        // options or pictures. An unmatched manager type gives an empty list, and it fails because
        // every minimum is at least 3.
        Assert.True(options.Count() >= minimum && options.All(c => c > 0));
    }
}
