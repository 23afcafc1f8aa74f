/*
 * Maps rows of the ACHIEVEMENTS table to Achievement objects through the SQLite attributes, and
 * wraps one row with summary stats in AchievementData. IsCourseComplete is marked [Ignore], so it
 * lives only in memory and is never written to the table.
 */
#region

using SQLite;

#endregion

namespace DraneRex.Shared.Models
{
    [Table("ACHIEVEMENTS")]
    public class Achievement
    {
        [PrimaryKey] public int Id { get; set; }
        public int PriorityOrder { get; set; }
        public string Title { get; set; }
        public string ImageFilename { get; set; }
        public string AwardCondition { get; set; }
        public int AwardValue { get; set; }
        public int CourseId { get; set; }
        public bool IsShowAward { get; set; }
        public bool IsShowReviewDialogue { get; set; }
        public string FirebaseValue { get; set; }
        [Ignore] public bool IsCourseComplete { get; set; }
        public bool IsAwarded { get; set; }
        public string Date { get; set; }
    }

    /// <summary>
    /// Tags one achievement row and its stats with an integer DataType; the values are assigned by
    /// whatever code builds it.
    /// </summary>
    public class AchievementData
    {
        public int DataType { get; set; }
        public Achievement Row { get; set; }
        public AchievementStats Stats { get; set; }
    }
}
