namespace DraneRex.Shared.ViewModels
{
    /// <summary>
    /// NOTE: Always save the enum value, NEVER the name -> can be translated with multi languages
    /// </summary>
    public enum EnglishDialect
    {
        /// <summary>
        /// US is 0, GB is 1 and UNKNOWN is 2; these are the numbers to save.
        /// </summary>
        US,
        GB,
        UNKNOWN
    }
}
