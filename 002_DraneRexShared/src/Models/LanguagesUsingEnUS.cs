/*
 * Public holder for a single language string, with no table mapping.
 */
namespace DraneRex.Shared.Models
{
    public class LanguagesUsingEnUS
    {
        public string Language{get;set;}
    }
}
