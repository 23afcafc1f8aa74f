/*
 * Keeps the achievement catalogue and the achievements screen's row list in static state shared by
 * every caller. Init loads the catalogue from the content database once, or again on reset. It
 * marks entries found in the save database as awarded and rebuilds the list as a stats row at
 * index 0 followed by every achievement flagged to show. GetNewAchievement works on what Init
 * loaded: it tests unawarded entries against the result just reached, queues matches and returns
 * the highest-priority one. GetDataQueryForAchievements then turns the queue into INSERT
 * statements for the save database and empties it.
 */
using DraneRex.Shared.Config;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static DraneRex.Shared.ViewModels.MenuManager;


namespace DraneRex.Shared.ViewModels
{
    public class AchievementsViewModel
    {
        /// <summary>
        /// Catalogue rows from the content database; their IsAwarded and Date fields are changed in
        /// place and persist across Init calls unless a reset reloads them.
        /// </summary>
        private static List<Achievement> _achievementContent = new List<Achievement>();
        private static List<CurrentAchievement> _currentAchievements = new List<CurrentAchievement>();
        /// <summary>
        /// Achievements awarded since the last GetDataQueryForAchievements call; they stay queued
        /// until that call clears them.
        /// </summary>
        private static readonly List<Achievement> _newAchievements = new List<Achievement>();
        /// <summary>
        /// Row source for the achievements screen: once a refresh has run, the code here keeps the
        /// stats row at index 0 and catalogue entries after it.
        /// </summary>
        private static readonly List<AchievementData> _achievementRecyclerList = new List<AchievementData>();
        /// <summary>
        /// One shared instance whose fields are overwritten on each refresh; IsAppRatable reads it.
        /// </summary>
        private static readonly AchievementStats _currentAchievementStats = new AchievementStats();
        private static Achievement _newAchievement = new Achievement();
        /// <summary>
        /// Maps each condition to its name, which is compared with the AwardCondition text of
        /// catalogue rows; filled by Init.
        /// </summary>
        private static readonly Dictionary<AchievementCondition, string> AchievementConditionDict = new Dictionary<AchievementCondition, string>();

        public enum AchievementType
        {
            Stats,
            Achievement
        }

        public enum AchievementCondition
        {
            unit_total,
            unit_match,
            chapter_total,
            course_match,
            hour_total,
            perfect_score,
            speedy_time
        }

        /// <summary>
        /// Values for AchievementData.DataType that tell the stats row apart from achievement rows.
        /// </summary>
        public const int TYPE_STATS = 0;
        public const int TYPE_ACHIEVEMENT = 1;

        public static async Task Init(bool resetAchievements = false)
        {
            // Runs first so slot 0 holds the stats row before the achievement rows are trimmed and
            // rebuilt.
            RefreshAchievementStats();
            
            foreach (AchievementCondition awardCondition in Enum.GetValues(typeof(AchievementCondition)))
            {
                AchievementConditionDict[awardCondition] = awardCondition.ToString();
            }

            // The catalogue is fetched only on the first call or when a reset is asked for;
            // otherwise earlier in-place changes to IsAwarded and Date are kept.
            if (_achievementContent.Count == 0 | resetAchievements)
            {
                _achievementContent = await DatabaseManager.GetFromOpenDatabaseAsync<Achievement>(DataBaseType.CONTENT_DATA, "SELECT * FROM " + DatabaseManager.GetDbTableName(DbTable.ACHIEVEMENTS) + " ORDER BY Id");
            }

            // The stats row at slot 0 stays, since RefreshAchievementStats replaces slot 0; the
            // achievement rows are built again below.
            if (_achievementRecyclerList.Count() > 0)
            {
                _achievementRecyclerList.RemoveRange(1, _achievementRecyclerList.Count() - 1);
            }

            // Saved awards are reloaded on every call.
            _currentAchievements = await DatabaseManager.GetFromOpenDatabaseAsync<CurrentAchievement>(DataBaseType.SAVE_DATA, "SELECT * FROM " + DatabaseManager.GetDbTableName(DbTable.ACHIEVEMENTS));

            for (int i = 0; i < _achievementContent.Count(); i++)
            {
                Achievement achievement = _achievementContent[i];
                // FirstOrDefault gives null when the save data has no row for this Id, leaving
                // IsAwarded as it was.
                CurrentAchievement currentAchievement =
                _currentAchievements
                .Where(
                    u =>
                    u.Id == achievement.Id
                )
                .FirstOrDefault();

                if (currentAchievement != null)
                {
                    achievement.Date = currentAchievement.Date;
                    achievement.IsAwarded = true;
                }
                // Hidden achievements still get their awarded state but get no row on the screen.
                if (achievement.IsShowAward)
                {
                    AchievementData achievementData = new AchievementData
                    {
                        Row = achievement,
                        DataType = TYPE_ACHIEVEMENT
                    };
                    _achievementRecyclerList.Add(achievementData);
                }
            }
        }

