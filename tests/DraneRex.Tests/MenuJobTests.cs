/*
 * Drives the app's menu screens through AndroidHost taps, back, home, resume and starts by name.
 * Each test then checks the screen's text dump, found views, printed output from Out and rows
 * saved in the user database. The tests share one app in the "App" collection, so any test that
 * changes a setting puts it back in a finally block. The last three tests start fresh apps in
 * temporary home folders instead, to cover first-start conversion of old files and later starts.
 */
using System.Globalization;
using System.IO.Compression;
using Android.Runtime;
using Android.Views;
using DraneRex.Droid.Activities;
using DraneRex.Shared.Config;
using DraneRex.Shared.GFXGameEngine;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using Xunit;
using CountType = DraneRex.Shared.ViewModels.MenuManager.CountType;

namespace DraneRex.Tests;

/// <summary>The menu screens' jobs, done as a person does them on the stand-in phone.</summary>
[Collection("App")]
public class MenuJobTests
{
    static bool Shown(string id, int row = 0)
    {
        // FindView throws ArgumentException when no view with that id is in the given row, and
        // that is read as "not shown".
        try { AndroidHost.FindView(id, row); return true; }
        catch (ArgumentException) { return false; }
    }

    /// <summary>What the screen shows in row N of its list.</summary>
    static string Row(int row)
    {
        // Both markers end in a newline so that "row 1" cannot match the start of "row 10" or "row
        // 12".
        string screen = AndroidHost.Screen();
        int start = screen.IndexOf($"row {row}\n"), end = screen.IndexOf($"row {row + 1}\n");
        // The last row has no following marker, so it runs to the end of the dump. For example,
        // row 3 of 3 is everything from "row 3\n" on.
        return end < 0 ? screen[start..] : screen[start..end];
    }

    /// <summary>
    /// The dump's first line names the activity on top, such as "ChapterActivity".
    /// </summary>
    static string Top() => AndroidHost.Screen().Split('\n')[0];

    /// <summary>
    /// Reads the value stored in the APP_DATA table rather than the in-memory setting. Single
    /// throws if the key is absent or appears twice.
    /// </summary>
    static string Setting(AppOptionEnum key) => Saved<AppData>("APP_DATA").Single(d => d.Key == key.ToString()).Value;

    [Fact]
    public void StartShowsCoursesUnderTheStatsRow()
    {
        CourseList();

        // Once loading has finished, the list holds the stats row at row 1 and the courses from
        // row 2 on.
        Assert.False(Shown("layLoading"));
        Assert.Equal(MenuManager.GetCount(CountType.TotalUnitsCompleted).ToString(), Text("txtStatsUnitsCompleted", 1));
        Assert.Equal(AppDataViewModel.GetTotalAppTimeToString(), Text("txtStatsTotalTime", 1));
        Assert.Equal("01. English Grammar: Starter", Text("txtCourseTitle", 2));
        Assert.Equal("02. English Grammar: Next Steps", Text("txtCourseTitle", 3));
        // Only the second course carries a purchase button.
        Assert.False(Shown("btnPurchase", 2));
        Assert.True(Shown("btnPurchase", 3));
    }

    [Fact]
    public void CourseRowListsItsChapters()
    {
        CourseList();

        // Row 2 is the first course, because row 1 is the stats row.
        AndroidHost.Tap("txtCourseTitle", 2);
        Assert.Equal("ChapterActivity", Top());
        Assert.Equal("Starter", Text("txtPageTitle"));
        Assert.Equal(new[] { "01. The verb 'to be'", "02. Present simple", "03. Words and pictures" },
            Enumerable.Range(1, 3).Select(row => Text("txtChapterTitle", row)));
        // The first course has exactly three chapters and no purchase button. The second course
        // below shows both the button and a trial marker.
        Assert.False(Shown("txtChapterTitle", 4) || Shown("btnPurchaseInChapter"));

        AndroidHost.Back();
        AndroidHost.Tap("txtCourseTitle", 3);
        Assert.Equal("01. Can and can't", Text("txtChapterTitle", 1));
        Assert.True(Shown("btnPurchaseInChapter") && Shown("txtChapterTrial", 1));
    }

