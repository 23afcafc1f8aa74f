namespace DraneRex.Shared.Animations
{
    /// <summary>
    /// Names of the star images, used through ToString().
    /// </summary>
    public enum StarsNameEnum
    {
        star_whole,
        star_half,
        star_blank
    }
}
