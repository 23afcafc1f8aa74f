/*
 * Holds the app's settings as key/value strings in static dictionaries, keyed by the name of each
 * AppOptionEnum value. Init must run first: it fills the current dictionary from the save
 * database, with defaults taken from the content database. Until then every getter throws
 * KeyNotFoundException. Typed getters parse a value once and keep it in a per-type cache. Setters
 * write to that cache, to the current dictionary and to a pending-change dictionary.
 * SaveTransaction or GetAppDataQueryList later turns the pending changes into UPDATE queries. The
 * study-time helpers derive totals, minutes, hours and a display string from two stored duration
 * counters.
 */
using DraneRex.Shared.ContentData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DraneRex.Shared;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;

namespace DraneRex.Shared.ViewModels
{
  public class AppDataViewModel
  {
    /// <summary>
    /// Keys whose value changed since the last save. Only SetValueByKey and the dialect default in
    /// Init add to it, and only SaveTransaction and GetAppDataQueryList empty it.
    /// </summary>
    private static readonly Dictionary<string, string> _changedAppDataDict = new Dictionary<string, string>();
    /// <summary>
    /// Every loaded key and its current string value. It is filled in Init and read by
    /// GetValueFromKey; the numbers passed to these constructors are only starting capacities.
    /// </summary>
    private static readonly Dictionary<string, string> _currentAppDataDict = new Dictionary<string, string>(54);
    /// <summary>
    /// Parsed values, filled on first read or on set, so each key is parsed at most once per
    /// process.
    /// </summary>
    private static readonly Dictionary<AppOptionEnum, bool> _boolCache = new Dictionary<AppOptionEnum, bool>(40);
    private static readonly Dictionary<AppOptionEnum, string> _stringCache = new Dictionary<AppOptionEnum, string>(8);
    private static readonly Dictionary<AppOptionEnum, int> _intCache = new Dictionary<AppOptionEnum, int>(16);

    /// <summary>
    /// Row lists that live only during Init, which clears them and sets them to null before
    /// returning.
    /// </summary>
    private static List<AppData> _defaultAppDataDb;
    private static List<AppData> _currentAppDataDb;

    /// <summary>
    /// Makes later Init calls skip all database work, though SessionTimeStart is still reset on
    /// each call.
    /// </summary>
    private static bool _initialised = false;

    private const string US = "US";


    public static DateTime SessionTimeStart { get; private set; }

