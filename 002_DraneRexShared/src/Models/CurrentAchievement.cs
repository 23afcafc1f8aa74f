/*
 * Maps only the Id and Date columns of the same ACHIEVEMENTS table that Achievement uses, giving a
 * narrower view of those rows.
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
    [Table("ACHIEVEMENTS")]
    public class CurrentAchievement
    {
        [PrimaryKey] public int Id { get; set; }

        public string Date { get; set; }
    }
}