    /// <summary>With no progress only unit 1 is open; a score of 75 for it gives two stars and opens unit 2.</summary>
    [Fact]
    public void ChapterRowListsItsUnitsWithStarsAndLocks()
    {
        // The async clear is waited for, so the chapter opens with no progress at all.
        Task.Run(AppDataViewModel.ClearUserProgressData).Wait();
        OpenChapter();
        Assert.Equal("UnitActivity", Top());
        Assert.Equal("01. I am, you are", Text("txtUnit", 1));
        // An overlay on a unit row marks it as locked.
        Assert.True(!Shown("vwOverlay", 1) && Shown("vwOverlay", 2));

        Task.Run(() => MenuManager.SetUnitCompleteTests(1)).Wait();
        OpenChapter();
        // N occurrences of the star drawable split the row into N+1 pieces, so 2 gold stars give 3
        // pieces.
        Assert.Equal(2, Row(1).Split("@drawable/icon_star_gold").Length - 1);
        Assert.True(Shown("imgReplay", 1));
        Assert.True(!Shown("vwOverlay", 2) && Shown("vwOverlay", 3));

        // The chapter is reopened from the course list each time, so its rows reflect the progress
        // as it stands now.
        static void OpenChapter()
        {
            CourseList();
            AndroidHost.Tap("txtCourseTitle", 2);
            AndroidHost.Tap("txtChapterTitle", 1);
        }
    }

    [Fact]
    public async Task AchievementsOpenFromTheStatsRowAndTheButton()
    {
        // Study time has gone past the hour award's value since the last unit.
        int studied = AppDataViewModel.GetIntegerSetting(AppOptionEnum.IntGameplayDurationTotal);
        // Two hours of study time, 7200 seconds, is past the hour award's value. Completing a unit
        // therefore grants that award, and the old total is restored afterwards.
        AppDataViewModel.SetIntegerSetting(AppOptionEnum.IntGameplayDurationTotal, 2 * 3600);
        try { await MenuManager.SetUnitCompleteTests(1); }
        finally { AppDataViewModel.SetIntegerSetting(AppOptionEnum.IntGameplayDurationTotal, studied); }
        // Loading again keeps one row for each achievement.
        int rows = AchievementsViewModel.GetAchievementRecyclerDataList().Count;
        // Loading the achievements a second time must not add rows.
        await AchievementsViewModel.Init(false);
        Assert.Equal(rows, AchievementsViewModel.GetAchievementRecyclerDataList().Count);
        CourseList();
        string unitsCompleted = Text("txtStatsUnitsCompleted", 1);

        AndroidHost.Tap("txtStatsUnitsCompleted", 1);
        Assert.Equal("AchievementsActivity", Top());
        // The achievements screen repeats the stats row with the same count.
        Assert.Equal(unitsCompleted, Text("txtStatsUnitsCompleted", 1));
        Assert.Equal("First unit completed", Text("txtAchievement", 2));
        Assert.True(Shown("txtAchievementDate", 2));
        // An earned award is drawn fully opaque with a date. An unearned one, as in row 11, is
        // drawn at 0.2 alpha with no date.
        Assert.Equal(1.0f, AndroidHost.FindView("imgAward", 2).Alpha);
        Assert.Equal("One hour of study", Text("txtAchievement", 8));
        Assert.True(Shown("txtAchievementDate", 8));
        Assert.Equal("All courses completed", Text("txtAchievement", 11));
        Assert.False(Shown("txtAchievementDate", 11));
        Assert.Equal(0.2f, AndroidHost.FindView("imgAward", 11).Alpha);

        AndroidHost.Back();
        AndroidHost.Tap("btnAchievements");
        Assert.Equal("AchievementsActivity", Top());
    }

    [Fact]
    public void HistoryRowSpeaksItsSentence()
    {
        CourseList();
        AndroidHost.Tap("btnHistory");
        // Index 0 of the history list is the newest sentence, and it is shown in row 1.
        History newest = HistoryViewModel.GetSentenceHistoryList()[0];
        Assert.Equal(newest.Sentence, Text("txtSentence", 1));

        // Out returns what was printed during the tap. Tapping a sentence prints one "speak:" line
        // with the sentence's spoken text.
        var said = Out(() => AndroidHost.Tap("txtSentence", 1));

        Assert.Equal($"speak: {newest.SpokenText}\n", said);
        Assert.DoesNotContain(HistoryViewModel.GetSentenceHistoryList(), h => h.Sentence == "");
    }

