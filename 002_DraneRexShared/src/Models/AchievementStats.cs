/*
 * Holds four achievement statistics, each kept as a string rather than a number.
 */
namespace DraneRex.Shared.Models
{
    public class AchievementStats
    {
        public string TotalAppTime { get; set; }
        public string TotalUnitsCompleted { get; set; }
        public string ChaptersCompleted { get; set; }
        public string ChallengesCompleted { get; set; }
    }
}
