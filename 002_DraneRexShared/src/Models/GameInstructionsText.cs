/*
 * Builds the one-line tip text for a unit by choosing a fixed English sentence from its game loop
 * type. Each known type gets the "Tip: " prefix and its sentence. Loops that use a single orange
 * block also get that extra sentence, and any other type yields an error string.
 */
using DraneRex.Shared.ContentData;
using DraneRex.Shared.ViewModels;

namespace DraneRex.Shared.Models
{
    public static class GameInstructionsText
    {
        static readonly string game_instructions_smash = "Drag or shoot the words to form sentences.";
        static readonly string game_instructions_link = "Link the words to form sentences.";
        static readonly string game_instructions_corrections = "Drag the words to correct the sentences.";
        static readonly string game_instructions_match_phrases = "Drag and match the phrases.";
        static readonly string game_instructions_listening = "Listen and form sentences.";
        static readonly string game_instructions_gap_fill = "Drag the words to fill in the gaps.";
        /// <summary>
        /// Starts with a space so it can be appended straight after a sentence that ends in a full
        /// stop.
        /// </summary>
        static readonly string one_block_Text = " Use only 1 orange word block.";
        static readonly string tip = "Tip: ";

        public static string GetGameInstructionsHtml(UnitData unitData)
        {
            string instructions;

            // Example: LINK gives "Tip: Link the words to form sentences. Use only 1 orange word
            // block." GAP_FILL and QA_GAP_FILL produce identical text.
            switch (unitData.GameLoop)
            {
                case GameLoopType.SMASH:
                    instructions = tip + game_instructions_smash;
                    break;
                case GameLoopType.LINK:
                    instructions = tip + game_instructions_link + one_block_Text;
                    break;
                case GameLoopType.CORRECT:
                    instructions = tip + game_instructions_corrections;
                    break;
                case GameLoopType.PHRASE_PAIRS:
                    instructions = tip + game_instructions_match_phrases;
                    break;
                case GameLoopType.LISTEN_AND_LINK:
                    instructions = tip + game_instructions_listening + one_block_Text;
                    break;
                case GameLoopType.GAP_FILL:
                    instructions = tip + game_instructions_gap_fill + one_block_Text;
                    break;
                case GameLoopType.QA_GAP_FILL:
                    instructions = tip + game_instructions_gap_fill + one_block_Text;
                    break;
                default:
                    instructions = $"Error! No Instructions";
                    break;
            }

            return instructions;
        }
    }
}
