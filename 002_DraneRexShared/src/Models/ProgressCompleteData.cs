namespace DraneRex.Shared.Models
{
    /// <summary>
    /// One course, chapter or unit row of the results screen list.
    /// </summary>
    public class ProgressCompleteData
    {
        public string Title { get; set; }
        public int Score { get; set; }
    }
}
