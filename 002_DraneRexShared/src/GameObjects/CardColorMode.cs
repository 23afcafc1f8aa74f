/*
 * Card colour modes; the smash tutorial uses TUT_OBJECT and TUT_CHOICE.
 */
namespace DraneRex.Shared.GameObjects
{
    public enum CardColorMode
    {
        INDEXED,
        CHOICE,
        INCORRECT,
        CORRECT,
        CORRECT_HIGHLIGHTED,
        PART_OF_SPEECH,
        TUT_OBJECT,
        TUT_CHOICE,
        UNFOCUSED,
    }
}
