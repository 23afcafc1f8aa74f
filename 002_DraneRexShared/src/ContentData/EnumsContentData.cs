using System.Collections.Generic;

namespace DraneRex.Shared.ContentData
{
    /// <summary>
    /// Determines what type of data the managers deals with.
    /// </summary>
    public enum GameFamilyType
    {
        /// <summary>
        /// The two gameplay families: building grammar sentences and matching words.
        /// </summary>
        GRAMMAR_SENTENCE,
        WORD_MATCH
    }

    /// <summary>
    /// Kinds of box a tutorial page is built from.
    /// </summary>
    public enum TutorialBoxType
    {
        TEXT,
        CONTEXT_BOX,
        GRAMMAR_BOX,
        EXAMPLES_BOX,
        TIPS_BOX,
        PARA_BOX,
        LIST_BOX,
        SUMMARY_BOX,
        LEGEND_BOX,
        HINTS_BOX,

        ATTN,
        ATTN_DARK,
        QUESTION,
        ITALIC_IND,
        RESULT_IND,
        EXAMPLES_GREEN,
        BUTTON,
        /// <summary>
        /// Boxes of this type are not shown.
        /// </summary>
        MISSING
    }

    /// <summary>
    /// Paragraph styles inside tutorial boxes.
    /// </summary>
    public enum TutorialParagraphStyle
    {
        T_TITLE,
        T_DATA,
        H1,
        H2,
        P,
        LIST_ITEM,
    }

    /// <summary>
    /// Conversation shapes, read as a sequence of line types: QA is question then answer, SSSS is
    /// four statements.
    /// </summary>
    public enum Conversation
    {
        QA,
        QAQA,
        S,
        SS,
        SSSS
    }

    /// <summary>
    /// Line types used in the Conversation shapes.
    /// </summary>
    public enum ConversationLineType
    {
        NONE,
        Q,
        A,
        S
    }

    public enum PartOfSpeech
    {
        PRONOUN,
        NOUN,
        VERB,
        ADJECTIVE,
        PREPOSITION,
        ADVERB
    }

    /// <summary>
    /// Inline formatting markers for tutorial text: titles, bullets, translation rows, symbols and
    /// colour highlights.
    /// </summary>
    public enum SpanType
    {
        TITLE_STUDY,
        TITLE_LEGEND,
        TITLE_WARNING,

        SPACE,

        BULLET,
        BULLET_EX,

        BULLET_A,
        BULLET_B,

        TRANS_ROW,
        TRANS_ROW_INDENT,
        TRANS_LIST,

        SYMBOL_US,
        SYMBOL_GB,
        SYMBOL_TICK,
        SYMBOL_CROSS,
        SYMBOL_POS,
        SYMBOL_NEG,
        SYMBOL_QUESTION,
        SYMBOL_ARROW,

        COLOR_TARGET,
        COLOR_TARGET_2,
        COLOR_INCORRECT,
        COLOR_EX_1,
        COLOR_EX_2,
        COLOR_EX_3,
        COLOR_EX_4,

        BULLET_INDENT,
        TABLE_LIST_HEADER,
        BOLD,

        /// <summary>
        /// A gap whose width is the dimension resource id in TextSpan.SpanInfoInt.
        /// </summary>
        BLANK,
        MASK
    }

    /// <summary>
    /// Defines the data interface for classes that store question data and return a question model for the UI
    /// </summary>
    public interface IQuestionManager
    {
        void Destroy();

        Models.GameLoopType GameType { get; }

        int UnitId { get; }
    }

    /// <summary>
    /// Builds a QuestionModelGrammar from raw sentence data; CorrectOptionIndex selects the correct
    /// item among the options.
    /// </summary>
    interface IGrammarSentenceBuilder
    {
        int CorrectOptionIndex { get; set; }

        List<string> CorrectSentenceItems { get; set; }

        List<string> FalseOptions { get; set; }

        QuestionModelGrammar ToGrammarModel(ShuffleManager shuffleManager, RawSentenceData rawSentenceData, UnitData unitData);
        /// <summary>
        /// Adds a phrase at a section index of the sentence, along with its false options.
        /// </summary>
        void AddPhases(string phrase, int phraseSectionIndex, List<string> falseOptionsList, UnitData unitData);
    }

    /// <summary>
    /// How vocabulary images are shown: a single image, cycled or composite.
    /// </summary>
    public enum VocabImageConfigType
    {
        SINGLE, CYCLED, COMPOSITE
    }
}