    [Fact]
    public void AboutShowsTheVersionAndOpensThePrivacyPolicy()
    {
        CourseList();
        AndroidHost.Tap("btnAbout");
        Assert.Equal("1.0", Text("txtVersion"));

        var opened = Out(() => AndroidHost.Tap("txtPrivacyLink"));

        // Tapping the link only prints a view intent for the policy page. The About screen's back
        // arrow then returns to the course list.
        Assert.Equal("intent: android.intent.action.VIEW https://www.studio-site.example/privacy-policy-mobile-apps.php\n", opened);
        AndroidHost.Tap("imgBackFromAbout");
        Assert.Equal("MainActivity", Top());
    }

    [Fact]
    public void RateYesOpensTheStoreAndNoJustCloses()
    {
        CourseList();
        AndroidHost.Tap("btnRate");
        // No prints nothing and closes the dialogue.
        Assert.Empty(Out(() => AndroidHost.Tap("btnNo")));
        Assert.Equal("MainActivity", Top());

        AndroidHost.Tap("btnRate");
        var opened = Out(() => AndroidHost.Tap("btnYes"));

        // Yes prints a view intent for the store's rate address and records that the app was
        // rated.
        Assert.Contains("intent: android.intent.action.VIEW " + MainConfig.GetRateUrl(), opened);
        Assert.True(AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsAppRated));
        Assert.Equal("MainActivity", Top());
    }

    [Fact]
    public void HomeSavesPendingSettingsAndStopsTheClockUntilResumed()
    {
        AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipHighlightToTranslate, true);
        try
        {
            CourseList();
            AndroidHost.Tap("btnHistory");
            Assert.True(Shown("dismissibleTip"));

            // Ticking the tip's box changes the setting, but the stored row still says True until
            // Home saves it.
            AndroidHost.Tap("checkBox");
            Assert.Equal("True", Setting(AppOptionEnum.IsShowTipHighlightToTranslate));
            AndroidHost.Home();
            Assert.Equal("False", Setting(AppOptionEnum.IsShowTipHighlightToTranslate));
            // Going home also stops the logic frame clock. Resume restarts it, and the tip stays
            // hidden because the saved setting is now off.
            Assert.False(LogicFrameController.IsRunning);

            AndroidHost.Resume();
            Assert.True(LogicFrameController.IsRunning);
            Assert.False(Shown("dismissibleTip"));
        }
        finally
        {
            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsShowTipHighlightToTranslate, true);
        }
    }

    /// <summary>On a German phone, whose numbers have decimal commas, as on any other.</summary>
    [Fact]
    public void PictureEditingStartedByNameStepsWordsAndExportsSavedChanges()
    {
        // The course list is reached before the culture changes, so only the editing and export
        // run under de-DE.
        CourseList();
        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
        try
        {
            EditAndExportTheCat();
        }
        finally
        {
            // Null returns new threads to the system's default culture.
            CultureInfo.DefaultThreadCurrentCulture = null;
        }
    }

    static void EditAndExportTheCat()
    {
        AndroidHost.Start("PictureEditingActivity");
        // The editor is waited on until its first word, "cat", is shown.
        Assert.True(AndroidHost.WaitUntil(() => Text("wordTitle") == "cat"));
        AndroidHost.Tap("imageEditorNext");
        Assert.Equal("apples", Text("wordTitle"));
        AndroidHost.Tap("imageEditorPrev");
        Assert.Equal("cat", Text("wordTitle"));

        View canvas = AndroidHost.FindView("imageEditorCanvas");
        // Drags 200 pixels to the right from the canvas centre.
        AndroidHost.Drag("imageEditorCanvas", canvas.Width / 2, canvas.Height / 2, canvas.Width / 2 + 200, canvas.Height / 2);
        // The change is saved to the session before export, so the exported row carries it.
        AndroidHost.Tap("imageEditorSaveImageChangesToSession");
        AndroidHost.Tap("imageEditorExport");

        string csv = File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "composite_images_from_xamarin.csv"));
        string[] lines = csv.Split('\n'), cat = lines.Single(line => line.StartsWith("cat,")).Split(',');
        // Under de-DE, a number written as "0,7" would add a field, so the cat row must have as
        // many fields as the header.
        Assert.Equal(lines[0].Split(',').Length, cat.Length);
        // The seventh field, read with a dot decimal, must be above 0.6 after the drag.
        Assert.True(float.Parse(cat[6], CultureInfo.InvariantCulture) > 0.6f);
    }

    /// <summary>A screen started by name before the app has loaded hands over to the launcher,
    /// which loads and lists the courses.</summary>
    [Fact]
    public void ScreenStartedBeforeLoadingGoesToTheLoadedCourseList()
    {
        // The fresh start is asked to open the About screen, yet its dump must begin at the loaded
        // course list.
        string screens = FreshStart(Directory.CreateTempSubdirectory("dranerex-home").FullName, "AboutActivity", "");

        Assert.StartsWith("MainActivity", screens);
        Assert.Contains("\"01. English Grammar: Starter\"", screens);
    }

    /// <summary>A first start on a phone that holds the old app's user files (gzipped JSON in the
    /// private folder): the progress (but not an unscored unit) and the settings come over.</summary>
    [Fact]
    public void FirstStartConvertsOldUserData()
    {
        // The home folder's Documents folder serves as the app's private folder, where the old
        // files and the new database live.
        string home = Directory.CreateTempSubdirectory("dranerex-old").FullName, files = Path.Combine(home, "Documents");
        Directory.CreateDirectory(files);
        void Old(string name, string json)
        {
            // Each old file is name + ".dat", holding gzipped UTF-8 JSON.
            using var gzip = new GZipStream(File.Create(Path.Combine(files, name + ".dat")), CompressionLevel.Optimal);
            gzip.Write(System.Text.Encoding.UTF8.GetBytes(json));
        }
        Old("userdata", "{\"versionNumber\":\"3\",\"GDPRConsent\":\"true\",\"sessions\":7}");
        // The three units score 80, 100 and 0. Only the two scored ones come over, so two units
        // count as completed.
        Old("userprogresse", "{\"1\":{\"be_statements\":{\"d\":1584340066,\"p\":80},\"be_questions\":{\"d\":0,\"p\":100},\"be_pairs\":{\"d\":0,\"p\":0}}}");

        string screens = FreshStart(home, "MainActivity", "tap txtCourseTitle 2\ntap txtChapterTitle 1");

        Assert.Contains("txtStatsUnitsCompleted TextView \"2\"", screens);
        // Starting from the last occurrence of unit 2's title and cutting at "row 3" isolates unit
        // 2's row, and its score of 100 shows three gold stars.
        string unit2 = screens.Substring(screens.LastIndexOf("\"02. Is he at home?\""));
        Assert.Equal(3, unit2.Split("row 3")[0].Split("icon_star_gold").Length - 1);
        // The converted database is read directly to check the settings as they were stored.
        using var saved = new SQLite.SQLiteConnection(Path.Combine(files, MainConfig.CurrentUserDataDatabaseFilename));
        var settings = saved.Query<AppData>("SELECT * FROM APP_DATA").ToDictionary(d => d.Key, d => d.Value);
        // "sessions" becomes the session count, and the consent "true" is stored as "True".
        Assert.Equal("7", settings[nameof(AppOptionEnum.IntAnalyticsSessionCount)]);
        Assert.Equal("True", settings[nameof(AppOptionEnum.IsGDPRConsentGiven)]);
    }

    /// <summary>A later start whose saved settings lack one that the app has (as after an update):
    /// the app starts, and the setting is stored with its default.</summary>
    [Fact]
    public void LaterStartAddsASettingThatTheSavedDataLacks()
    {
        string home = Directory.CreateTempSubdirectory("dranerex-update").FullName;
        string database = Path.Combine(home, "Documents", MainConfig.CurrentUserDataDatabaseFilename);
        // The first start creates the database, which then has one setting row removed.
        FreshStart(home, "MainActivity", "");
        using (var saved = new SQLite.SQLiteConnection(database))
        {
            saved.Execute("DELETE FROM APP_DATA WHERE Key = ?", nameof(AppOptionEnum.IsCountdownTimerEnabled));
        }

        string screens = FreshStart(home, "MainActivity", "tap btnOptions");

        // The second start must open the options screen without failing on the absent key.
        Assert.DoesNotContain("KeyNotFoundException", screens);
        Assert.Contains("AppOptionsActivity", screens);
        using var updated = new SQLite.SQLiteConnection(database);
        // The missing row is written back with its default value, True.
        Assert.Equal("True", updated.ExecuteScalar<string>("SELECT Value FROM APP_DATA WHERE Key = ?", nameof(AppOptionEnum.IsCountdownTimerEnabled)));
    }
}
