/*
 * Maps DEFAULT_UNLOCKED rows, one per CourseId key, giving a course key with counts of playable
 * chapters and units; visible only inside this assembly.
 */
#region

using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.ViewModels;
using SQLite;

#endregion

namespace DraneRex.Shared.Models
{
    [Table("DEFAULT_UNLOCKED")]
    internal class DefaultUnlocked
    {
        [PrimaryKey] public int CourseId { get; set; }

        public string CourseKey { get; set; }

        public int ChaptersPlayable { get; set; }

        public int UnitsPlayable { get; set; }
    }
}
