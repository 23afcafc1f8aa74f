/*
 * Key-value row of the APP_DATA table; all three strings start as empty strings on a new instance.
 */
using System;
using SQLite;

namespace DraneRex.Shared.Models
{
    [Table("APP_DATA")]
    public class AppData
    {
        [PrimaryKey] public String Key { get; set; } = "";
        public String Value { get; set; } = "";
        public String Type { get; set; } = "";
    }
}
