/*
 * Holds one generated grammar question: the sentence as spoken and as written, a copy with the
 * answer marked, and parallel spoken and written phrase arrays. The first countCorrectPhrases
 * array entries are correct phrases and the next countFalseOptions are false ones.
 * CorrectOptionIndex picks the target phrase from the combined array. IndexInBatch 0 marks the
 * first sentence of a batch, which the grammar loader's duplicate checks rely on.
 */
using DraneRex.Shared.Models;

namespace DraneRex.Shared.ContentData
{
    public class QuestionModelGrammar
    {
        public int CorrectOptionIndex;
        /// <summary>
        /// RemoveDupicates treats zero as the start of a batch and any other value as a member of
        /// the batch before it.
        /// </summary>
        public int IndexInBatch;
        public int CountOfBatch;
        public int UnitId;

        public ConversationLineType ConversationLine;

        private History _sentenceHistoryObject;

        private string _spokenTextValue;
        private string _writtenTextValue;
        private string _writtenTextValueWithAnswerMarked;

        private string[] _spokenPhrases;
        private string[] _writtenPhrases;

        private int _countCorrectPhrases;
        private int _countFalseOptions;

        public QuestionModelGrammar(int unitId, int indexInBatch, int countOfBatch, int correctOptionIndex, ConversationLineType conversationLine, int countCorrectPhrases, int countFalseOptions, string[] spokenPhrases, string[] writtenPhrases, History sentenceHistoryObject, string spokenTextValue, string writtenTextValue, string writtenTextValueWithAnswerMarked)
        {
            UnitId = unitId;
            IndexInBatch = indexInBatch;
            CountOfBatch = countOfBatch;
            UnitId = unitId;
            CorrectOptionIndex = correctOptionIndex;
            ConversationLine = conversationLine;

            _countCorrectPhrases = countCorrectPhrases;
            _countFalseOptions = countFalseOptions;

            _spokenPhrases = spokenPhrases;
            _writtenPhrases = writtenPhrases;

            _sentenceHistoryObject = sentenceHistoryObject;

            _spokenTextValue = spokenTextValue;
            _writtenTextValue = writtenTextValue;
            _writtenTextValueWithAnswerMarked = writtenTextValueWithAnswerMarked;
        }
        public int CountFalsePhrases { get => _countFalseOptions; }
        public int CountCorrectPhrases { get => _countCorrectPhrases; }
        /// <summary>
        /// The combined length of the correct and false ranges in the phrase arrays.
        /// </summary>
        public int CountAllPhrases { get => _countFalseOptions + _countCorrectPhrases; }

        public string CorrectPhraseAsWrittenAt(int index) { return _writtenPhrases[index]; }
        public string CorrectPhraseAsPronouncedAt(int index) { return _spokenPhrases[index]; }
        /// <summary>
        /// False phrases follow the correct ones, so with 2 correct phrases, false index 1 reads
        /// array entry 3.
        /// </summary>
        public string FalsePhraseAsWrittenAt(int index) { return _writtenPhrases[index + _countCorrectPhrases]; }
        public string FalsePhraseAsPronouncedAt(int index) { return _spokenPhrases[index + _countCorrectPhrases]; }
        /// <summary>
        /// Indexes the combined array directly, with correct entries first.
        /// </summary>
        public string FalseOrCorrectPhraseAsWrittenAt(int index) { return _writtenPhrases[index]; }
        public string FalseOrCorrectPhraseAsPronouncedAt(int index) { return _spokenPhrases[index]; }
        /// <summary>
        /// CorrectOptionIndex indexes the whole array. RemoveDupicates compares questions by this
        /// value.
        /// </summary>
        public string TargetPhraseAsWritten() { return _writtenPhrases[CorrectOptionIndex]; }
        public string TargetPhraseAsPronounced() { return _spokenPhrases[CorrectOptionIndex]; }

        public string WrittenTextValueWithAnswerMarked { get => _writtenTextValueWithAnswerMarked; }
        public string SpokenTextValue { get => _spokenTextValue; }
        public string WrittenTextValue { get => _writtenTextValue; }

        public History SentenceHistoryObject { get => _sentenceHistoryObject; }
    }
}
