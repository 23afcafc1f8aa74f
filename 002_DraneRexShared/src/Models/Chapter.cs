/*
 * Maps CHAPTERS rows and adds in-memory fields, marked [Ignore], that other code fills with unit
 * counts and play state. Progress turns those counts into a percentage and sets IsCompleted as a
 * side effect. TitleTrans builds a translated title once and keeps it.
 */
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.ViewModels;
using SQLite;


namespace DraneRex.Shared.Models
{
    [Table("CHAPTERS")]
    public class Chapter
    {
        /// <summary>
        /// Avoid repeating the curly bit translation every heartbeat
        /// </summary>
        private string _titleTrans;

        public int CourseId { get; set; }
        [PrimaryKey]
        public int ChapterId { get; set; }
        public int ChapterOrder { get; set; }
        public string ChapterKey { get; set; }
        public string ChapterTitle { get; set; }
        public string TitleTransKeys { get; set; }
        public string ChapterSubtitle { get; set; }
        public bool IsChallenge { get; set; }

        [Ignore]
        public bool IsCompleted { get; set; }

        [Ignore]
        public int Progress
        {
            get
            {
                int progress = 0;

                // Example: 3 of 12 mandatory units gives (3/12)*100 = 25. Totals of 0 and 0 skip
                // this branch, so a chapter with no mandatory units reads as 100 and complete.
                if (TotalMandatoryUnitsComplete < TotalMandatoryUnits)
                {
                    float a = TotalMandatoryUnitsComplete;
                    progress = (int)((a / TotalMandatoryUnits) * 100);

                    // Keeps any started chapter off 0: 1 of 200 gives 0.5, which truncates to 0
                    // and is shown as 2 instead.
                    if (a > 0 && progress == 0)
                    {
                        progress = 2;
                    }

                    // Reading Progress is what updates IsCompleted, so the flag reflects the
                    // counts at the last read unless it is set elsewhere.
                    IsCompleted = false;
                }
                else
                {
                    progress = 100;
                    IsCompleted = true;
                }

                return progress;
            }
        }

        [Ignore]
        public bool IsPlayable { get; set; }
        [Ignore]
        public bool IsTryBeforeBuy { get; set; }

        [Ignore]
        public int TotalMandatoryUnits { get; set; }
        [Ignore]
        public int TotalMandatoryUnitsComplete { get; set; }
        [Ignore]
        public int TotalOptionalUnits { get; set; }
        [Ignore]
        public int TotalOptionalUnitsCompleted { get; set; }

        [Ignore]
        public string TitleTrans
        {
            get
            {
                // The result is cached only once it is non-null. While menu translations are
                // unsupported, every read returns null and tries again. Once a title is cached, it
                // is kept for the object's life.
                if (_titleTrans == null && TranslationsManager.SupportsMenuTranslations)
                {
                    _titleTrans = TranslationsManager.DoTranslationsInString(TitleTransKeys);
                }

                return _titleTrans;
            }
        }
    }
}
