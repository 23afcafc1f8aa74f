using SQLite;

namespace DraneRex.Shared.ContentData
{
    /// <summary>
    /// A translation key with one column per language of TranslationsManager.SupportedLanguages;
    /// only the column of the current language is selected.
    /// </summary>
    [Table("MENU_GRAMMAR_TRANS")]
    public class MenuGrammarTrans
    {
        public int Id { get; set; }
        /// <summary>
        /// Lower case.
        /// </summary>
        public string Key { get; set; }
        public string DE { get; set; }
        public string RU { get; set; }
        public string UK { get; set; }

        /// <summary>
        /// Empty for a code that has no column or a key with no translation.
        /// </summary>
        public string GetTranslation(string languageCode)
        {
            switch (languageCode)
            {
                case "DE": return DE ?? string.Empty;
                case "RU": return RU ?? string.Empty;
                case "UK": return UK ?? string.Empty;
                default: return string.Empty;
            }
        }
    }
}
