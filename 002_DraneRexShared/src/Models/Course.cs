/*
 * Maps COURSES rows and adds [Ignore] fields for chapter and unit counts and play state that other
 * code fills in. Progress derives a percentage from the mandatory unit counts, and TitleTrans
 * builds the translated title on its first successful read and caches it.
 */
using System;
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using SQLite;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Shared.Models
{
    [Table("COURSES")]
    public class Course
    {
        /// <summary>
        /// Avoid repeating the curly bit translation every heartbeat
        /// </summary>
        private string _titleTrans;

        [PrimaryKey]
        public int CourseId { get; set; }
        public int CourseOrder { get; set; }
        public string CourseTitle { get; set; }
        public string CourseTitleShort { get; set; }
        public string TitleTransKeys { get; set; }

        [Ignore]
        public int Progress
        {
            get
            {
                int progress = 0;
                // Example: 10 of 40 mandatory units gives (10/40)*100 = 25. The cast truncates, so
                // 1 of 3 gives 33. Unlike Chapter, no completion flag is set here.
                float a = TotalMandatoryUnitsCompleted;
                int b = TotalMandatoryUnitsInCourse;
                // With zero mandatory units the float division would yield NaN or infinity, which
                // converts to an undefined int value, so progress stays 0 then.
                if (b != 0)
                {
                    progress = (int)((a / b) * 100);
                }

                // Any progress at all shows at least 2: 1 of 300 truncates to 0 and becomes 2. The
                // same happens when the completed count is nonzero but the total is zero.
                if (a > 0 && progress == 0)
                {
                    progress = 2;
                }


                return progress;
            }
        }

        [Ignore]
        public int TotalChapterCount { get; set; }
        [Ignore]
        public int TotalChaptersCompleted { get; set; }
        [Ignore]
        public int TotalMandatoryUnitsInCourse { get; set; }
        [Ignore]
        public int TotalMandatoryUnitsCompleted { get; set; }
        [Ignore]
        public int TotalOptionalUnitsInCourse { get; set; }
        [Ignore]
        public int TotalOptionalUnitsCompleted { get; set; }
        [Ignore]
        public bool IsPlayable { get; set; }
        [Ignore]
        public bool IsTryBeforeBuy { get; set; }


        [Ignore]
        public string TitleTrans
        {
            get
            {
                // The value is cached only once it is non-null, so while menu translations are
                // unsupported each read returns null and tries again.
                if (_titleTrans == null && TranslationsManager.SupportsMenuTranslations)
                {
                    _titleTrans = TranslationsManager.DoTranslationsInString(TitleTransKeys);
                }

                return _titleTrans;
            }
        }
    }
}