    /// <summary>
    /// Pre-reads the listed settings so that each one is parsed and cached. Any listed key missing
    /// from the current dictionary, or holding text that bool.Parse or int.Parse rejects, throws
    /// here. Only the later-run branch of Init calls it.
    /// </summary>
    private static void AddSettingsToCache()
    {
      AppOptionEnum[] stringSettings = new AppOptionEnum[] { AppOptionEnum.StrAppType, AppOptionEnum.StrDateInstalled, AppOptionEnum.StrPurchaseAppId, AppOptionEnum.StrPurchaseDate,
      AppOptionEnum.StrPurchaseKey, AppOptionEnum.StrPurchaseReceipt, AppOptionEnum.StrSelectedTTSLocale };
      AppOptionEnum[] intSettings = new AppOptionEnum[] { AppOptionEnum.IntAnalyticsSessionCount, AppOptionEnum.IntAnalyticsSessionTime, AppOptionEnum.IntAnalyticsTotalStudyTime,
      AppOptionEnum.IntAnalyticsTotalUnitsPassed, AppOptionEnum.IntGameplayDurationTotal, AppOptionEnum.IntGameSpeed,
      AppOptionEnum.IntInterstitialTimeInterval, AppOptionEnum.IntSessions, AppOptionEnum.IntTextToSpeechPitch, AppOptionEnum.IntTextToSpeechRate,
      AppOptionEnum.IntTextToSpeechVolume, AppOptionEnum.IntTutorialDurationTotal};

      AppOptionEnum[] boolSettings = new AppOptionEnum[] {  AppOptionEnum.IsAnalytics, AppOptionEnum.IsAnalyticsLoggedFirstActionCourseClick, AppOptionEnum.IsAnalyticsLoggedFirstGameIntro,
      AppOptionEnum.IsAnalyticsLoggedFirstIABScreenViaBrowse, AppOptionEnum.IsAnalyticsLoggedFirstIABScreenViaProgress, AppOptionEnum.IsAnalyticsLoggedFirstTextToolbarSelection,
      AppOptionEnum.IsAnalyticsLoggedFirstUnitAttempted, AppOptionEnum.IsAppRated, AppOptionEnum.IsCountdownTimerEnabled, AppOptionEnum.IsDataConversionAchievementsCompleted,
      AppOptionEnum.IsDataConversionCompleted, AppOptionEnum.IsGDPRConsentFinished, AppOptionEnum.IsGDPRConsentGiven, AppOptionEnum.IsGoogleTextToSpeechInstalled, AppOptionEnum.IsInEEA,
      AppOptionEnum.IsPurchased, AppOptionEnum.IsShowTipCorrect, AppOptionEnum.IsShowTipGapFill,
      AppOptionEnum.IsShowTipHighlightToTranslate, AppOptionEnum.IsShowTipLink, AppOptionEnum.IsShowTipListenAndLink, AppOptionEnum.IsShowTipPhrasePairs,
      AppOptionEnum.IsShowTipSkipLevel, AppOptionEnum.IsShowTipSmash, AppOptionEnum.IsShowTipVocabGrow, AppOptionEnum.IsShowTipVocabMatch, AppOptionEnum.IsSoundEffectsEnabled,
      AppOptionEnum.IsTextToSpeechEnabled, AppOptionEnum.IsUnderstoodGameTypeCorrect, AppOptionEnum.IsUnderstoodGameTypeGapFill, AppOptionEnum.IsUnderstoodGameTypeGather, AppOptionEnum.IsUnderstoodGameTypeLink,
      AppOptionEnum.IsUnderstoodGameTypeSmash, AppOptionEnum.IsUnderstoodGameTypeVocabGrow, AppOptionEnum.IsUnderstoodGameTypeVocabMatch, AppOptionEnum.IsUseTranslations};

      for (int i = 0; i < stringSettings.Count(); i++)
        GetStringSetting(stringSettings[i]);

      for (int i = 0; i < intSettings.Count(); i++)
        GetIntegerSetting(intSettings[i]);

      for (int i = 0; i < boolSettings.Count(); i++)
        GetBooleanSetting(boolSettings[i]);
    }

    /// <summary>
    /// Any stored locale other than exactly "US", including UNKNOWN, gives GB.
    /// </summary>
    public static EnglishDialect EnglishDialect
    {
      get
      {
        if (GetStringSetting(AppOptionEnum.StrSelectedTTSLocale) == US)
          return EnglishDialect.US;
        else
          return EnglishDialect.GB;
      }
    }

