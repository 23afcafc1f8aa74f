namespace DraneRex.Shared.Interfaces
{
    /// <summary>
    /// The platform objects, set by the platform project before loading starts.
    /// </summary>
    public static class ThisDevice
    {
        public static IResourceHelper ResourceHelper { get; set; }
        public static IScreen Screen { get; set; }
        /// <summary>
        /// Older devices skip the costlier effects, such as the first card group growing in.
        /// </summary>
        public static bool IsLowSpec { get; set; }
        public static bool IsHighSpec => !IsLowSpec;
    }
}
