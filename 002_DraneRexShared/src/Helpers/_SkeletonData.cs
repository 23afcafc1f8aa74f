using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;
// ============================ Models / data ============================
namespace DraneRex.Shared.Models
{
    [SQLite.Table("UNITS")] public class Unit
    {
        public int ChapterId { get; set; }
        [SQLite.PrimaryKey] public int UnitId { get; set; }
        public string UnitKey { get; set; }
        public int UnitOrder { get; set; }
        public string UnitTitle { get; set; }
        public string TitleTransKeys { get; set; }
        public bool IsListening { get; set; }
        public bool IsChallenge { get; set; }
        public bool IsOptional { get; set; }
        [SQLite.Ignore] public int Score { get; set; }
        [SQLite.Ignore] public string Date { get; set; }
        [SQLite.Ignore] public bool IsPlayable { get; set; }
        [SQLite.Ignore] public bool IsCompleted { get; set; }
        [SQLite.Ignore] public string TitleTrans { get { return null; } }
    }
    [SQLite.Table("PROGRESS")] public class UnitProgress
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement] public int Id { get; set; }
        public int UnitId { get; set; }
        public int Score { get; set; }
        public string Date { get; set; }
    }
    public class ProgressCompleteData
    {
        public string Title { get; set; }
        public int Score { get; set; }
    }
    public class ProgressCompleteModel
    {
        public ProgressCompleteModel(int gameScorePercent, int gameDurationSecs, List<History> sessionSentenceHistoryList, Achievement achievement) { }
        public int GameScorePercent { get; }
        public int GameDurationSecs { get; }
        public List<History> SessionSentenceHistoryList { get; }
        public Achievement Achievement { get; }
    }
}
namespace DraneRex.Shared.Data
{
    public class UserData
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
    public class UserProgress
    {
        public string Date { get; set; }
        public string Score { get; set; }
    }
}
namespace DraneRex.Shared.ContentData
{
    [SQLite.Table("GRAMMAR_TUTORIAL_DATA")] public class TutorialDataCell
    {
        public int TutId { get; set; }
        public int PageId { get; set; }
        public int ItemId { get; set; }
        public int CellId { get; set; }
        public int Row { get; set; }
        public int Col { get; set; }
        public TutorialBoxType BoxType { get; set; }
        public TutorialParagraphStyle ParaStyle { get; set; }
        public string ContentData { get; set; }
        [SQLite.Ignore] public List<TextSpan> Spans { get; set; }
    }
    [SQLite.Table("GRAMMAR_TUTORIAL_SPANS")] public class TextSpan
    {
        public int TutId { get; set; }
        public int CellId { get; set; }
        public int Start { get; set; }
        public int Length { get; set; }
        public SpanType SpanType { get; set; }
        public int? SpanInfoInt { get; set; }   // Droid only: a dimension resource id or width for blank spans (PseudoHtmlToSpanConverter:294, TutorialViewConfig:346); may be a DB column
    }
    [SQLite.Table("MENU_GRAMMAR_TRANS")] public class MenuGrammarTrans
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string GetTranslation(string languageCode) { return null; }
    }
}
namespace DraneRex.Shared.Audio
{
    public static class SoundType
    {
        public const int SFX = 1;
        public const int JINGLE = 2;
    }
}
namespace DraneRex.Shared.Animations
{
    public enum StarsNameEnum { star_whole, star_half, star_blank }
}
namespace DraneRex.Shared.Enums
{
    public static class CourseDataType
    {
        public const int ProgressStats = 0;
        public const int Course = 1;
    }
}

namespace DraneRex.Shared.TextToSpeech
{
    public interface ITextToSpeech : IDisposable
    {
        Task Init();
        Task<IEnumerable<CrossLocale>> GetInstalledLanguages();
        Task Speak(string text, CrossLocale? crossLocale = null, float? pitch = null, float? speakRate = null, float? volume = null, CancellationToken cancelToken = default);
        bool IsPlaying { get; }
        bool IsUsingPreferredVoice { get; }
        bool IsInstalled { get; }
    }
}
namespace DraneRex.Shared.Interfaces
{
    public static class ThisDevice
    {
        public static IResourceHelper ResourceHelper { get; set; }
        public static IScreen Screen { get; set; }
        public static bool IsLowSpec { get; set; }
        public static bool IsHighSpec => !IsLowSpec;
    }
}
namespace DraneRex.Shared.Helpers
{
    public static class MathHelper
    {
        public static float Clamp(float v, float min, float max) => Math.Clamp(v, min, max);
        public static int LoopIterator(int v, int min, int max) => v;
        public static float LoopIterator(float v, float min, float max) => v;
        public static int RandomNext(int maxExclusive) => 0;
        public static int GetRandomNumber(int min, int max) => min;
    }
    public static class DatabaseManager
    {
        public static string GetDbTableName(DbTable t) => t.ToString();
        public static Task<List<T>> GetFromOpenDatabaseAsync<T>(DataBaseType db, string query, params object[] args) where T : new() => null;
        public static Task<List<T>> GetFromDatabaseAsync<T>(DataBaseType db, string query, params object[] args) where T : new() => null;
        public static void AddSingleDatabaseQueryToList(DraneRex.Shared.Models.DatabaseQuery q) { }
        public static void AddDatabaseQueriesToList(List<DraneRex.Shared.Models.DatabaseQuery> q) { }
        public static Task<bool> ExecuteAsyncDatabaseQueryList() => null;
        public static int QueryListCount() => 0;
        public static Task CloseDatabase(DataBaseType db) => null;
        public static void SetDatabasePath(DataBaseType db, string path) { }
        public static void InitiDictionary() { }
    }
    public static class ServiceContainer
    {
        public static void Register<T>(Func<T> factory) where T : class { }
        public static T Resolve<T>() where T : class => null;
    }
}

