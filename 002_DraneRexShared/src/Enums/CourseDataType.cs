namespace DraneRex.Shared.Enums
{
    /// <summary>
    /// Values of CourseData.Datatype: the stats row or a course row of the course list.
    /// </summary>
    public static class CourseDataType
    {
        public const int ProgressStats = 0;
        public const int Course = 1;
    }
}