    /// <summary>
    /// Always returns true.
    /// </summary>
    public static async Task<bool> Init()
    {
      SessionTimeStart = DateTime.Now;

      if (_initialised)
        return await Task.FromResult(true);

      // Loads every saved row; an empty result marks a first run.
      _currentAppDataDb = await DatabaseManager.GetFromOpenDatabaseAsync<AppData>(DataBaseType.SAVE_DATA, $"SELECT * FROM {DatabaseManager.GetDbTableName(DbTable.APP_DATA)}");
      // The placeholder order Key, Value, Type must match the order of the args arrays built
      // below.
      var insertAppDataQuery = $"INSERT INTO {DatabaseManager.GetDbTableName(DbTable.APP_DATA)} ( Key, Value, Type ) VALUES (?, ?, ?)";

      // First run: each default row is copied into the current dictionary and queued as an insert,
      // so the save table starts as a copy of the defaults.
      if (_currentAppDataDb.Count == 0)
      {
        _defaultAppDataDb = await DatabaseManager.GetFromOpenDatabaseAsync<AppData>(DataBaseType.CONTENT_DATA, $"SELECT * FROM {DatabaseManager.GetDbTableName(DbTable.APP_DATA)}");

        for (var i = 0; i < _defaultAppDataDb.Count; i++)
        {
          AppData data = _defaultAppDataDb[i];
          var args = new string[] { data.Key, data.Value, data.Type };

          DatabaseQuery dbQuery = new DatabaseQuery();
          dbQuery.Query = insertAppDataQuery;
          dbQuery.Args = args;

          AddToCurrenAppDatatDictionary(data.Key, data.Value);

          DatabaseManager.AddSingleDatabaseQueryToList(dbQuery);
        }

        // Runs the inserts queued by the loop above.
        await DatabaseManager.ExecuteAsyncDatabaseQueryList();
      }
      else
      {
        _defaultAppDataDb = await DatabaseManager.GetFromOpenDatabaseAsync<AppData>(DataBaseType.CONTENT_DATA, $"SELECT * FROM {DatabaseManager.GetDbTableName(DbTable.APP_DATA)}");
        List<AppData> newAppDataInNewInstall = new List<AppData>();

        // On later runs every default key is loaded, using the saved value when one exists; a
        // default key missing from the save data is stored with its default. A key found only in
        // the save data is not loaded, and reading it later throws KeyNotFoundException.
        for (var i = 0; i < _defaultAppDataDb.Count; i++)
        {
          AppData data = _defaultAppDataDb[i];
          // Linear search of the saved rows for each default key, so this loop's cost grows with
          // defaults times saved rows.
          AppData existingData = _currentAppDataDb.Where(r => r.Key == data.Key).FirstOrDefault();

          if (existingData == null)
          {
            newAppDataInNewInstall.Add(data);
            AddToCurrenAppDatatDictionary(data.Key, data.Value);
            DatabaseManager.AddSingleDatabaseQueryToList(new DatabaseQuery
            {
              Query = insertAppDataQuery,
              Args = new string[] { data.Key, data.Value, data.Type }
            });
          }
          else
          {
            AddToCurrenAppDatatDictionary(existingData.Key, existingData.Value);
          }
        }

        // Only runs the queued list when a default key was missing from the save data.
        if (newAppDataInNewInstall.Count > 0)
          await DatabaseManager.ExecuteAsyncDatabaseQueryList();

        AddSettingsToCache();

        await Task.FromResult(true);
      }

      // This is for when the app is installed new and the stored user language is not chosen yet
      // Get the default english dialect (either US or gb based on the region of the user), rather than leave it as UNKNOWN
      if (_currentAppDataDict[AppOptionEnum.StrSelectedTTSLocale.ToString()] == EnglishDialect.UNKNOWN.ToString())
      {
        var dialect = await TranslationsManager.GetDefaultEnglishDialect();
        // Also recorded as changed, so the next SaveTransaction writes the chosen dialect to the
        // save database.
        _changedAppDataDict[AppOptionEnum.StrSelectedTTSLocale.ToString()] = dialect;
        _currentAppDataDict[AppOptionEnum.StrSelectedTTSLocale.ToString()] = dialect;
      }

      // The row lists are not needed once the current dictionary is filled.
      _defaultAppDataDb.Clear();
      _defaultAppDataDb = null;

      _currentAppDataDb.Clear();
      _currentAppDataDb = null;

      _initialised = true;

      return await Task.FromResult(true);
    }

    /// <summary>
    /// Integer division drops partial minutes, so 119 seconds gives 1.
    /// </summary>
    public static int GetTotalAppTimeMinutes()
    {
      int seconds = GetTotalStudyTimeInSeconds();
      return seconds / 60;
    }

    /// <summary>
    /// The new total goes through SetIntegerSetting, so it is only queued for saving and not
    /// written to the database.
    /// </summary>
    public static void AddToGameplayDurationTotal(int seconds)
    {
      int currentTotal = GetIntegerSetting(AppOptionEnum.IntGameplayDurationTotal);
      int newTotal = seconds + currentTotal;
      SetIntegerSetting(AppOptionEnum.IntGameplayDurationTotal, newTotal);
    }

