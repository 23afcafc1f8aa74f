/*
 * Holds one raw sentence row as plain strings, covering phrase linking, unit, verb, tense key and
 * category, open and closed phrase codes, an adverb flag and the data item.
 */
namespace DraneRex.Shared.ContentData
{
    public class RawSentenceData
    {
        public string PhraseLinking { get; set; }
        public string Unit { get; set; }
        public string Verb { get; set; }
        public string TenseKey { get; set; }
        public string PhraseCodesOpen { get; set; }
        public string PhraseCodesClosed { get; set; }
        public string TenseCategory { get; set; }
        public string HasAdverbs { get; set; }
        public string DataItem { get; set; }
    }
}
