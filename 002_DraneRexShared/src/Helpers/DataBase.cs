/*
 * Two enums name the database kinds and the database tables; explicit values fix every member's
 * integer, for example UNITS stays 10.
 */
using DraneRex.Shared.ContentData;
using DraneRex.Shared.Models;
using SQLite;

namespace DraneRex.Shared.Helpers
{
    public enum DataBaseType
    {
        CONTENT_DATA = 0,
        SAVE_DATA = 1
    }

    public enum DbTable
    {
        ACHIEVEMENTS = 0,
        APP_DATA = 1,
        HISTORY = 2,
        PROGRESS = 3,
        PURCHASES = 4,
        REWARDS = 5,
        CHAPTERS = 6,
        COURSES = 7,
        DEFAULT_UNLOCKED = 8,
        PRODUCTS = 9,
        UNITS = 10
    }
}