    /// <summary>
    /// Years are taken as 365 days and months as 30 days, and the parts after the largest nonzero
    /// unit are shown. For example, 400 days gives 1 yr, 1 mth, 5 days; 45 days and 3 hours gives 1
    /// mth, 15 days, 3 hrs; 2 days, 5 hours and 7 minutes gives 2 days, 5 hrs, 7 m.
    /// </summary>
    public static string GetTotalAppTimeToString()
    {
      int seconds = GetTotalStudyTimeInSeconds();
      TimeSpan t = TimeSpan.FromSeconds(seconds);

      StringBuilder sb = new StringBuilder(20);

      // For example, 400 days gives years 1, months (400 - 365) / 30 = 1, and days 400 - 365 - 30
      // = 5.
      int years = t.Days / 365;
      int months = ((t.Days - (t.Days / 365 * 365)) / 30);
      int days = (t.Days - ((t.Days / 365 * 365)) - ((t.Days - (t.Days / 365 * 365)) / 30 * 30));

      if (years > 0)
      {
        if (years == 1)
          sb.Append($"{years} yr, ");
        else
          sb.Append($"{years} yrs, ");

        string monthsStr;
        string daysStr;

        if (months > 1)
          monthsStr = $"{months} mths, ";
        else
          monthsStr = $"{months} mth, ";

        sb.Append(monthsStr);

        if (days > 1)
          daysStr = $"{days} days";
        else if (days > 0)
          daysStr = $"1 day";
        else
          daysStr = $"0 days";

        sb.Append(daysStr);
      }
      else if (months > 0)
      {
        string monthsStr;
        string daysStr;

        if (months > 1)
          monthsStr = $"{months} mths, ";
        else
          monthsStr = $"{months} mth, ";

        sb.Append(monthsStr);

        if (days != 0 && days <= 1)
          daysStr = $"1 day, ";
        else
          daysStr = $"{days} days, ";

        sb.Append(daysStr);

        if (t.Hours == 1)
          sb.Append($"{t.Hours} hr");
        else if (t.Hours == 0 || t.Hours > 1)
          sb.Append($"{t.Hours} hrs");
      }
      else if (days > 0)
      {
        sb.Append($"{days} days, {t.Hours} hrs, {t.Minutes} m");
      }
      else
      {
        string shortStyle = "";
        string minutesStr;
        string secondsStr;

        if (t.Hours == 0 || t.Hours > 1)
          sb.Append($"{t.Hours} hrs, ");
        else
          sb.Append($"{t.Hours} hrs, ");

        sb.Append(shortStyle);

        if (t.Minutes == 0 || t.Minutes > 1)
          minutesStr = $"{t.Minutes} mins, ";
        else
          minutesStr = $"{t.Minutes} min, ";

        sb.Append(minutesStr);

        if (t.Seconds == 0 || t.Seconds > 1)
          secondsStr = $"{t.Seconds} secs";
        else
          secondsStr = $"{t.Seconds} sec";

        sb.Append(secondsStr);
      }

      return sb.ToString();
    }

    /// <summary>
    /// Truncates, so 7199 seconds gives 1.
    /// </summary>
    public static int GetTotalAppTimeInHours()
    {
      int seconds = GetTotalStudyTimeInSeconds();
      int hours = (seconds / 60) / 60;

      return hours;
    }


    /// <summary>
    /// The total of gameplay and tutorial seconds, both read through the int cache.
    /// </summary>
    public static int GetTotalStudyTimeInSeconds()
    {
      int gameplayDurationTotalInSecs = GetIntegerSetting(AppOptionEnum.IntGameplayDurationTotal);
      int tutorialDurationTotalInSecs = GetIntegerSetting(AppOptionEnum.IntTutorialDurationTotal);
      int totalAppTime = gameplayDurationTotalInSecs + tutorialDurationTotalInSecs;

      return totalAppTime;
    }

    /// <summary>
    /// On a cache miss the raw string is read from the current dictionary, which throws if the key
    /// is absent.
    /// </summary>
    public static string GetStringSetting(AppOptionEnum appSetting)
    {
      if (_stringCache.ContainsKey(appSetting))
        return _stringCache[appSetting];

      string value = GetValueFromKey(appSetting);
      _stringCache[appSetting] = value;
      return value;
    }

    public static void SetStringSetting(AppOptionEnum appSetting, string value)
    {
      // A key with no cached value is always written, even if the stored string already matches;
      // an equal cached value causes no write and no pending change.
      if (!_stringCache.ContainsKey(appSetting) || _stringCache[appSetting] != value)
      {
        _stringCache[appSetting] = value;
        SetValueByKey(appSetting, value);
      }
    }

    public static bool GetBooleanSetting(AppOptionEnum appSetting)
    {
      if (_boolCache.ContainsKey(appSetting))
        return _boolCache[appSetting];

      string value = GetValueFromKey(appSetting);
      // bool.Parse accepts "True" or "False" in any letter case and throws FormatException on
      // other text. The "True"/"False" text written by SetBooleanSetting reads back correctly.
      bool boolValue = bool.Parse(value);
      _boolCache[appSetting] = boolValue;

      return _boolCache[appSetting];
    }
    public static void SetBooleanSetting(AppOptionEnum appSetting, bool value)
    {
      if (!_boolCache.ContainsKey(appSetting) || _boolCache[appSetting] != value)
      {
        _boolCache[appSetting] = value;
        var valueString = value.ToString();
        SetValueByKey(appSetting, valueString);
      }
    }
    public static int GetIntegerSetting(AppOptionEnum appSetting)
    {
      if (_intCache.ContainsKey(appSetting))
        return _intCache[appSetting];

      string value = GetValueFromKey(appSetting);
      // Throws FormatException on text that is not a whole number.
      int intValue = int.Parse(value);
      _intCache[appSetting] = intValue;
      return _intCache[appSetting];
    }

