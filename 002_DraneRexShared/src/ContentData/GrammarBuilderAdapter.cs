using System;
using System.Collections.Generic;
using DraneRex.Shared.Helpers;

namespace DraneRex.Shared.ContentData
{
    /// <summary>
    /// This class exposes a generic interface for GrammarBuilder to use while creating SEN or VERB sentences
    /// </summary>
    internal class GrammarBuilderAdapter
    {
        /// <summary>
        /// Set once in the constructor; every data-source check below reads DataSource from this
        /// unit.
        /// </summary>
        private UnitData unitData;

        /// <summary>
        /// These are cached as a string because GetPhraseKey() is an expensive function call
        /// </summary>
        private string totalUsedPhrasesForVSE = string.Empty;
        /// <summary>
        /// Both strings are filled only by the VERB_DATA builder through ref, so they stay empty
        /// for any other source until AddSentenceBuildersToList runs.
        /// </summary>
        private string totalChosenOptionsVSE = string.Empty;

        public GrammarBuilderAdapter(UnitData unit)
        {
            this.unitData = unit;
        }

        /// <summary>
        /// Must run before the IsPhraseSection checks, because those read the cached VERB_DATA
        /// strings that this call fills.
        /// </summary>
        public void AddSentenceBuildersToList(List<IGrammarSentenceBuilder> sentenceList, ShuffleManager shuffleManager,
            RawSentenceData rawSentenceData, ReadOnlyMemory<char> conversationLineData,
            int numberOfConversationLoops, int conversationlineIndex)
        {
            if (unitData.DataSource == "VERB_DATA")
            {
                GrammarSentenceBuilderVSE.CreateSentenceBuilders(shuffleManager, sentenceList, rawSentenceData,
                    conversationLineData, unitData, numberOfConversationLoops, conversationlineIndex,
                    ref totalUsedPhrasesForVSE, ref totalChosenOptionsVSE);
            }
            else // Note: only supported source types are "SEN_DATA" || "VERB_DATA"
            {
                GrammarSentenceBuilderSEG.CreateSentenceBuilders(sentenceList, numberOfConversationLoops,
                    conversationlineIndex, unitData);
            }
        }

        /// <summary>
        /// Only the VERB_DATA path looks up a real key; other sources get a fixed placeholder that
        /// is never matched against anything.
        /// </summary>
        private char _GetPhraseKey(int phraseSectionIndex)
        {
            return unitData.DataSource != "VERB_DATA"
                ? 'A' // Arbitrary value, not used by GrammarSentenceBuilderSEG
                : GrammarSentenceBuilderVSE.GetPhraseKey(phraseSectionIndex);
        }

        /// <summary>
        /// SEN_DATA always uses every phrase section; VERB_DATA uses a section only if its key
        /// appears in the cached used-phrase string.
        /// </summary>
        public bool IsPhraseSectionUsedInConversation(int phraseSectionIndex)
        {
            return unitData.DataSource == "SEN_DATA" ||
                   totalUsedPhrasesForVSE.IndexOf(_GetPhraseKey(phraseSectionIndex)) > -1;
        }

        /// <summary>
        /// The same rule as IsPhraseSectionUsedInConversation, but it checks the cached
        /// chosen-options string instead.
        /// </summary>
        public bool IsPhraseSectionCanBeUsedInFalseOptionsForConversation(int phraseSectionIndex)
        {
            return unitData.DataSource == "SEN_DATA" ||
                   totalChosenOptionsVSE.IndexOf(_GetPhraseKey(phraseSectionIndex)) > -1;
        }
    }
}
