namespace DraneRex.Shared.Data
{
    /// <summary>
    /// A unit result read from the old JSON progress files, kept as the strings read.
    /// </summary>
    public class UserProgress
    {
        public string Date { get; set; }
        public string Score { get; set; }
    }
}
