/*
 * Four completion sub-pages, ordered from unit, through chapter and course, up to the whole app.
 */
using DraneRex.Shared.Config;
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Helpers;
using DraneRex.Shared.Interfaces;
using DraneRex.Shared.Models;

namespace DraneRex.Shared.ViewModels
{
    public enum CurrentProgressCompleteSubPage
    {
        UNIT_COMPLETE,
        CHAPTER_COMPLETE,
        COURSE_COMPLETE,
        APP_COMPLETE
    }
}