        /// <summary>
        /// Returns the shared list itself, not a copy, after putting fresh stats at slot 0.
        /// </summary>
        public static List<AchievementData> GetAchievementRecyclerDataList()
        {
            RefreshAchievementStats();
            return _achievementRecyclerList;
        }

        /// <summary>
        /// Replaces slot 0 with a new wrapper around the same stats object, or simply inserts when
        /// the list is empty. Any other code that adds rows must leave slot 0 for stats, as Init
        /// does, or a real row would be removed here.
        /// </summary>
        public static void RefreshAchievementStats()
        {
            _currentAchievementStats.ChallengesCompleted = MenuManager.GetCount(CountType.TotalChallengesCompleted).ToString();
            _currentAchievementStats.ChaptersCompleted = MenuManager.GetCount(CountType.TotalChaptersCompleted).ToString();
            _currentAchievementStats.TotalAppTime = AppDataViewModel.GetTotalAppTimeToString();
            _currentAchievementStats.TotalUnitsCompleted = MenuManager.GetCount(CountType.TotalUnitsCompleted).ToString();

            if (_achievementRecyclerList.Count() > 0)
            {
                _achievementRecyclerList.RemoveAt(0);
            }

            AchievementData achievementStats = new AchievementData
            {
                Stats = _currentAchievementStats,
                DataType = TYPE_STATS
            };

            _achievementRecyclerList.Insert(0, achievementStats);
        }

