/*
 * Holds the course, chapter and unit catalogue in static lists, along with the user's purchases
 * and progress. It also tracks one selected course, chapter and unit, which most other members
 * read. Init loads the catalogue, products and purchases from the content and save databases, and
 * must run before UpdateContentPlayableAndProgress. That method merges saved scores into units,
 * then derives chapter and course totals and playable flags from them. Navigation methods such as
 * SetCurrentChapter, SetNextUnit and GetNextUnit move the selection by unit order, then chapter
 * order, then course order, and progress writes are built as parameterised queries that
 * DatabaseManager runs.
 */
using SQLite;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DraneRex.Shared.ViewModels
{
    public class MenuManager
    {
        /// <summary>
        /// Every unit across all chapters, ordered by ChapterId then UnitOrder after Init. Score,
        /// date and the playable and completed flags are changed in place on these objects, and
        /// FullUnitList hands out this same list instance.
        /// </summary>
        private static List<Unit> _unitList = new List<Unit>(398);
        /// <summary>
        /// Per-course rows giving how many chapters and units can be played without a purchase.
        /// GetCount returns these values for the two Default...PlayableCountForCourse types.
        /// </summary>
        private static List<DefaultUnlocked> _defaultUnlockedList = new List<DefaultUnlocked>(4);
        private static List<Course> _courseList = new List<Course>(4);
        private static List<Chapter> _chapterList = new List<Chapter>(61);
        /// <summary>
        /// Purchase rows read from save data after a restore. They drive IsCoursePaidOrFree,
        /// IsCompleteAppPurchased and the GDPR button rule.
        /// </summary>
        private static List<LocalPurchase> _localPurchases = new List<LocalPurchase>();
        private static List<LocalProduct> _productContent = new List<LocalProduct>();
        /// <summary>
        /// UnitId of the newest progress row, or 0 when there is none. It is set from the saved
        /// data and after each higher score, and SetNextUnit uses it to resume.
        /// </summary>
        private static int _lastUserProgressUnitId = 0;
        /// <summary>
        /// LocalPurchase.State values that IsCoursePaidOrFree accepts as owning a course.
        /// </summary>
        private const string FREE_CONTENT = "Free";
        private const string PURCHASED = "Purchased";
        /// <summary>
        /// True once any progress is known, meaning _lastUserProgressUnitId is non-zero.
        /// </summary>
        public static bool IsLastUnitPlayed
        {
            get
            {
                if(_lastUserProgressUnitId == 0)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// These shortcuts read the selection without null checks, so a course, chapter or unit
        /// must be selected before they are used.
        /// </summary>
        public static int CourseId {
            get { return SelectedCourse.CourseId; }
        }
        public static int UnitId {
            get { return SelectedUnit.UnitId; }
        }
        public static int UnitOrder {
            get { return SelectedUnit.UnitOrder; }
        }
        public static int ChapterId {
            get { return SelectedChapter.ChapterId; }
        }
        /// <summary>
        /// Cached ownership result for the selected course, refreshed by GetChapterList and
        /// UpdateCoursePurchasedContent. IsCurrentUnitFree only ever sets it to true.
        /// </summary>
        public static bool IsCurrentCoursePurchasedOrFree { get; set; }
        /// <summary>
        /// Set by LoadLocalPurchasesFromDb. When true, IsCoursePaidOrFree and IsUnitPlayable return
        /// true for every course and unit.
        /// </summary>
        public static bool IsCompleteAppPurchased { get; set; }
        public static bool IsCurrentUnitOptional {
            get { return SelectedUnit.IsOptional; }
        }
        public static List<Unit> FullUnitList {
            get { return _unitList; }
        }
        public static int ScrollPosition { get; set; } = 0;
        public static string MenuGrammarTransLangKey { get; set; } = null;

        /// <summary>
        /// The current selection. Navigation methods keep chapter and course matching the unit's
        /// parents, except SetCurrentUnit, which fills them only when they are null.
        /// </summary>
        private static Course SelectedCourse { get; set; }
        private static Chapter SelectedChapter { get; set; }
        private static Unit SelectedUnit { get; set; }
        /// <summary>
        /// Decides whether the selected unit is open by progress alone. The first unit of a
        /// chapter, a unit already scored, and a unit whose previous unit is scored are all open.
        /// When the previous unit is optional, the unit also opens if that optional unit is
        /// playable but unscored, or if the unit two places back is scored. Example: unit 3 scored
        /// 80, unit 4 optional with score 0 and not playable, unit 5 selected; the check falls
        /// through to unit 3 and returns true.
        /// </summary>
        public static bool IsCurrentUnitUnlockedByProgress()
        {
            if(SelectedUnit?.UnitOrder == 1)
            {
                return true;
            } else if(SelectedUnit?.Score > 0)
            {
                return true;
            } else
            {
                // The previous unit is searched for in the selected chapter, one UnitOrder back.
                Unit previousUnit = _unitList.Where(u => u.ChapterId == ChapterId && u.UnitOrder == SelectedUnit?.UnitOrder - 1).FirstOrDefault();
                if (previousUnit.Score > 0)
                {
                    return true;
                } else if (previousUnit.IsOptional)
                {
                    if (previousUnit.Score == 0 && previousUnit.IsPlayable)
                    {
                        return true;
                    } else
                    {
                        Unit beforePreviousUnit = _unitList.Where(u => u.ChapterId == ChapterId && u.UnitOrder == SelectedUnit?.UnitOrder - 2).FirstOrDefault();
                        if(beforePreviousUnit != null)
                        {
                            if(beforePreviousUnit.Score > 0)
                            {
                                return true;
                            } else
                            {
                                return false;
                            }
                        }
                        return false;
                    }
                } else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// A unit is free when its whole course is owned or free, or when it lies in the
        /// try-before-buy window. The window means its chapter order is at most the course's free
        /// chapter count and its unit order at most the free unit count. Example: with 2 free
        /// chapters and 3 free units, chapter 2 unit 3 is free but chapter 2 unit 4 is not.
        /// </summary>
        public static bool IsCurrentUnitFree()
        {
            bool isFree = false;
            if (IsCoursePaidOrFree(CourseId))
            {
                IsCurrentCoursePurchasedOrFree = true;
                isFree = true;
            }
            // Both counts come from _defaultUnlockedList, which needs a row for this course.
            int coursePlayableChapterCount = GetCount(CountType.DefaultChaptersPlayableCountForCourse, CourseId);
            int coursePlayableUnitCount = GetCount(CountType.DefaultUnitsPlayableCountForCourse, CourseId);
            if (SelectedChapter?.ChapterOrder <= coursePlayableChapterCount && UnitOrder <= coursePlayableUnitCount)
            {
                isFree = true;
            }
            return isFree;
        }
        /// <summary>
        /// Loads the catalogue only once. A later call returns at once unless forceReload is true,
        /// because a non-empty unit list marks the catalogue as loaded. Products and purchases load
        /// before the catalogue, so IsCompleteAppPurchased is set by the time
        /// UpdateContentPlayableAndProgress runs. Scores and playable flags are not read here; only
        /// that later method fills them.
        /// </summary>
        public async static Task<bool> Init(bool forceReload = false)
        {
            if (_unitList.Count > 0 && !forceReload)
            {
                return await Task.FromResult(true);
            }
            _defaultUnlockedList = await DatabaseManager.GetFromOpenDatabaseAsync<DefaultUnlocked>(DataBaseType.CONTENT_DATA,
                "SELECT * FROM " + DatabaseManager.GetDbTableName(DbTable.DEFAULT_UNLOCKED));

            await LoadProductContentFromDb();
            await LoadLocalPurchasesFromDb();
            _courseList = await DatabaseManager.GetFromOpenDatabaseAsync<Course>(DataBaseType.CONTENT_DATA,
                "SELECT CourseId, CourseOrder, CourseTitle, CourseTitleShort, TitleTransKeys FROM " + DatabaseManager.GetDbTableName(DbTable.COURSES)
                + " ORDER BY CourseOrder");
            _chapterList = await DatabaseManager.GetFromOpenDatabaseAsync<Chapter>(DataBaseType.CONTENT_DATA,
                "SELECT CourseId, ChapterId, ChapterOrder, ChapterKey, ChapterTitle, TitleTransKeys, IsChallenge FROM " + DatabaseManager.GetDbTableName(DbTable.CHAPTERS)
                + " ORDER BY ChapterId, ChapterOrder");
            // Units are sorted by ChapterId then UnitOrder. UpdateContentPlayableAndProgress
            // carries state from one unit to the next in this order, so the sort must stay.
            _unitList = await DatabaseManager.GetFromOpenDatabaseAsync<Unit>(DataBaseType.CONTENT_DATA,
                "SELECT ChapterId, UnitId, UnitKey, UnitOrder, UnitKey, UnitTitle, TitleTransKeys, IsListening, IsChallenge, IsOptional FROM " + DatabaseManager.GetDbTableName(DbTable.UNITS)
                + " ORDER BY ChapterId, UnitOrder");
            
            return await Task.FromResult(true);
        }
        /// <summary>
        /// Rebuilds per-unit progress and every derived total in three passes, and must be called
        /// after Init. The first pass gives each unit with a ChapterId above 0 its saved score and
        /// date, or resets it, and works out whether it is playable. The second pass gives each
        /// chapter its unit counts, completion flag, and playable and try-before-buy flags from its
        /// course's ownership. The third pass copies each course's flags from its first chapter and
        /// sums the chapter totals.
        /// </summary>
        public async static Task UpdateContentPlayableAndProgress()
        {
            List<UnitProgress> unitProgress = new List<UnitProgress>();
            // Rows come newest first by Id, so index 0 is the latest attempt and the per-unit
            // FirstOrDefault picks each unit's newest row.
            unitProgress = await DatabaseManager.GetFromOpenDatabaseAsync<UnitProgress>(DataBaseType.SAVE_DATA,
                "SELECT * FROM " + DatabaseManager.GetDbTableName(DbTable.PROGRESS) + " ORDER BY Id DESC");
            // These two values carry state from unit to unit in list order, which links each unit
            // to the one before it.
            int previousUnitScore = 0;
            bool IsLastUnitListeningCompleted = false;
            
            var units = _unitList.Where(up => up.ChapterId > 0).ToList();
            for (int i=0; i < units.Count(); i++)
            {
                var unit = units[i];
                if (IsUnitPlayable(unit))
                {
                    UnitProgress up = unitProgress.Where(up => up.UnitId == unit.UnitId).FirstOrDefault();
                    if (up != null)
                    {
                        // Any saved row marks a unit as completed and playable, whatever its
                        // score.
                        previousUnitScore = up.Score;
                        unit.Score = up.Score;
                        unit.Date = up.Date;
                        unit.IsPlayable = true;
                        unit.IsCompleted = true;
                    }
                    else
                    {
                        unit.Score = 0;
                        unit.Date = "";
                        // An unplayed unit opens if it starts a chapter, or follows a scored unit
                        // with no unplayed unit opened since, or follows an open listening unit.
                        // Opening it clears previousUnitScore, so only one unplayed unit opens
                        // after a scored one. Example: unit 2 scored 70, so unplayed unit 3 opens;
                        // unplayed unit 4 stays locked unless unit 3 is a listening unit.
                        if (unit.UnitOrder == 1 || previousUnitScore > 0 || IsLastUnitListeningCompleted)
                        {
                            unit.IsPlayable = true;
                            previousUnitScore = 0;
                        }
                        else
                        {
                            unit.IsPlayable = false;
                        }
                        // Only unplayed units update this flag. Units with saved rows leave it as
                        // it was.
                        if (unit.IsListening && unit.IsPlayable)
                        {
                            IsLastUnitListeningCompleted = true;
                        } else
                        {
                            IsLastUnitListeningCompleted = false;
                        }
                    }
                } else
                {
                    // Units outside the entitlement window are locked and shown without progress,
                    // even when a saved row exists for them.
                    unit.Score = 0;
                    unit.Date = "";
                    unit.IsPlayable = false;
                }
            }

            // Remembers the unit of the newest progress row for SetNextUnit and IsLastUnitPlayed.
            if (unitProgress.Count() > 0)
            {
                _lastUserProgressUnitId = unitProgress[0].UnitId;
            }
            unitProgress.Clear();

            bool isCourseFreeOrPaid = false;
            int currentCourseId = 0;
            // Ownership is recomputed only when CourseId changes from the previous chapter.
            // Chapters are listed by ChapterId, so each course's chapters are expected to sit next
            // to each other in that order.
            for (int i = 0; i < _chapterList.Count(); i++)
            {
                Chapter chapter = _chapterList[i];
                chapter.TotalOptionalUnits = GetCount(CountType.TotalOptionalUnitsForChapter, chapter.ChapterId);
                chapter.TotalMandatoryUnits = GetCount(CountType.TotalMandatoryUnitsForChapter, chapter.ChapterId);
                chapter.TotalMandatoryUnitsComplete = GetCount(CountType.TotalMandatoryUnitsCompletedForChapter, chapter.ChapterId);
                chapter.TotalOptionalUnitsCompleted = GetCount(CountType.TotalOptionalUnitsCompletedForChapter, chapter.ChapterId);
                // Completion counts mandatory units only, so a chapter with no mandatory units
                // counts as complete (0 equals 0). This pass only ever sets IsCompleted to true.
                if(chapter.TotalMandatoryUnits == chapter.TotalMandatoryUnitsComplete)
                {
                    chapter.IsCompleted = true;
                }
                if(currentCourseId != chapter.CourseId)
                {
                    currentCourseId = chapter.CourseId;
                    isCourseFreeOrPaid = IsCoursePaidOrFree(chapter.CourseId);
                }
                // An owned course opens every chapter. Otherwise, chapters up to the course's free
                // chapter count open as try-before-buy. Example: with 2 free chapters, chapter
                // orders 1 and 2 are try-before-buy and order 3 onward is locked.
                if (isCourseFreeOrPaid)
                {
                    chapter.IsPlayable = true;
                    chapter.IsTryBeforeBuy = false;
                }
                else if (chapter.ChapterOrder <= GetCount(CountType.DefaultChaptersPlayableCountForCourse, chapter.CourseId) && !isCourseFreeOrPaid)
                {
                    chapter.IsPlayable = true;
                    chapter.IsTryBeforeBuy = true;
                }
                else
                {
                    chapter.IsPlayable = false;
                    chapter.IsTryBeforeBuy = false;
                }
            }

            // Course flags mirror the chapter with ChapterOrder 1, so every course needs such a
            // chapter.
            foreach (Course course in _courseList)
            {
                course.TotalChapterCount = GetCount(CountType.TotalChaptersForCourse, course.CourseId);
                course.TotalChaptersCompleted = GetCount(CountType.TotalChaptersCompletedForCourse, course.CourseId);
                Chapter firstChapter = _chapterList.Where(c => c.CourseId == course.CourseId && c.ChapterOrder == 1).FirstOrDefault();
                course.IsPlayable = firstChapter.IsPlayable;
                course.IsTryBeforeBuy = firstChapter.IsTryBeforeBuy;
                var chapters = _chapterList.Where(c => c.CourseId == course.CourseId).ToList();
                // These three totals are added with += rather than assigned, so they build on
                // whatever values the Course objects already hold.
                for (int i = 0; i < chapters.Count(); i++)
                {
                    Chapter chapter = chapters[i];
                    course.TotalMandatoryUnitsCompleted += chapter.TotalMandatoryUnitsComplete;
                    course.TotalOptionalUnitsCompleted += chapter.TotalOptionalUnitsCompleted;
                    course.TotalMandatoryUnitsInCourse += chapter.TotalMandatoryUnits;
                }
            }
        }

        /// <summary>
        /// Applies purchases to the in-memory flags without reloading. With purchaseAll, every
        /// course whose CourseId is above 1 becomes playable and not try-before-buy, along with all
        /// its chapters and each chapter's first unit. Otherwise only the courses named by
        /// purchases marked IsUpdateCourse get that treatment, and the cached ownership flag for
        /// the selected course is refreshed. Units after the first are left to the progress rules.
        /// </summary>
        public static void UpdateCoursePurchasedContent(bool purchaseAll = false)
        {
            if (purchaseAll)
            {
                foreach (Course course in _courseList.Where(c => c.CourseId > 1).ToList())
                {
                    course.IsPlayable = true;
                    course.IsTryBeforeBuy = false;
                    foreach (Chapter chapter in _chapterList.Where(c => c.CourseId == course.CourseId).ToList())
                    {
                        chapter.IsTryBeforeBuy = false;
                        chapter.IsPlayable = true;
                        // Each chapter is expected to have a unit with UnitOrder 1.
                        _unitList.Where(u => u.ChapterId == chapter.ChapterId && u.UnitOrder == 1).FirstOrDefault().IsPlayable = true;
                    }
                }
            } else
            {
                foreach (LocalPurchase lp in _localPurchases)
                {
                    if (lp.IsUpdateCourse)
                    {
                        // The purchase's CourseId is expected to match a loaded course.
                        Course course = _courseList.Where(c => c.CourseId == lp.CourseId).FirstOrDefault();
                        course.IsPlayable = true;
                        course.IsTryBeforeBuy = false;
                        foreach (Chapter chapter in _chapterList.Where(c => c.CourseId == course.CourseId).ToList())
                        {
                            chapter.IsTryBeforeBuy = false;
                            chapter.IsPlayable = true;
                            _unitList.Where(u => u.ChapterId == chapter.ChapterId && u.UnitOrder == 1).FirstOrDefault().IsPlayable = true;
                        }
                    }

                }
                if (SelectedCourse != null && SelectedCourse.CourseId > 0)
                {
                    IsCurrentCoursePurchasedOrFree = IsCoursePaidOrFree(CourseId);
                }
            }
        }

        /// <summary>
        /// Loads the product list, reading the Google id column on Android and the Apple id column
        /// on iOS. Either column is aliased to ProductId, so LocalProduct has a single id field
        /// whichever store applies.
        /// </summary>
        public async static Task LoadProductContentFromDb()
        {
            var platform = DeviceInfo.Platform;
            string productIdField = "";
            if (platform == DevicePlatform.Android)
            {
                productIdField = "GoogleProductId";
            }
            else if (platform == DevicePlatform.iOS)
            {
                productIdField = "AppleProductId";
            }

            _productContent = await DatabaseManager.GetFromOpenDatabaseAsync<LocalProduct>(DataBaseType.CONTENT_DATA, "SELECT Id, " +
                "CourseId, OrderId, " + productIdField + " AS ProductId, IsActive, AssociatedProductId, Tag " +
                "FROM " + DatabaseManager.GetDbTableName(DbTable.PRODUCTS) + " ORDER BY OrderId;");
        }

        /// <summary>
        /// Awaits RestorePurchases(false) on a short-lived BillingViewModel and disposes it before
        /// reading the purchases table. The whole app then counts as bought if any purchase is
        /// tagged ALL, the build is the paid type, or the debug flag is set.
        /// </summary>
        public async static Task LoadLocalPurchasesFromDb()
        {
            BillingViewModel bv = new BillingViewModel();
            await bv.RestorePurchases(false);
            bv.Dispose();

            _localPurchases = await DatabaseManager.GetFromOpenDatabaseAsync<LocalPurchase>(DataBaseType.SAVE_DATA,
                "SELECT * FROM " + DatabaseManager.GetDbTableName(DbTable.PURCHASES) + " ORDER BY ProductId");
            if (_localPurchases.Where(p => p.Tag == "ALL").FirstOrDefault() != null ||
                MainConfig.PaidType == PaidTypeEnum.PAID || MainConfig.Debug.IsCompleteAppPurchasedDebug)
            {
                IsCompleteAppPurchased = true;
            }
            else
            {
                IsCompleteAppPurchased = false;
            }
        }
        /// <summary>
        /// Adds to the in-memory list only. Nothing is saved, and flags are not recomputed until
        /// UpdateCoursePurchasedContent or a reload. Always returns true.
        /// </summary>
        public static bool AddLocalPurchase(LocalPurchase p)
        {
            _localPurchases.Add(p);
            return true;
        }
        /// <summary>
        /// Returns the live list rather than a copy, so changes made by callers affect the
        /// ownership checks here.
        /// </summary>
        public static List<LocalPurchase> GetLocalPurchases()
        {
            return _localPurchases;
        }
        public static List<LocalProduct> GetProductContent()
        {
            return _productContent;
        }
        public static int GetLocalPurchasesCount()
        {
            return _localPurchases.Count();
        }

        /// <summary>
        /// Finds the course whose CourseOrder is exactly one higher, or null after the last course.
        /// GetNextCourse does the same lookup.
        /// </summary>
        public static Course GetNextCourseForCourseOrder(Course course)
        {
            return _courseList.Where(c => c.CourseOrder == course.CourseOrder + 1).FirstOrDefault();
        }

        /// <summary>
        /// With 0, returns the selected course, or a new empty Course when none is selected. With
        /// an id, returns the matching course or null.
        /// </summary>
        public static Course GetCourse(int courseId = 0)
        {
            if(courseId == 0)
            {
                if(SelectedCourse != null)
                {
                    return SelectedCourse;
                } else
                {
                    return new Course();
                }
                
            } else
            {
                return _courseList.Where(u => u.CourseId == courseId).FirstOrDefault();
            }
        }
        /// <summary>
        /// Builds the course list shown to the user. It starts with one ProgressStats row holding
        /// totals from GetCount, then adds one row per course in CourseOrder.
        /// </summary>
        public static List<CourseData> GetCourseRecyclerData()
        {
            List<CourseData> courseData = new List<CourseData>();
            AchievementStats achievementStats = new AchievementStats()
            {
                TotalAppTime = AppDataViewModel.GetTotalAppTimeToString(),
                TotalUnitsCompleted = GetCount(CountType.TotalUnitsCompleted).ToString(),
                ChaptersCompleted = GetCount(CountType.TotalChaptersCompleted).ToString(),
                ChallengesCompleted = GetCount(CountType.TotalChallengesCompleted).ToString()
            };
            courseData.Add(new CourseData()
            {
                AchievementStats = achievementStats,
                Datatype = Enums.CourseDataType.ProgressStats
            });
            foreach (Course course in _courseList)
            {
                courseData.Add(new CourseData()
                {
                    Course = course,
                    Datatype = Enums.CourseDataType.Course
                });
            }

            return courseData;
        }
        /// <summary>
        /// Checks run in this order. A full-app purchase returns true at once. Otherwise a purchase
        /// row for this course counts if its State is Free or Purchased, and only when the course
        /// has no row does an ALL-tagged purchase count. The debug bypass then forces false, but it
        /// cannot undo the early full-app return. Example: a course row with any other State gives
        /// false, even if an ALL purchase exists.
        /// </summary>
        private static bool IsCoursePaidOrFree(int courseId)
        {
            bool isPaid = false;
  
            if (IsCompleteAppPurchased)
            {
                return true;
            }
            // Only the first purchase row for this course is examined.
            LocalPurchase lp = _localPurchases.FirstOrDefault(b => b.CourseId == courseId);
            if (lp != null)
            {
                if (lp.State == FREE_CONTENT || lp.State == PURCHASED)
                {
                    isPaid = true;
                }
            }
            else if (lp == null)
            {
                if(_localPurchases.Where(p => p.Tag == "ALL").FirstOrDefault() != null)
                {
                    isPaid = true;
                }
            }

            if (MainConfig.Debug.IsBypassRestore)
            {
                isPaid = false;
            }

            return isPaid;
        }
        /// <summary>
        /// A course is complete when its completed mandatory units equal its mandatory units;
        /// optional units do not count. A courseId of 0 or less gives false.
        /// </summary>
        public static bool IsCourseComplete(int courseId = 0)
        {
            bool isComplete = false;
            if (courseId > 0)
            {
                Course course = _courseList.FirstOrDefault(c => c.CourseId == courseId);
                isComplete = course.TotalMandatoryUnitsCompleted == course.TotalMandatoryUnitsInCourse;
            }

            return isComplete;
        }
        /// <summary>
        /// True when every loaded course is complete. With no courses both sides are 0, so this
        /// also gives true.
        /// </summary>
        public static bool IsAppComplete()
        {
            return GetCount(CountType.CoursesCompleted) == _courseList.Count;
        }
        /// <summary>
        /// Single entry point for all counters, choosing a branch by type. The id argument is a
        /// course id or a chapter id depending on the type. Counts read the in-memory flags and
        /// totals set by UpdateContentPlayableAndProgress and UpdateCountersAndSetNextUnit, not the
        /// database. A type with no branch falls through to the final return and gives 0.
        /// </summary>
        public static int GetCount(CountType type, int id = 0)
        {
            int count = 0;

            // Course completion is judged through IsCourseComplete, that is, by mandatory unit
            // totals.
            if (type == CountType.CoursesCompleted)
            {
                foreach (Course course in _courseList)
                {
                    if(IsCourseComplete(course.CourseId))
                    {
                        count = count + 1;
                    }
                }
                return count;
            } 
            else if (type == CountType.Courses)
            {
                count = _courseList.Count;
                return count;
            }
            else if (type == CountType.TotalChaptersForCourse)
            {
                for (int i = 0; i < _chapterList.Count; i++)
                {
                    if (_chapterList[i].CourseId == id)
                    {
                        count = count + 1;
                    }
                }
                return count;
            } else if (type == CountType.TotalMandatoryUnitsCompleted)
            {
                for (int i = 0; i < _chapterList.Count; i++)
                {
                    count = count + _chapterList[i].TotalMandatoryUnitsComplete;
                }
                return count;
            } else if (type == CountType.TotalOptionalUnitsCompleted)
            {
                for (int i = 0; i < _chapterList.Count; i++)
                {
                    count = count + _chapterList[i].TotalOptionalUnitsCompleted;
                }
                return count;
            } else if (type == CountType.TotalUnitsCompleted) 
            {
                // Sums the course totals rather than the chapter totals, so it includes the
                // increments UpdateCountersAndSetNextUnit made on the selected course.
                foreach (Course course in _courseList)
                {
                    count = count + course.TotalMandatoryUnitsCompleted + course.TotalOptionalUnitsCompleted;
                }
                return count;
            }
            else if (type == CountType.TotalChallengesCompleted)
            {
                for (int i = 0; i < _chapterList.Count; i++)
                {
                    Chapter c = _chapterList[i];
                    if (c.IsChallenge && c.IsCompleted)
                    {
                        count++;
                    }
                }
                return count;
            }
            else if (type == CountType.TotalChaptersCompleted)
            {
                for (int i = 0; i < _chapterList.Count; i++)
                {
                    if (_chapterList[i].IsCompleted)
                    {
                        count = count + 1;
                    }
                }
                return count;
            }
            else if (type == CountType.TotalChaptersCompletedForCourse)
            {
                // Judges completion from the chapter's unit totals rather than from its
                // IsCompleted flag.
                for (int i = 0; i < _chapterList.Count; i++)
                {
                    Chapter c = _chapterList[i];
                    if (c.CourseId == id && c.TotalMandatoryUnitsComplete == c.TotalMandatoryUnits)
                    {
                        count++;
                    }
                }
                return count;
            } else if (type == CountType.TotalMandatoryUnitsCompletedForChapter)
            {
                for (int i = 0; i < _unitList.Count; i++)
                {
                    Unit u = _unitList[i];
                    if(u.ChapterId == id && u.IsCompleted && !u.IsOptional)
                    {
                        count++;
                    }
                }
                return count;
            } else if (type == CountType.TotalOptionalUnitsCompletedForChapter)
            {
                for (int i = 0; i < _unitList.Count; i++)
                {
                    Unit u = _unitList[i];
                    if (u.ChapterId == id && u.IsCompleted && u.IsOptional)
                    {
                        count++;
                    }
                }
                return count;
            }
            else if (type == CountType.TotalMandatoryUnitsForChapter)
            {
                for (int i = 0; i < _unitList.Count; i++)
                {
                    Unit u = _unitList[i];
                    if (u.ChapterId == id && !u.IsOptional)
                    {
                        count++;
                    }
                }
                return count;
            }
            else if (type == CountType.TotalOptionalUnitsForChapter)
            {
                for (int i = 0; i < _unitList.Count; i++)
                {
                    Unit u = _unitList[i];
                    if (u.ChapterId == id && u.IsOptional)
                    {
                        count++;
                    }
                }
                return count;
            }
            else if (type == CountType.TotalUnitsForChapter)
            {
                for (int i = 0; i < _unitList.Count; i++)
                {
                    if (_unitList[i].ChapterId == id)
                    {
                        count = count + 1;
                    }
                }
                return count;
            } else if (type == CountType.DefaultUnitsPlayableCountForCourse)
            {
                // These two branches return the course's free-window sizes directly instead of
                // counting anything.
                return _defaultUnlockedList.FirstOrDefault(b => b.CourseId == id).UnitsPlayable;
            } else if (type == CountType.DefaultChaptersPlayableCountForCourse)
            {
                return _defaultUnlockedList.FirstOrDefault(b => b.CourseId == id).ChaptersPlayable;
            }  

            return count;
        }
        public static Course GetNextCourse(Course course)
        {
            return _courseList.Where(c => c.CourseOrder == course.CourseOrder + 1).FirstOrDefault();
        }
        /// <summary>
        /// True when a course is selected and no course has the next CourseOrder. False when
        /// nothing is selected.
        /// </summary>
        public static bool IsCourseLastInApp()
        {
            if (SelectedCourse != null)
            {
                if (GetNextCourse(SelectedCourse) == null)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The app finishes only if exactly one course is still incomplete and finishing the unit
        /// would finish that selected course. That in turn needs exactly one chapter of the course
        /// left, with the selected chapter not yet complete, and the selected unit being the last
        /// in its chapter and not yet completed.
        /// </summary>
        public static bool FinishingCurrentUnitWouldFinishApp()
        {
            if ((GetCount(CountType.Courses) - GetCount(CountType.CoursesCompleted)) == 1 && FinishingCurrentUnitWouldFinishCourse())
            {
                return true;
            }
            return false;
        }
        public static bool FinishingCurrentUnitWouldFinishCourse()
        { 
            if (SelectedCourse != null && SelectedChapter != null)
            {
                if ((GetCount(CountType.TotalChaptersForCourse, SelectedCourse.CourseId)
                    - GetCount(CountType.TotalChaptersCompletedForCourse, SelectedCourse.CourseId)) == 1
                    && SelectedChapter.IsCompleted == false)
                {
                    return FinishingCurrentUnitWouldFinishChapter();
                }
            }
            return false;
        }
        /// <summary>
        /// Only position and state are checked: the selected unit must have no successor in its
        /// chapter and must not be completed.
        /// </summary>
        public static bool FinishingCurrentUnitWouldFinishChapter()
        {
            if (SelectedUnit != null)
            {
                if (IsUnitLastInCurrentChapter() && SelectedUnit.IsCompleted == false)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// With 0, returns the selected chapter, or ChapterId 1 when none is selected. With an id,
        /// returns the matching chapter or null.
        /// </summary>
        public static Chapter GetChapter(int chapterId = 0)
        {
            if (chapterId == 0)
            {
                if (SelectedChapter != null)
                {
                    return SelectedChapter;
                } else
                {
                    return _chapterList.Where(u => u.ChapterId == 1).FirstOrDefault();
                }
            } else
            {
                return _chapterList.Where(u => u.ChapterId == chapterId).FirstOrDefault();
            }
            
        }
        /// <summary>
        /// Selects the course, its chapter with ChapterOrder 1 and that chapter's unit with
        /// UnitOrder 1. The course needs a first chapter for the unit lookup to work.
        /// </summary>
        public static void SetCurrentCourseById(int courseId)
        {
            SelectedCourse = _courseList.Where(course => course.CourseId == courseId).FirstOrDefault();
            SelectedChapter = _chapterList.Where(chapter => chapter.CourseId == courseId && chapter.ChapterOrder == 1).FirstOrDefault();
            SelectedUnit = _unitList.Where(unit => unit.ChapterId == SelectedChapter.ChapterId && unit.UnitOrder == 1).FirstOrDefault();
        }
        /// <summary>
        /// Selects the given chapter, its course and its first unit. Always returns true.
        /// </summary>
        public static bool SetCurrentChapter(Chapter chapter)
        {
            SelectedCourse = _courseList.Where(course => course.CourseId == chapter.CourseId).FirstOrDefault();
            SelectedChapter = chapter;
            SelectedUnit = _unitList.Where(u => u.ChapterId == SelectedChapter.ChapterId && u.UnitOrder == 1).FirstOrDefault();
            
            return true;
        }
        /// <summary>
        /// Refreshes the cached ownership flag from the selected course before filtering, so a
        /// course must be selected even when courseId is passed. With 0, returns the chapters of
        /// the selected course.
        /// </summary>
        public static List<Chapter> GetChapterList(int courseId = 0)
        {
            IsCurrentCoursePurchasedOrFree = IsCoursePaidOrFree(CourseId);

            if (courseId == 0)
            {
                return _chapterList.Where(c => c.CourseId == CourseId).ToList();
            }
            else
            {
                return _chapterList.Where(c => c.CourseId == courseId).ToList();
            }
        }
        public static bool IsCurrentChapterComplete()
        {
            if (SelectedChapter != null && SelectedChapter.TotalMandatoryUnits == SelectedChapter.TotalMandatoryUnitsComplete)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Sets the unit but fills chapter and course only when they are null. An existing
        /// selection from another chapter is therefore left as it was.
        /// </summary>
        public static void SetCurrentUnit(Unit unit)
        {
            SelectedUnit = unit;
            if (SelectedChapter == null)
            {
                SelectedChapter = _chapterList.Where(c => c.ChapterId == unit.ChapterId).FirstOrDefault();
            }
            if (SelectedCourse == null)
            {
                SelectedCourse = _courseList.Where(c => c.CourseId == SelectedChapter.CourseId).FirstOrDefault();
            }
        }
        /// <summary>
        /// A unit is playable by entitlement when the full app is bought, or when its chapter order
        /// and unit order both fall within the course's free counts. Per-course purchases are not
        /// consulted here; UpdateCoursePurchasedContent opens those separately.
        /// </summary>
        private static bool IsUnitPlayable(Unit unit)
        {
            if (IsCompleteAppPurchased)
            {
                return true;
            }
            // GetChapter treats 0 as the selected chapter. UpdateContentPlayableAndProgress only
            // passes units whose ChapterId is above 0.
            Chapter chapter = GetChapter(unit.ChapterId);
            if (chapter.ChapterOrder <= GetCount(CountType.DefaultChaptersPlayableCountForCourse, chapter.CourseId) &&
                unit.UnitOrder <= GetCount(CountType.DefaultUnitsPlayableCountForCourse, chapter.CourseId))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// With 0, returns the units of the selected chapter.
        /// </summary>
        public static List<Unit> GetUnitListForChapter(int chapterId = 0)
        {
            List<Unit> units = new List<Unit>();
            if (chapterId == 0)
            {
                units = _unitList.Where(u => u.ChapterId == ChapterId).ToList(); ;
            } else
            {
                units = _unitList.Where(u => u.ChapterId == chapterId).ToList(); ;
            }

            return units;
        }
        /// <summary>
        /// With 0, returns the selected unit, or UnitId 1 when none is selected. With an id,
        /// returns the matching unit or null.
        /// </summary>
        public static Unit GetUnit(int unitId = 0)
        {
            if (unitId == 0)
            {
                if (SelectedUnit != null)
                {
                    return SelectedUnit;
                } else
                {
                    return _unitList.Where(x => x.UnitId == 1).FirstOrDefault();
                }
                 
            }
            else
            {
                return _unitList.Where(x => x.UnitId == unitId).FirstOrDefault();
            }
        }
        /// <summary>
        /// Returns null when unitOrder is the last in the chapter.
        /// </summary>
        public static Unit GetNextUnitInOrder(int chapterId, int unitOrder)
        {
            return _unitList.Where(x => x.ChapterId == chapterId && x.UnitOrder == unitOrder + 1).FirstOrDefault();
        }
        /// <summary>
        /// Records the selected unit as done and opens what follows. Counters rise only while the
        /// unit's Score is still 0, that is, on a first completion. It must therefore run before
        /// GetDataQueryListForProgress writes the new score, or that completion goes uncounted. The
        /// chapter is marked complete once its mandatory count is reached, adding one to the
        /// course's chapter count, and then the next unit is opened if it lies within the
        /// entitlement window.
        /// </summary>
        public static void UpdateCountersAndSetNextUnit()
        {
            if (SelectedUnit != null && SelectedChapter != null && SelectedCourse != null)
            {
                SelectedUnit.IsCompleted = true;
                if (SelectedUnit.Score == 0)
                {
                    if (SelectedUnit.IsOptional)
                    {
                        SelectedChapter.TotalOptionalUnitsCompleted++;
                        SelectedCourse.TotalOptionalUnitsCompleted++;
                    }
                    else
                    {
                        SelectedChapter.TotalMandatoryUnitsComplete++;
                        SelectedCourse.TotalMandatoryUnitsCompleted++;

                    }
                }
            }
            if (SelectedChapter != null && SelectedCourse != null)
            {
                if (SelectedChapter.IsCompleted == false &&
                    SelectedChapter.TotalMandatoryUnitsComplete == SelectedChapter.TotalMandatoryUnits)
                {
                    SelectedChapter.IsCompleted = true;
                    SelectedCourse.TotalChaptersCompleted++;
                }
            }

            // ChapterId and UnitOrder need a selected chapter and unit, even though the blocks
            // above allow them to be null.
            Unit nextUnit = GetNextUnitInOrder(ChapterId, UnitOrder);
            if (nextUnit != null && IsUnitPlayable(nextUnit))
            {
                nextUnit.IsPlayable = true;
                // A listening unit also opens the unit two places after the selection.
                if (nextUnit.IsListening)
                {
                    Unit nextNextUnit = _unitList.Where(x => x.ChapterId == ChapterId && x.UnitOrder == UnitOrder + 2).FirstOrDefault();
                    if (nextNextUnit != null)
                    {
                        nextNextUnit.IsPlayable = true;
                    }
                }
            }
        }
        /// <summary>
        /// Builds at most one query, and only when percent beats the selected unit's stored score,
        /// so lower or equal results are not saved. The comparison uses the selected unit, so
        /// unitId should be that unit. Example: stored 60 and percent 75 gives an UPDATE with args
        /// 75, date, unitId; percent 50 gives an empty list.
        /// </summary>
        public static List<DatabaseQuery> GetDataQueryListForProgress(int unitId, int percent)
        {
            List<DatabaseQuery> dataQueryList = new List<DatabaseQuery>();
            int currentUnitScore = 0;
            if (SelectedUnit != null)
            {
                currentUnitScore = SelectedUnit.Score;
            }
            if (percent > currentUnitScore)
            {
                string[] args;
                string date = Helpers.StringHelper.GetCurrentDateTimeAsString();
                StringBuilder sb;
                // A stored score of 0 is taken to mean no row exists yet, so an INSERT is built;
                // otherwise the row for UnitId is updated. The argument order follows each
                // statement's placeholders.
                if (currentUnitScore == 0)
                {
                    sb = new StringBuilder("INSERT INTO " + DatabaseManager.GetDbTableName(DbTable.PROGRESS) +
                        " ( UnitId, Score, Date ) VALUES( ?, ?, ? );");
                    args = new string[] { unitId.ToString(), percent.ToString(), date };
                }
                else
                {
                    sb = new StringBuilder("UPDATE " + DatabaseManager.GetDbTableName(DbTable.PROGRESS) +
                        " SET Score = ?, Date = ? WHERE UnitId = ?");
                    args = new string[] { percent.ToString(), date, unitId.ToString() };
                }

                DatabaseQuery dq = new DatabaseQuery()
                {
                    Query = sb.ToString(),
                    Args = args
                };
                dataQueryList.Add(dq);
                // The in-memory score, date and last unit change at once, before the queued query
                // runs.
                if (SelectedUnit != null)
                {
                    SelectedUnit.Score = percent;
                    SelectedUnit.Date = date;
                }

                _lastUserProgressUnitId = unitId;
            }
           
            return dataQueryList;
        }
        /// <summary>
        /// Builds one INSERT per supplied row, reusing the same SQL text each time. It does not
        /// check for rows that already exist.
        /// </summary>
        public static List<DatabaseQuery> GetDataQueryListForDataConversion(List<UnitProgress> unitProgress)
        {
            List<DatabaseQuery> dataQueryList = new List<DatabaseQuery>();
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO ");
            sb.Append(DatabaseManager.GetDbTableName(DbTable.PROGRESS));
            sb.Append(" ( UnitId, Score, Date ) VALUES( ?, ?, ? );");
            foreach (UnitProgress up in unitProgress)
            {
                DatabaseQuery dq = new DatabaseQuery() { Query = sb.ToString() };
                string[] args = new string[] { up.UnitId.ToString(), up.Score.ToString(), up.Date };
                dq.Args = args;
                dataQueryList.Add(dq);
            }

            return dataQueryList;
        }
        /// <summary>
        /// A paid build, or two or more local purchases, hides the button. The EEA and
        /// single-purchase branch only re-sets the default of true, so the button shows in every
        /// other case. The debug flag forces it on.
        /// </summary>
        public static bool IsShowGDPRButton()
        {
            bool result = true;
            bool IsInEEA = AppDataViewModel.GetBooleanSetting(AppOptionEnum.IsInEEA);
            if (MainConfig.PaidType == PaidTypeEnum.PAID || _localPurchases.Count > 1) //Don't display if no IAP or IAP has purchases in store
            {
                result = false;
            } else if (IsInEEA || _localPurchases.Count == 1)
            {
                result = true;
            }
                        
            if (MainConfig.Debug.IsTestGDPRInEEA)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Looks ahead without changing the selection. It tries the next unit in the chapter, then
        /// the first unit of the next chapter in the course, then the first unit of the first
        /// chapter of the next course. When no unit is selected, the new empty Unit created here is
        /// returned.
        /// </summary>
        public static Unit GetNextUnit()
        {
            Unit nextUnit = new Unit();
            if (SelectedUnit != null)
            {
                nextUnit = _unitList.Where(nu => nu.ChapterId == SelectedUnit.ChapterId && nu.UnitOrder == SelectedUnit.UnitOrder + 1).FirstOrDefault();
            }

            if (nextUnit == null)
            {
                Chapter nextChapter = new Chapter();
                if (SelectedChapter != null)
                {
                    nextChapter = _chapterList.Where(nc => nc.CourseId == CourseId && nc.ChapterOrder == SelectedChapter.ChapterOrder + 1).FirstOrDefault();
                }
                if (nextChapter != null)
                {
                    nextUnit = _unitList.Where(u => u.ChapterId == nextChapter.ChapterId && u.UnitOrder == 1).FirstOrDefault();
                }
                else
                {
                    Course nextCourse = new Course();
                    if (SelectedCourse != null)
                    {
                        nextCourse = _courseList.Where(c => c.CourseOrder == SelectedCourse.CourseOrder + 1).FirstOrDefault();
                    }
                    if (nextCourse != null)
                    {
                        nextChapter = _chapterList.Where(c => c.CourseId == nextCourse.CourseId && c.ChapterOrder == 1).FirstOrDefault();
                        nextUnit = _unitList.Where(u => u.ChapterId == nextChapter.ChapterId && u.UnitOrder == 1).FirstOrDefault();
                    }
                }
            }

            return nextUnit;
        }
        /// <summary>
        /// Moves the selection forward along the same path as GetNextUnit. With
        /// setFromLastUnitCompleted, it first jumps to the unit of the newest progress row and then
        /// advances past it. With no progress, it selects UnitId 1 and stops there without
        /// advancing. After the last course it wraps round to CourseId 1, ChapterId 1 and UnitId 1.
        /// </summary>
        public static void SetNextUnit(bool setFromLastUnitCompleted = false)
        {
            bool overrideAccess = false;
            if (setFromLastUnitCompleted)
            {
                if (_lastUserProgressUnitId == 0) //if none completed use first lesson of first chapter of first course
                {
                    SelectedUnit = GetUnit(1);
                    SelectedChapter = GetChapter(SelectedUnit.ChapterId);
                    SelectedCourse = GetCourse(SelectedChapter.CourseId);
                    overrideAccess = true;
                }
                else
                {
                    SelectedUnit = GetUnit(_lastUserProgressUnitId); //get last unit completed
                    SelectedChapter = GetChapter(SelectedUnit.ChapterId);
                    SelectedCourse = GetCourse(SelectedChapter.CourseId);
                }
            }

            if (overrideAccess == false)
            {
                Unit nextUnit = _unitList.Where(nu => nu.ChapterId == SelectedUnit?.ChapterId && nu.UnitOrder == SelectedUnit.UnitOrder + 1).FirstOrDefault();
                if (nextUnit != null) //get next unit in order
                {
                    SelectedUnit = nextUnit;
                    return;
                }
                else if (SelectedChapter != null) //get first unit from the next chapter
                {
                    // SelectedChapter becomes null when the course has no later chapter, which
                    // passes control on to the next-course step.
                    SelectedChapter = _chapterList.Where(nc => nc.CourseId == CourseId && nc.ChapterOrder == SelectedChapter.ChapterOrder + 1).FirstOrDefault();
                }

                if (SelectedChapter != null)
                {
                    SelectedUnit = _unitList.Where(u => u.ChapterId == SelectedChapter.ChapterId && u.UnitOrder == 1).FirstOrDefault();
                    return;
                }
                else if (SelectedCourse != null) //get the chapter from the next course
                {
                    // SelectedCourse becomes null after the last CourseOrder, which leads to the
                    // wrap-round below.
                    SelectedCourse = _courseList.Where(c => c.CourseOrder == SelectedCourse.CourseOrder + 1).FirstOrDefault();
                }

                if (SelectedCourse != null) //get the first unit of the first chapter of the next course
                {
                    SelectedChapter = _chapterList.Where(c => c.CourseId == SelectedCourse.CourseId && c.ChapterOrder == 1).FirstOrDefault();
                    SelectedUnit = _unitList.Where(u => u.ChapterId == SelectedChapter.ChapterId && u.UnitOrder == 1).FirstOrDefault();
                    return;
                }
                else //default to first unit if no more
                {

                    SelectedCourse = GetCourse(1);
                    SelectedChapter = GetChapter(1);
                    SelectedUnit = GetUnit(1);
                }
            }
        }
        /// <summary>
        /// True when no unit in the selected chapter has the next UnitOrder, so a gap in the order
        /// numbers also ends the chapter.
        /// </summary>
        public static bool IsUnitLastInCurrentChapter()
        {
            bool isLast = false;
            Unit nextUnit = _unitList.Where(nu => nu.ChapterId == ChapterId && nu.UnitOrder == UnitOrder + 1).FirstOrDefault();
            if (nextUnit == null)
            {
                isLast = true;
            }
            return isLast;
        }
        /// <summary>
        /// Last in the course means the unit is last in its chapter and the course has no chapter
        /// with the next ChapterOrder.
        /// </summary>
        public static bool IsUnitLastInCurrentCourse()
        {
            if (IsUnitLastInCurrentChapter())
            {
                Chapter nextChapter = new Chapter();
                if (SelectedChapter != null)
                {
                    nextChapter = _chapterList.Where(nc => nc.CourseId == CourseId && nc.ChapterOrder == SelectedChapter.ChapterOrder + 1).FirstOrDefault();
                }
                if (nextChapter == null)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the titles of all courses, sorted by CourseOrder.
        /// </summary>
        public static List<ProgressCompleteData> GetCompleteCourseTitles()
        {
            List<ProgressCompleteData> titles = new List<ProgressCompleteData>();
            foreach (Course course in _courseList.OrderBy(c => c.CourseOrder).ToList())
            {
                ProgressCompleteData data = new ProgressCompleteData() { Title = course.CourseTitle };
                titles.Add(data);
            }
            return titles;
        }
        /// <summary>
        /// Returns the chapter titles of the selected course, in list order.
        /// </summary>
        public static List<ProgressCompleteData> GetCompleteChapterTitles()
        {
            List<ProgressCompleteData> titles = new List<ProgressCompleteData>();
            foreach (Chapter chapter in _chapterList.Where(c => c.CourseId == CourseId).ToList())
            {
                ProgressCompleteData data = new ProgressCompleteData() { Title = chapter.ChapterTitle };
                titles.Add(data);
            }
            return titles;
        }
        /// <summary>
        /// Returns the unit titles of the selected chapter, each paired with its in-memory score.
        /// </summary>
        public static List<ProgressCompleteData> GetCompleteUnitTitlesAndScore()
        {
            List<ProgressCompleteData> titles = new List<ProgressCompleteData>();
            foreach (Unit unit in _unitList.Where(u => u.ChapterId == ChapterId).ToList())
            {
                ProgressCompleteData data = new ProgressCompleteData() { Title = unit.UnitTitle, Score = unit.Score };
                titles.Add(data);
            }
            return titles;
        }
        /// <summary>
        /// Returns an empty string when the needed selection is missing. Some branches test
        /// SelectedUnit and then read SelectedCourse or SelectedChapter, so they rely on all three
        /// being selected together. Chapter and unit titles pass through
        /// CleanEnglishDialectMarkers; course titles and the Trans titles are returned as stored.
        /// </summary>
        public static string GetTitle(TitleType type)
        {
            string title = "";
            if (type == TitleType.CurrentCourseTitle)
            {
                if (SelectedUnit != null)
                {
                    title = SelectedCourse.CourseTitle;
                }
                return title;
            } else if (type == TitleType.CurrentCourseTitleShort)
            {
                if (SelectedUnit != null)
                {
                    title = SelectedCourse.CourseTitleShort;
                }
                return title;
            }
            else if (type == TitleType.CurrentChapterTitle)
            {
                if (SelectedChapter != null)
                {
                    title = ContentHelper.CleanEnglishDialectMarkers(SelectedChapter.ChapterTitle);
                }
                return title;
            }
            else if (type == TitleType.CurrentChapterTitleWithNumber)
            {
                if (SelectedUnit != null)
                {
                    title = AddOrderNumberToTitle(ContentHelper.CleanEnglishDialectMarkers(SelectedChapter.ChapterTitle), SelectedChapter.ChapterOrder);
                }
                return title;
            } else if (type == TitleType.CurrentUnitTitle)
            {
                if (SelectedUnit != null)
                {
                    title = ContentHelper.CleanEnglishDialectMarkers(SelectedUnit.UnitTitle);
                }
                return title;
            }
            else if (type == TitleType.CurrentUnitTitleWithNumber)
            {
                if (SelectedUnit != null)
                {
                    title = AddOrderNumberToTitle(ContentHelper.CleanEnglishDialectMarkers(SelectedUnit.UnitTitle), SelectedUnit.UnitOrder);
                }
                return title;
            } else if (type == TitleType.CurrentChapterTitleTrans)
            {
                if (SelectedChapter != null)
                {
                    title = SelectedChapter.TitleTrans ?? "";
                }
                return title;
            } else if (type == TitleType.CurrentUnitTitleTrans)
            {
                if(SelectedUnit != null)
                {
                    title = SelectedUnit.TitleTrans ?? "";
                }
                return title;
            }
            
            //Get info on next unit
            if (type == TitleType.NextUnitTitle)
            {
                Unit nextUnit = GetNextUnit();
                // GetNextUnit can return null after the last course, and then the title stays empty.
                if (nextUnit != null)
                {
                    title = ContentHelper.CleanEnglishDialectMarkers(nextUnit.UnitTitle);
                }
                return title;
            } else if (type == TitleType.NextChapterTitle)
            {
                // Gives the chapter of the next unit, which stays the current chapter while units
                // remain in it.
                Unit nextUnit = GetNextUnit();
                string titleTemp = String.Empty;
                if (nextUnit == null)
                {
                    return titleTemp;
                }
                if(nextUnit.ChapterId != SelectedChapter.ChapterId)
                {
                    titleTemp = GetChapter(nextUnit.ChapterId).ChapterTitle;
                } else
                {
                    titleTemp = SelectedChapter.ChapterTitle;
                }
                
                title = ContentHelper.CleanEnglishDialectMarkers(titleTemp);
                return title;
            } else if (type == TitleType.NextCourseTitleShort && SelectedCourse != null)
            {
                Course nextCourse = _courseList.Where(c => c.CourseOrder == SelectedCourse.CourseOrder + 1).FirstOrDefault();
                if(nextCourse == null)
                {
                    title = String.Empty;
                } else
                {
                    title = nextCourse.CourseTitleShort;
                }
                
                return title;
            }
            return title;
        }
        /// <summary>
        /// Joins course id, chapter order, chapter key, unit order and unit key with underscores,
        /// then lowercases the result. The three numbers are padded through
        /// AddLeadingZeroesToString with width 2.
        /// </summary>
        public static string GetCurrentUnitCodeForAnalytics()
        {
            return (StringHelper.AddLeadingZeroesToString(SelectedChapter.CourseId, 2)
                + "_" + StringHelper.AddLeadingZeroesToString(SelectedChapter.ChapterOrder, 2)
                + "_" + SelectedChapter.ChapterKey + "_"
                + StringHelper.AddLeadingZeroesToString(UnitOrder, 2)
                + "_" + SelectedUnit?.UnitKey).ToLower();
        }
        /// <summary>
        /// Returns the first unit whose UnitKey matches, or null.
        /// </summary>
        public static Unit GetUnitForUnitKey(string key)
        {
            return _unitList.Where(u => u.UnitKey == key).FirstOrDefault();
        }
        /// <summary>
        /// Replays one saved progress row. It selects that row's unit, chapter and course, so
        /// GetDataQueryListForProgress compares against the right unit. It then queues the progress
        /// and achievement queries and executes the queued list.
        /// </summary>
        public async static Task<bool> SetUnitCompleteForDataConversion(UnitProgress up)
        {
            var unitId = up.UnitId;
            Unit unit = _unitList.Where(u => u.UnitId == unitId).FirstOrDefault();
            SelectedUnit = unit;
            SelectedChapter = _chapterList.Where(c => c.ChapterId == unit.ChapterId).FirstOrDefault();
            SelectedCourse = _courseList.Where(c => c.CourseId == SelectedChapter.CourseId).FirstOrDefault();

            AchievementsViewModel.GetNewAchievement(unitId, up.Score, 150, true);
            DatabaseManager.AddDatabaseQueriesToList(MenuManager.GetDataQueryListForProgress(unitId, up.Score));
            DatabaseManager.AddDatabaseQueriesToList(AchievementsViewModel.GetDataQueryForAchievements(false));
            
            return await DatabaseManager.ExecuteAsyncDatabaseQueryList();
        } 
        /// <summary>
        /// Marks a unit done at a fixed score of 75 through the same path.
        /// GetDataQueryListForProgress only saves higher scores, so a unit already at 75 or above
        /// produces no progress query.
        /// </summary>
        public async static Task<bool> SetUnitCompleteTests(int unitId)
        {
            Unit unit = _unitList.Where(u => u.UnitId == unitId).FirstOrDefault();
            SelectedUnit = unit;
            SelectedChapter = _chapterList.Where(c => c.ChapterId == unit.ChapterId).FirstOrDefault();
            SelectedCourse = _courseList.Where(c => c.CourseId == SelectedChapter.CourseId).FirstOrDefault();

            AchievementsViewModel.GetNewAchievement(unitId, 75, 150, false);
            DatabaseManager.AddDatabaseQueriesToList(MenuManager.GetDataQueryListForProgress(unitId, 75));
            DatabaseManager.AddDatabaseQueriesToList(AchievementsViewModel.GetDataQueryForAchievements(false));

            return await DatabaseManager.ExecuteAsyncDatabaseQueryList();
            
        }
        /// <summary>
        /// Runs one unit at a time, awaiting each, because every call replaces the shared
        /// selection.
        /// </summary>
        public async static Task<bool> SetUnitsCompletedTests(int[] units)
        {
            foreach (int unit in units)
            {
                await SetUnitCompleteTests(unit);
            }
            return true;
        }
        public async static Task<bool> SetChaptersCompleteTests(int[] chapters)
        {
            foreach (int chapter in chapters)
            {
                await SetChapterCompleteTests(chapter);
            }
            return true;
        }
        /// <summary>
        /// Completes every unit of the chapter in list order, optional units included.
        /// </summary>
        public async static Task<bool> SetChapterCompleteTests(int chapterId)
        {
            var units = _unitList.Where(u => u.ChapterId == chapterId);
            foreach (Unit unit in units)
            {
                await SetUnitCompleteTests(unit.UnitId);
            }
            return true;
        }
        /// <summary>
        /// Puts the order number, padded to width 2 by AddLeadingZeroesToString, then a dot and a
        /// space, in front of the title.
        /// </summary>
        public static string AddOrderNumberToTitle(string title, int order)
        {
            string newTitle = Helpers.StringHelper.AddLeadingZeroesToString(order, 2) + ". " + title;
            return newTitle;
        }

        /// <summary>
        /// Chooses what GetCount counts. TotalUnits has no branch there, so it yields 0.
        /// </summary>
        public enum CountType
        {
            Courses,
            CoursesCompleted,
            TotalUnitsCompleted,
            TotalUnits,
            TotalUnitsForChapter,
            TotalChaptersCompletedForCourse,
            TotalChaptersForCourse,
            TotalChaptersCompleted,
            TotalMandatoryUnitsCompleted,
            TotalMandatoryUnitsCompletedForChapter,
            TotalMandatoryUnitsForChapter,
            TotalOptionalUnitsCompletedForChapter,
            TotalChallengesCompleted,
            TotalOptionalUnitsCompleted,
            TotalOptionalUnitsForChapter,
            DefaultUnitsPlayableCountForCourse,
            DefaultChaptersPlayableCountForCourse
        }

        /// <summary>
        /// Chooses what GetTitle returns. The Next kinds look ahead through GetNextUnit or the next
        /// CourseOrder without changing the selection.
        /// </summary>
        public enum TitleType
        {
            CurrentCourseTitle,
            CurrentCourseTitleShort,
            CurrentChapterTitle,
            CurrentChapterTitleWithNumber,
            CurrentUnitTitle,
            CurrentUnitTitleWithNumber,
            CurrentChapterTitleTrans,
            CurrentUnitTitleTrans,
            NextUnitTitle,
            NextChapterTitle,
            NextCourseTitleShort
        }
    }
}
