namespace DraneRex.Shared.Models
{
    /// <summary>
    /// Single-column row type used to read country codes.
    /// </summary>
    class CountriesUsingEnUS
    {
        public string Country{get;set;}
    }
}
