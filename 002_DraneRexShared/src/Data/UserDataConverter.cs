/*
 * Migrates an older app's saved JSON data into the current settings and unit-progress storage.
 * Convert reads userdata.txt, or userdata.dat when the text read is empty, then takes a single
 * version digit. Only for versions above 1 does it run ConvertUserDataToAppData and then
 * ConvertUserProgressToV3. Both converters walk the JSON token by token, keeping their own object
 * depth instead of deserializing. They map recognised keys onto AppDataViewModel settings and
 * progress entries onto MenuManager, while the other public methods inspect the personal folder
 * and copy or decompress the data files through the resolved IFileAccessHelper.
 */
using Newtonsoft.Json;
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;
using DraneRex.Shared.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace DraneRex.Shared.Data
{
    public class UserDataConverter
    {
        /// <summary>
        /// Looked up from ServiceContainer when each converter is constructed; every file and
        /// folder operation below goes through it.
        /// </summary>
        IFileAccessHelper FileAccess = ServiceContainer.Resolve<IFileAccessHelper>();

        /// <summary>
        /// Trace text that DoUserDataFilesExistInPersonalFolder appends to and never clears, so
        /// repeated calls keep growing it after the "Userfiles: " prefix.
        /// </summary>
        public string UserFilesinPersonalFolder = "Userfiles: ";
        /// <summary>
        /// Trace text that ConvertUserProgressToV3 appends chapter, unit and key names to as it
        /// reads them; nothing here resets it.
        /// </summary>
        public string UserDataConversionText = "Converted: ";

        /// <summary>
        /// Exact, case-sensitive match: "true" and "ON" give true, while "True", "on", "1" or any
        /// other text give false. A null argument throws on the Equals call.
        /// </summary>
        private bool GetBooleanValueFromString(string s)
        {
            if (s.Equals("true") || s.Equals("ON"))
            {
                return true;
            }

            return false;
        }

        public string GetUserDataPersonalFolder()
        {
            return FileAccess.GetSpecialFolderPersonal();
        }

        /// <summary>
        /// Builds one display string of the personal folder's file names, skipping any name that
        /// contains ".dat" anywhere, so "a.dat.bak" is skipped too. For files a.txt, b.dat and
        /// c.json the result is "Files: a.txt; c.json; ".
        /// </summary>
        public string GetFilesFromPersonalFolder()
        {
            string filetxt = "Files: ";

            string[] Folders = Directory.GetFiles(FileAccess.GetSpecialFolderPersonal());

            foreach (var folder in Folders)
            {
                // Directory.GetFiles returns full paths; only the bare name is used for the test
                // and the output.
                string filename = Path.GetFileName(folder);
                
                if (filename.Contains(".dat") == false)
                {
                    filetxt = filetxt + filename + "; ";
                }
            }

            return filetxt;
        }

        /// <summary>
        /// Delegates the copy to the file helper and reports true whatever the helper did; an
        /// exception from the helper propagates.
        /// </summary>
        public bool CopyUserDataFilesFromAssets()
        {
            FileAccess.CopyUserDataFilesFromAssets();
            return true;
        }

        /// <summary>
        /// True when any file in the personal folder is named exactly as one of
        /// MainConfig.UserDataFilenames plus ".dat", compared case-sensitively. Every file is
        /// paired with every name, so the trace grows by files × names entries: 2 files and 3
        /// configured names add 6 "file-&gt;name.dat; " pairs.
        /// </summary>
        public bool DoUserDataFilesExistInPersonalFolder()
        {
            bool isUserDataExist = false;

            string[] Folders = Directory.GetFiles(FileAccess.GetSpecialFolderPersonal());

            foreach (var folder in Folders)
            {
                string filename = Path.GetFileName(folder);

                foreach (string userDataFilename in MainConfig.UserDataFilenames)
                {
                    string userDataFile = userDataFilename + ".dat";

                    UserFilesinPersonalFolder = UserFilesinPersonalFolder + filename + "->" + userDataFile + "; ";

                    if (userDataFile == filename)
                    {
                        isUserDataExist = true;
                    }
                }
            }

            return isUserDataExist;
        }

        public void DecompressUserDataFiles()
        {
            FileAccess.DecompressUserDataFiles();
        }

        /// <summary>
        /// Returns true whether or not anything was converted; a version digit of 1 or lower reads
        /// the data but writes nothing.
        /// </summary>
        public async Task<bool> Convert()
        {
            string jsonData = FileAccess.ReadData("userdata.txt");
            // jsonData must not be null here; only an empty result from the .txt read triggers the
            // .dat fallback.
            if (jsonData.Equals(""))
            {
                jsonData = FileAccess.ReadData("userdata.dat");
            }

            string key = "versionNumber";
            // Steps past the key and the three characters after it (closing quote, colon, and one
            // more) to the first character of the value. For "versionNumber":"2.1" that lands on
            // 2. Only one character is taken, so "10" reads as 1. A layout such as a space and a
            // quote after the colon puts a non-digit there and int.Parse throws. If the key is
            // absent, IndexOf gives -1 and the character at index 15 is read instead.
            int i = jsonData.IndexOf(key) + key.Length + 3;
            string oldAppType = jsonData.Substring(i, 1);
            int oldAppTypeInt = int.Parse(oldAppType);

            List<DatabaseQuery> queryList = new List<DatabaseQuery>();

            // Conversion runs only when the digit is 2 or more; the progress step follows only
            // when the settings step reports success.
            if (oldAppTypeInt > 1)
            {
                if (ConvertUserDataToAppData(jsonData))
                {
                    await ConvertUserProgressToV3();
                }              
            }

            return true;
        }

        /// <summary>
        /// Walks the JSON without a schema, pairing each property name with the next primitive
        /// value in a UserData, copying recognised keys into AppDataViewModel settings and
        /// collecting every pair in userDataList. Nested arcade sections get compound keys:
        /// "arcadeScore":{"level":{"e":5}} yields key "arcadeScore_level_e" with value "5".
        /// Elements of a "book" or "displayRotationPattern" array all reuse that name, so
        /// "book":["x","y"] yields (book, x) and (book, y).
        /// </summary>
        public bool ConvertUserDataToAppData(string data)
        {
            TextReader reader = new StringReader(data);

            JsonTextReader jsonReader = new JsonTextReader(reader);

            // Counts open objects, but see the first PropertyName branch below: it pulls the count
            // back so that 0 means the root object and 1 means one level inside it.
            int objectDepth = 0;
            bool isArcadeData = false;
            bool isDisplayRotationPattern = false;
            string dataKeyName = "";
            string mainMenuKey = "";
            string subMenuKey = "";

            UserData userData = new UserData
            {
            };

            List<UserData> userDataList = new List<UserData>();

            while (jsonReader.Read())
            {
                if (jsonReader.Value != null)
                {
                    // These two names mark arrays whose elements are stored under the name itself;
                    // dataKeyName keeps it until EndArray clears the flag.
                    if (jsonReader.Value.ToString().Equals("displayRotationPattern")
                        || jsonReader.Value.ToString().Equals("book"))
                    {
                        dataKeyName = jsonReader.Value.ToString();
                        isDisplayRotationPattern = true;
                    }
                    else
                    if (jsonReader.Value.ToString().Equals("purchasedProducts")
                        || jsonReader.Value.ToString().Equals("arcadeScore"))
                    {
                        isArcadeData = true;
                        mainMenuKey = jsonReader.Value.ToString();
                    }
                    else
                    if (isArcadeData == true && objectDepth == 0)
                    {
                        isArcadeData = false;
                    }

                    switch (jsonReader.TokenType)
                    {
                        case JsonToken.PropertyName:
                            // Before the first pair is stored, a property seen at depth 1 is
                            // treated as top-level and depth is set back to 0. That is what lets
                            // the arcade branches below treat depth 1 and above as nested
                            // sections.
                            if (objectDepth == 1 && userDataList.Count == 0)
                            {
                                objectDepth = 0;
                                userData.Key = jsonReader.Value.ToString();
                            }
                            else
                            if (isArcadeData && objectDepth == 1)
                            {
                                subMenuKey = jsonReader.Value.ToString();
                                userData.Key = mainMenuKey + '_' + subMenuKey;
                            }
                            else
                            if (isArcadeData && objectDepth > 1)
                            {
                                string arcadeScoreMode = jsonReader.Value.ToString();
                                userData.Key = mainMenuKey + '_' + subMenuKey + '_' + arcadeScoreMode;
                            }
                            else
                            {
                                userData.Key = jsonReader.Value.ToString();
                            }
                            break;
                        case JsonToken.Integer:
                        case JsonToken.Float:
                        case JsonToken.String:
                        case JsonToken.Boolean:
                            // Value.ToString() gives the .NET text form, so a JSON true arrives as
                            // "True". Inside a marked array the key is overwritten with the
                            // array's name.
                            userData.Value = jsonReader.Value.ToString();
                            if (isDisplayRotationPattern == true)
                            {
                                userData.Key = dataKeyName;
                            }
                            break;
                        default:
                            break;
                    }

                    // A pair is complete only once both halves are set; it is then applied and a
                    // fresh UserData is started, so a later value needs a new key or the array
                    // name before it is stored.
                    if (userData.Key != null && userData.Value != null)
                    {
                        string k = userData.Key;
                        string v = userData.Value;

                        if (k.Equals("GDPRConsent"))
                        {
                            // A JSON true reads as "True".
                            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsGDPRConsentGiven, v.Equals("true", StringComparison.OrdinalIgnoreCase) || GetBooleanValueFromString(v));
                        }
                        if (k.Equals("analytics"))
                        {
                            // Test for Testing Analytics
                            string analyticsOn = "false";

                            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsAnalytics, GetBooleanValueFromString(analyticsOn.ToString()));
                        }
                        if (k.Equals("sessions"))
                        {
                            // sessions must be integer text; a value such as "3.5" makes int.Parse
                            // throw.
                            AppDataViewModel.SetIntegerSetting(AppOptionEnum.IntAnalyticsSessionCount, int.Parse(v));
                        }
                        if (k.Equals("purchased"))
                        {
                            AppDataViewModel.SetBooleanSetting(AppOptionEnum.IsPurchased, GetBooleanValueFromString(v));
                        }
                        if (k.Equals("dateInstalled"))
                        {
                            // Parsed as a 32-bit int before widening to long, so the number must
                            // fit int range or int.Parse throws.
                            long unixDate = int.Parse(v);
                            Console.WriteLine(unixDate);
                            string dateInstalled = StringHelper.GetDateTimeFromUnixTimeAsString(unixDate);
                            AppDataViewModel.SetStringSetting(AppOptionEnum.StrDateInstalled, dateInstalled);
                        }
                        if (k.Equals("purchaseDate"))
                        {
                            // Same int-range rule as dateInstalled.
                            string purchaseDate = StringHelper.GetDateTimeFromUnixTimeAsString(int.Parse(v));
                            AppDataViewModel.SetStringSetting(AppOptionEnum.StrPurchaseDate, purchaseDate);
                        }
                        if (k.Equals("appType"))
                        {
                            AppDataViewModel.SetStringSetting(AppOptionEnum.StrAppType, v);
                        }
                        if (k.Equals("purchaseAppID"))
                        {
                            AppDataViewModel.SetStringSetting(AppOptionEnum.StrPurchaseAppId, v);
                        }
                        if (k.Equals("purchaseKey"))
                        {
                            AppDataViewModel.SetStringSetting(AppOptionEnum.StrPurchaseKey, v);
                        }

                        userDataList.Add(userData);
                        userData = new UserData();
                    }
                }
                else if (jsonReader.TokenType == JsonToken.StartArray)
                {
                    // A nameless array start also turns the flag on, so its elements take whatever
                    // name dataKeyName last held.
                    isDisplayRotationPattern = true;
                }
                else if (jsonReader.TokenType == JsonToken.StartObject)
                {
                    objectDepth += 1;
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Leaving an object sets the key to "" rather than null, so a value that comes
                    // before any new property name is stored under an empty key.
                    userData.Key = "";
                    objectDepth -= 1;
                }
                else if (jsonReader.TokenType == JsonToken.EndArray)
                {
                    isDisplayRotationPattern = false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads each name in MainConfig.UserDataProgressFilenames with ".txt" added, expecting
        /// chapter → unit → {"d": date, "p": score} nesting. It gathers one UnitProgress per unit
        /// with a non-zero score. All files are parsed before anything is written, and the list is
        /// then applied one unit at a time.
        /// </summary>
        public async Task<bool> ConvertUserProgressToV3()
        {
            UserProgress userProgress = new UserProgress();
            List<UnitProgress> UnitProgressList = new List<UnitProgress>();

            foreach (string filename in MainConfig.UserDataProgressFilenames)
            {
                TextReader reader = new StringReader(FileAccess.ReadData(filename + ".txt"));

                JsonTextReader jsonReader = new JsonTextReader(reader);

                // Depth is kept per file: 1 is the chapter level, 2 the unit level, 3 the fields
                // of one unit.
                int objectDepth = 0;
                string key = "";
                string chapterNo = "";
                string unitKey = "";

                while (jsonReader.Read())
                {
                    if (jsonReader.Value != null)
                    {
                        switch (jsonReader.TokenType)
                        {
                            case JsonToken.PropertyName:
                                if (objectDepth == 1)
                                {
                                    chapterNo = jsonReader.Value.ToString();
                                    UserDataConversionText = UserDataConversionText + "Chapter: " + chapterNo + "; ";
                                }
                                else if (objectDepth == 2)
                                {
                                    unitKey = jsonReader.Value.ToString();
                                    UserDataConversionText = UserDataConversionText + "Unit: " + unitKey + "; ";
                                }
                                else if (objectDepth == 3)
                                {
                                    key = jsonReader.Value.ToString();
                                    UserDataConversionText = UserDataConversionText + "Key: " + key + "; ";
                                }
                                break;

                            case JsonToken.Integer:
                            case JsonToken.Float:
                            case JsonToken.String:
                            case JsonToken.Boolean:
                                // Only "d" and "p" are read; values under any other key are
                                // ignored. With the IsCreateDummyData debug switch the date
                                // becomes a fixed value and the score a random number from
                                // MathHelper.GetRandomNumber(50, 100).
                                if (key == "d")
                                {
                                    if (MainConfig.Debug.IsCreateDummyData)
                                    {
                                        userProgress.Date = "1584340066";
                                    }
                                    else
                                    {
                                        userProgress.Date = jsonReader.Value.ToString();
                                    }
                                }
                                else if (key == "p")
                                {
                                    if (MainConfig.Debug.IsCreateDummyData)
                                    {
                                        int randomScore = MathHelper.GetRandomNumber(50, 100);
                                        userProgress.Score = randomScore.ToString();
                                    }
                                    else
                                    {
                                        userProgress.Score = jsonReader.Value.ToString();
                                    }
                                }
                                break;
                        }

                        // Example: {"1":{"u3":{"d":0,"p":80}}} gives chapter "1", unit "u3", Date
                        // "0" and Score "80". Both are set, so a UnitProgress for u3's UnitId with
                        // Score 80 is made, dated now because the stored date is 0. A score of "0"
                        // is dropped, but the pair is still reset so the next unit starts clean.
                        if (userProgress.Date != null && userProgress.Score != null)
                        {
                            if (userProgress.Score != "0")
                            {
                                // unitKey must name a unit MenuManager knows, since UnitId is read
                                // straight from the returned unit.
                                Unit unit = MenuManager.GetUnitForUnitKey(unitKey);

                                // Score must be integer text for int.Parse; "85.5" would throw.
                                UnitProgress progress = new UnitProgress
                                {
                                    UnitId = unit.UnitId,
                                    Score = int.Parse(userProgress.Score)
                                };

                                string completedDate;
                                // Date must be integer text too; 0 is taken as no stored date and
                                // replaced by the current time.
                                long completedDateLong = long.Parse(userProgress.Date);
                                if (completedDateLong == 0)
                                {
                                    completedDate = StringHelper.GetCurrentDateTimeAsString();
                                }
                                else
                                {
                                    completedDate = StringHelper.GetDateTimeFromUnixTimeAsString(completedDateLong);
                                }

                                progress.Date = completedDate;
                                UnitProgressList.Add(progress);
                            }                

                            userProgress = new UserProgress();
                        }

                    }
                    else
                    {
                        switch (jsonReader.TokenType)
                        {
                            case JsonToken.StartObject:
                                objectDepth += 1;
                                break;

                            case JsonToken.EndObject:
                                objectDepth -= 1;
                                break;
                        }
                    }
                }
            }

            // Applied in reading order, each call awaited before the next starts.
            foreach (UnitProgress unitProgress in UnitProgressList)
            {
                await MenuManager.SetUnitCompleteForDataConversion(unitProgress);
            }

            return true;
        }
    }
}
