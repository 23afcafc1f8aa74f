/*
 * Holds SQL text with its arguments; Args starts as two empty strings.
 */
namespace DraneRex.Shared.Models
{
    public class DatabaseQuery 
    {
        public string Query { get; set; } = "";
        public string[] Args { get; set; } = { "", "" };
    }
}
