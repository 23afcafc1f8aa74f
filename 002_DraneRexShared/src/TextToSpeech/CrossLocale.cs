/*
 * Holds a language and country pair whose ToString gives a tag such as "en-GB", or just "en" when
 * Country is blank.
 */
namespace DraneRex.Shared.TextToSpeech
{
    public struct CrossLocale
    {
        /// Language code ISO 639-1.
        public string Language { get; set; }
        /// Country code ISO 3166-1.
        public string Country { get; set; }
        public string DisplayName { get; set; }

        public override string ToString() =>
            $"{Language}{(string.IsNullOrWhiteSpace(Country) ? string.Empty : $"-{Country}")}";
    }
}