        /// <summary>
        /// True only while the app is not yet marked rated and at least one unit is done, using the
        /// unit count from the last stats refresh rather than a new one.
        /// </summary>
        public static bool IsAppRatable()
        {
            if (AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsAppRated) == false
                && int.Parse(_currentAchievementStats.TotalUnitsCompleted) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Skips the stats refresh during data conversion. Each queued achievement with Id above 0
        /// becomes a parameterised INSERT with Id and Date as arguments, in that order. The queue
        /// is then cleared, so entries with Id 0 or below are dropped without a query.
        /// </summary>
        public static List<DatabaseQuery> GetDataQueryForAchievements(bool dataConversion = false)
        {
            List<DatabaseQuery> queryList = new List<DatabaseQuery>();

            if (!dataConversion)
            {
                RefreshAchievementStats();
            }
               
            for (int i = 0; i < _newAchievements.Count(); i++)
            {
                var resource = _newAchievements[i];
                if (resource.Id > 0)
                {
                    string query = "INSERT INTO " + DatabaseManager.GetDbTableName(DbTable.ACHIEVEMENTS) + " ( Id, Date ) VALUES ( ?, ? );";
                    DatabaseQuery achievementsQuery = new DatabaseQuery
                    {
                        Query = query.ToString(),
                        Args = new String[]
                        {
                            resource.Id.ToString(),
                            resource.Date
                        }
                    };
                    queryList.Add(achievementsQuery);
                }
            }

            _newAchievements.Clear();

            return queryList;
        }

        public static Achievement GetNewAchievement(int unitId, int score, int duration, bool dataConversion = false)
        {
            Achievement achievement = new Achievement();

            MenuManager.UpdateCountersAndSetNextUnit();

            // Ordered by PriorityOrder ascending, which sets the order matches are queued in. Each
            // entry has one AwardCondition, so it passes at most one branch below and is queued at
            // most once per call.
            List<Achievement> NotAwardedAchievementList =
                _achievementContent
                .Where(
                na =>
                na.IsAwarded == false
                )
                .OrderBy(
                na => na.PriorityOrder
                ).ToList();


            for (int i = 0; i < NotAwardedAchievementList.Count(); i++)
            {
                Achievement newAchievement = NotAwardedAchievementList[i];

                // perfect score
                if (newAchievement.AwardCondition == AchievementConditionDict[AchievementCondition.perfect_score]
                    && newAchievement.AwardValue == score)
                {
                    _newAchievements.Add(newAchievement);
                }
                
                // speedy
                if (newAchievement.AwardCondition == AchievementConditionDict[AchievementCondition.speedy_time]
                    && duration <= newAchievement.AwardValue)
                {
                    _newAchievements.Add(newAchievement);
                }
                
                // session time hour
                if (newAchievement.AwardCondition == AchievementConditionDict[AchievementCondition.hour_total]
                    )
                {
                    // The IsForceAppComplete debug flag awards every hour_total entry whatever the
                    // time.
                    if (newAchievement.AwardValue <= AppDataViewModel.GetTotalAppTimeInHours()
                        || MainConfig.Debug.IsForceAppComplete
                        )
                    {
                        _newAchievements.Add(newAchievement);
                    }
                }

                // unit totals
                if (newAchievement.AwardCondition == AchievementConditionDict[AchievementCondition.unit_total])
                {
                    int count = MenuManager.GetCount(CountType.TotalUnitsCompleted);
                    // Equality, not at-least: an AwardValue of 10 is earned only on the call where
                    // the total is exactly 10, so a total that steps past the value never awards
                    // it.
                    if (newAchievement.AwardValue == count)
                    {
                        _newAchievements.Add(newAchievement);
                    }
                }

                // chapter totals
                if (newAchievement.AwardCondition == AchievementConditionDict[AchievementCondition.chapter_total])
                {
                    int count = MenuManager.GetCount(CountType.TotalChaptersCompleted);
                    if (newAchievement.AwardValue == count
                        || MainConfig.Debug.IsForceChapterComplete
                        )
                    {
                        _newAchievements.Add(newAchievement);
                    }
                }

                // specific unit
                if (newAchievement.AwardCondition == AchievementConditionDict[AchievementCondition.unit_match]
                    && newAchievement.AwardValue == unitId)
                {
                    _newAchievements.Add(newAchievement);
                }

                // specific course
                if (newAchievement.AwardCondition == AchievementConditionDict[AchievementCondition.course_match])
                {
                    // A positive CourseId wins; otherwise AwardValue names the course. -1 means
                    // whole-app completion, and 0 or any other value below 1 awards nothing.
                    int courseId = 0;
                    if (newAchievement.CourseId > 0)
                    {
                        courseId = newAchievement.CourseId;
                    }
                    else
                    {
                        courseId = newAchievement.AwardValue;
                    }

                    if (courseId >= 1)
                    {                        
                        newAchievement.IsCourseComplete = MenuManager.IsCourseComplete(courseId);
                        // With the IsForceCourseComplete debug flag, the entry is also awarded
                        // when the current unit is the last in its course.
                        bool isLastUnitInCourseComplete = MenuManager.IsUnitLastInCurrentCourse();

                        if (newAchievement.IsCourseComplete
                            || (MainConfig.Debug.IsForceCourseComplete
                            && isLastUnitInCourseComplete)
                            )
                        {
                            _newAchievements.Add(newAchievement);
                        }
                    }
                    else
                    if (courseId == -1)
                    {
                        //app complete
                        if (MenuManager.IsAppComplete())
                        {
                            _newAchievements.Add(newAchievement);
                        }
                    }
                }

            }

            // Every queued entry, including any left by earlier calls not yet turned into queries,
            // is marked awarded and stamped with the current time. The returned one has the
            // highest PriorityOrder above 0; walking backwards with a strict comparison sends ties
            // to the entry nearest the end, so priorities [2, 5, 5] return index 2. If every
            // queued entry has PriorityOrder 0 or less, the blank Achievement from the start is
            // returned.
            if (_newAchievements.Count() > 0)
            {
                int priorityOrder = 0;
                for (int i = _newAchievements.Count() - 1; i >= 0; i--)
                {
                    _newAchievements[i].IsAwarded = true;
                    _newAchievements[i].Date = StringHelper.GetCurrentDateTimeAsString();

                    if (_newAchievements[i].PriorityOrder > priorityOrder)
                    {
                        priorityOrder = _newAchievements[i].PriorityOrder;
                        achievement = _newAchievements[i];
                    }
                }
                _newAchievement = achievement;
            }
            else
            {
                // With nothing queued, a blank Achievement is stored and returned rather than
                // null.
                _newAchievement = new Achievement
                {

                };
            }            
            return _newAchievement;
        }
    }
}
