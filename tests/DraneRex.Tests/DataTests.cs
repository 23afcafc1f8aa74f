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

/// <summary>Loads the built databases once, from a temp folder, as the app's start does.</summary>
public class LoadedDataFixture
{
    public LoadedDataFixture()
    {
        string folder = Directory.CreateTempSubdirectory("dranerex").FullName;
        ServiceContainer.Register<IFileAccessHelper>(() => new TempFolderFiles(folder));
        ThisDevice.ResourceHelper = new GermanLocaleResources();
        DatabaseManager.SetDatabasePath(DataBaseType.CONTENT_DATA, Path.Combine(folder, MainConfig.CurrentContentDatabaseFilename));
        DatabaseManager.SetDatabasePath(DataBaseType.SAVE_DATA, Path.Combine(folder, MainConfig.CurrentUserDataDatabaseFilename));
        DatabaseManager.InitiDictionary();
        new CrossPlatformLoader().Init().GetAwaiter().GetResult();
    }
}

public class DataTests : IClassFixture<LoadedDataFixture>
{
    [Fact]
    public async Task LoadingFillsCoursesChaptersUnitsAndSettings()
    {
        Assert.Equal("English Grammar: Starter", MenuManager.GetCourse(1).CourseTitle);
        Assert.Equal(3, MenuManager.GetCount(MenuManager.CountType.TotalChaptersForCourse, 1));
        Assert.Equal(5, MenuManager.GetUnitListForChapter(1).Count);
        Assert.True(MenuManager.GetUnit(11).IsPlayable);
        Assert.False(MenuManager.GetUnit(12).IsPlayable || MenuManager.GetChapter(5).IsPlayable);
        Assert.Equal("Aussagesätze", MenuManager.GetUnit(1).TitleTrans);
        Assert.Equal(50, AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntGameSpeed));
        var saved = await DatabaseManager.GetFromOpenDatabaseAsync<AppData>(DataBaseType.SAVE_DATA, "SELECT * FROM APP_DATA");
        Assert.Equal(Enum.GetValues<AppOptionEnum>().Length, saved.Count);
    }

    [Fact]
    public async Task FinishedUnitProgressIsSavedAndReadBack()
    {
        MenuManager.SetCurrentCourseById(1);
        MenuManager.SetCurrentUnit(MenuManager.GetUnit(2));
        await GameState.SaveProgressDataAsync(2, 80, 30);
        await MenuManager.Init(true);
        await MenuManager.UpdateContentPlayableAndProgress();
        Assert.Equal(80, MenuManager.GetUnit(2).Score);
    }

    [Theory]
    [InlineData(1, GameLoopType.SMASH, 16)]
    [InlineData(8, GameLoopType.SMASH, 16)]
    [InlineData(2, GameLoopType.LINK, 16)]
    [InlineData(3, GameLoopType.PHRASE_PAIRS, 6)]
    [InlineData(4, GameLoopType.LISTEN_AND_LINK, 16)]
    [InlineData(5, GameLoopType.CORRECT, 16)]
    [InlineData(6, GameLoopType.GAP_FILL, 3)]
    [InlineData(7, GameLoopType.QA_GAP_FILL, 3)]
    [InlineData(9, GameLoopType.VOCAB_MATCH, 6)]
    [InlineData(10, GameLoopType.VOCAB_GROW, 6)]
    [InlineData(11, GameLoopType.SMASH, 16)]
    [InlineData(12, GameLoopType.LINK, 16)]
    [InlineData(13, GameLoopType.GAP_FILL, 3)]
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
        Assert.True(options.Count() >= minimum && options.All(c => c > 0));
    }
}

/// <summary>IFileAccessHelper of the tests: the assets are the databases built next to them.</summary>
class TempFolderFiles(string folder) : IFileAccessHelper
{
    public string GetSpecialFolderPersonal() => folder;
    public bool CopyDatabaseFromAssets(string path, string dbFilename)
    {
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Assets", dbFilename), Path.Combine(path, dbFilename), true);
        return true;
    }
    public bool DeleteFile(string dbPath) { File.Delete(dbPath); return true; }
    public string GetSpecialFolderLocalApplicationDataFolder() => folder;
    public string GetLocalApplicationDataFilePath(string filename) => Path.Combine(folder, filename);
    public string GetUserAccessibleFilePath(string filename) => Path.Combine(folder, filename);
    public void WriteData(string fileName, string data) => throw new NotImplementedException();
    public void ExportTextFile(string fileName, string data) => throw new NotImplementedException();
    public void WriteDataToAccessibleFolder(string fileName, string data) => throw new NotImplementedException();
    public string ReadData(string filename) => "";
    public void DecompressUserDataFiles() { }
    public bool DoUserDataFilesExistInPersonalFolder() => false;
    public bool CopyUserDataFilesFromAssets() => false;
}

/// <summary>IResourceHelper of the tests: a German device, and nothing else is asked of it.</summary>
class GermanLocaleResources : IResourceHelper
{
    public string[] GetLocaleArray() => new[] { "de-DE" };
    public ITextToSpeech GetTextToSpeech() => throw new NotImplementedException();
    public SKBitmap GetSKBitmap(string fileName) => throw new NotImplementedException();
    public ISimpleAudioPlayer GetAudioPlayer() => throw new NotImplementedException();
    public IAudioSFXAdapter GetAudioSFXPlayer(int channelCount) => throw new NotImplementedException();
    public void ResetCache() { }
    public string GetStringResourceByKey(string key) => key;
    public void GetBitmapDimensionsWithoutLoading(string fileNameWithoutExtension, out float wImageResource, out float hImageResource) => throw new NotImplementedException();
    public SKTypeface GetSKTypeface(FontTypeEnum font) => throw new NotImplementedException();
}
