namespace DraneRex.Shared.Data
{
    /// <summary>
    /// A setting read from the old JSON user data. Both stay null until read, so a pair is applied
    /// only once both are known.
    /// </summary>
    public class UserData
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
