/*
 * Wraps one Course and its AchievementStats under an integer Datatype tag.
 */
namespace DraneRex.Shared.Models
{
    public class CourseData
    {
        public int Datatype {get;set;}
        public Course Course {get;set;}
        public AchievementStats AchievementStats {get;set;}
    }
}
