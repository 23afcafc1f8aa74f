using DraneRex.Shared.ContentData;
using SQLite;

namespace DraneRex.Shared.Models
{
    /// <summary>
    /// Menu-level view of a UNITS row; the game reads the same table as ContentData.UnitData.
    /// </summary>
    [Table("UNITS")]
    public class Unit
    {
        /// <summary>
        /// Avoid repeating the curly bit translation every heartbeat
        /// </summary>
        private string _titleTrans;

        public int ChapterId { get; set; }
        [PrimaryKey]
        public int UnitId { get; set; }
        public string UnitKey { get; set; }
        public int UnitOrder { get; set; }
        public string UnitTitle { get; set; }
        public string TitleTransKeys { get; set; }
        public bool IsListening { get; set; }
        public bool IsChallenge { get; set; }
        public bool IsOptional { get; set; }

        /// <summary>
        /// Best saved score in percent; 0 means not yet completed.
        /// </summary>
        [Ignore]
        public int Score { get; set; }
        [Ignore]
        public string Date { get; set; }
        [Ignore]
        public bool IsPlayable { get; set; }
        [Ignore]
        public bool IsCompleted { get; set; }

        [Ignore]
        public string TitleTrans
        {
            get
            {
                if (_titleTrans == null && TranslationsManager.SupportsMenuTranslations)
                {
                    _titleTrans = TranslationsManager.DoTranslationsInString(TitleTransKeys);
                }

                return _titleTrans;
            }
        }
    }
}