    public static void SetIntegerSetting(AppOptionEnum appSetting, int value)
    {
      if (!_intCache.ContainsKey(appSetting) || _intCache[appSetting] != value)
      {
        _intCache[appSetting] = value;
        var valueString = value.ToString();
        SetValueByKey(appSetting, valueString);
      }
    }

    private static string GetValueFromKey(AppOptionEnum appSetting)
    {
      return _currentAppDataDict[appSetting.ToString()];
    }

    /// <summary>
    /// Updates the live value and records it as pending; nothing reaches the database until a save
    /// runs.
    /// </summary>
    private static void SetValueByKey(AppOptionEnum appSetting, string value)
    {
      _changedAppDataDict[appSetting.ToString()] = value;
      _currentAppDataDict[appSetting.ToString()] = value;
    }


    /// <summary>
    /// The duration counters are reset and the dependent managers reloaded only when
    /// ResetAppProgress reports success. They are reloaded in this order: achievements, menus,
    /// content progress, then translations. The method returns true either way. The zeroed counters
    /// are only pending changes until a save runs.
    /// </summary>
    public static async Task<bool> ClearUserProgressData()
    {
      bool result = DataFileManager.ResetAppProgress();

      if (result)
      {
        SetIntegerSetting(AppOptionEnum.IntGameplayDurationTotal, 0);
        SetIntegerSetting(AppOptionEnum.IntTutorialDurationTotal, 0);
        await AchievementsViewModel.Init(true);
        await MenuManager.Init(true);
        await MenuManager.UpdateContentPlayableAndProgress();
        await TranslationsManager.LoadTranslationsIntoMenuData();
      }

      return await Task.FromResult(true);
    }

    /// <summary>
    /// Queues one UPDATE per pending key, with the args as value then key to match the placeholder
    /// order. The pending keys are cleared only if execution succeeds, so after a failure the same
    /// changes are sent again on the next call.
    /// </summary>
    public static async Task<bool> SaveTransaction()
    {
      bool result = false;

      var queryUpdate = $"UPDATE {DatabaseManager.GetDbTableName(DbTable.APP_DATA)} SET Value = ? WHERE Key = ?";

      List<DatabaseQuery> dbQueryList = new List<DatabaseQuery>();

      foreach (var item in _changedAppDataDict)
      {
        var args = new string[] { item.Value, item.Key };
        DatabaseQuery dbQuery = new DatabaseQuery { Query = queryUpdate, Args = args };
        dbQueryList.Add(dbQuery);
      }

      DatabaseManager.AddDatabaseQueriesToList(dbQueryList);

      if (await DatabaseManager.ExecuteAsyncDatabaseQueryList())
      {
        _changedAppDataDict.Clear();
        result = true;
      }

      return result;
    }

    /// <summary>
    /// Builds the same UPDATE queries as SaveTransaction but clears the pending keys at once
    /// without running anything. The caller must execute the returned queries, or those changes are
    /// never written.
    /// </summary>
    public static List<DatabaseQuery> GetAppDataQueryList()
    {
      var queryUpdate = $"UPDATE {DatabaseManager.GetDbTableName(DbTable.APP_DATA)} SET Value = ? WHERE Key = ?";
      List<DatabaseQuery> dbQueryList = new List<DatabaseQuery>();

      foreach (var item in _changedAppDataDict)
      {
        var args = new string[] { item.Value, item.Key };
        DatabaseQuery dbQuery = new DatabaseQuery { Query = queryUpdate, Args = args };
        dbQueryList.Add(dbQuery);
      }

      _changedAppDataDict.Clear();

      return dbQueryList;
    }

    /// <summary>
    /// Adds or overwrites, so a duplicate key keeps the last value written.
    /// </summary>
    private static void AddToCurrenAppDatatDictionary(string key, string value)
    {
      _currentAppDataDict[key] = value;
    }
  }
}
