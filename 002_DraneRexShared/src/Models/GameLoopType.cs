/*
 * Nine game loop types; SMASH is 0 and VOCAB_MATCH is 8.
 */
namespace DraneRex.Shared.Models
{
    public enum GameLoopType
    {
        SMASH,
        LINK,
        CORRECT,
        PHRASE_PAIRS,
        LISTEN_AND_LINK,
        GAP_FILL,
        QA_GAP_FILL,
        VOCAB_GROW,
        VOCAB_MATCH
    }
}
