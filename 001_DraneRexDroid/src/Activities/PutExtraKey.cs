/*
 * Keys whose names, via ToString, label values that activities pass to each other in intents.
 */
namespace DraneRex.Droid.Activities
{
    internal enum PutExtraKey
    {
        IAB_VIA ,
        NAVIGATE_TO_NEXT_ACTIVITY,
        NAVIGATE_TO_PREVIOUS_ACTIVITY,
        COURSE_ID,
        CHAPTER_ID,
        UNIT_ID,
        REFRESH,
        REFRESH_FROM_DB
    }
}
