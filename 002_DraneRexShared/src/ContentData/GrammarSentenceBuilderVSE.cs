using DraneRex.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace DraneRex.Shared.ContentData
{
    /// <summary>
    /// Description: Sentence builder when VSE loop type is being used. 
    /// </summary>
    internal class GrammarSentenceBuilderVSE : GrammarSentenceBuilder, IGrammarSentenceBuilder
    {
        private static string _completeVerbDataPhraseOrder = string.Empty;

        /// <summary>
        /// Loaded once on first use; PublicationOnly lets racing threads each run the query, and
        /// the first result stored wins. .Result blocks the caller until the query ends.
        /// </summary>
        private static Lazy<List<VerbStructure>> verbSentenceStructureList = new Lazy<List<VerbStructure>>(() => Task<List<VerbStructure>>.Run(async () => await DatabaseManager.GetFromOpenDatabaseAsync<VerbStructure>(DataBaseType.CONTENT_DATA, "Select * From [VERB_STRUCTURE]")).Result, LazyThreadSafetyMode.PublicationOnly);

        public static List<VerbStructure> VerbSentenceStructureList
        {
            get
            {
                return verbSentenceStructureList.Value;
            }
        }

        public static string CompleteVerbDataPhraseOrder
        {
            get
            {
                // Cached after the first lookup; Find returns null if no ORDER_REFERENCE row
                // exists, and then reading PhraseCodes throws.
                if (_completeVerbDataPhraseOrder == string.Empty)
                {
                    // This row's PhraseCodes string maps a section index to its code letter, so
                    // each character position is a phrase section.
                    _completeVerbDataPhraseOrder = verbSentenceStructureList.Value.Find(x => x.TenseCategory == "ORDER_REFERENCE").PhraseCodes;
                }

                return _completeVerbDataPhraseOrder;
            }
        }

        private VerbStructure _verbStructure { get; set; } = null;
        private string _openOrClosed { get; set; } = string.Empty;
        private string _phraseCodes { get; set; } = string.Empty;
        /// <summary>
        /// '_' marks a builder with no false option code.
        /// </summary>
        private char _chosenFalseOptionsCode { get; set; } = '_';
        private Dictionary<char, string> PhrasesByCode { get; set; }

        public GrammarSentenceBuilderVSE(int countOfBatch, int indexInBatch, ConversationLineType conversationLine, int unitId, VerbStructure verbStructure, string openOrClosed, string phraseCodes, char chosenFalseOptionsCode)
            : base(countOfBatch, indexInBatch, conversationLine, unitId)
        {
            PhrasesByCode = new Dictionary<char, string>();
            _verbStructure = verbStructure;
            _openOrClosed = openOrClosed;
            _phraseCodes = phraseCodes;
            _chosenFalseOptionsCode = chosenFalseOptionsCode;
        }

        /// <summary>
        /// Description: Add phrases to list for future Sentence Building.
        /// </summary>
        public void AddPhases(string phrase, int phraseSectionIndex, List<string> falseOptionsList, UnitData unitData)
        {
            // Throws if phraseSectionIndex is not below the length of the reference order string.
            char phraseKey = GetPhraseKey(phraseSectionIndex);

            //Add to PhraseBuilder list, if code letter was selected.
            if (_phraseCodes.IndexOf(phraseKey) > -1)
            {
                // Only codes used by this sentence are kept; a later phrase with the same code
                // replaces the earlier one.
                PhrasesByCode[phraseKey] = phrase;

                //*** Add to FalseOptions list, if code letter specifies requested final false options. Did it after phrases because needs Phrase context.
                if (falseOptionsList.Count > 0 && phraseKey == _chosenFalseOptionsCode)
                {
                    // Stored only for the chosen code, so exactly one phrase section supplies the
                    // wrong answers.
                    FalseOptions = TableHelper.ShallowCopyList(falseOptionsList);
                }
            }
        }

        public static char GetPhraseKey(int phraseSectionIndex)
        {
            return CompleteVerbDataPhraseOrder[phraseSectionIndex];
        }

        private void FinaliseData(RawSentenceData rawSentenceData, UnitData unitData)
        {
            //Add Prepend phrase (if exists) as the staring point for sentence
            if (_verbStructure.PrependString != null && _verbStructure.PrependString != "_")
            {
                CorrectSentenceItems.Add(_verbStructure.PrependString);
            }

            // Items are added in _phraseCodes order, which sets the word order of the sentence;
            // codes with no phrase or an empty phrase are skipped.
            foreach (char phraseCode in _phraseCodes)
            {
                if (PhrasesByCode.ContainsKey(phraseCode))
                {
                    string phrasePart = PhrasesByCode[phraseCode];
                    if(phrasePart.Length > 0)
                    {
                        CorrectSentenceItems.Add(phrasePart);
                        if (phraseCode == _chosenFalseOptionsCode)
                        {
                            // Indexes count the prepend phrase, if any; e.g. with a prepend and
                            // the chosen code second, the index is 2.
                            CorrectOptionIndex = CorrectSentenceItems.Count - 1; //-1 Because index is 0-based
                        }
                    }
                }
            }

            // If the chosen code gave no item, CorrectOptionIndex keeps its earlier value.
            string correctOption = CorrectSentenceItems[CorrectOptionIndex];
            // Exceptions run before whittling so that a removed clashing option cannot take a
            // place in the final count.
            _RemoveFalseOptionsExceptions(correctOption, rawSentenceData); //ALWAYS Call Exceptions first.
            _WhittleFalseOptions(correctOption, unitData);

            // Resolved last, after the correct option has been compared with false options in
            // their raw form.
            _ResolveCorrespondingQuestionAnswerParts();
        }


        public QuestionModelGrammar ToGrammarModel(ShuffleManager shuffleManager, RawSentenceData rawSentenceData, UnitData unitData)
        {
            FinaliseData(rawSentenceData, unitData);
            // Data must be finalised first, as punctuation works on the assembled items.
            AddPunctuation();
            QuestionModelGrammar grammarModel = CreateGrammarModel();

            return grammarModel;
        }

        /// <summary>
        /// Description: These QA things (field concepts) are fields and even sometimes lists for complex processing in sentence completion process.
        /// </summary>
        private void _ResolveCorrespondingQuestionAnswerParts()
        {
            //"Shadowed Read Only" Loops while allowing another loop over different list
            List<string> _DoResolve(List<string> input)
            {
                for (int i = 0; i < input.Count; i++)
                {
                    // The bracketed ($Q)/($P)/($N)/($U) group is reduced to one word before the
                    // word$word pairs are split.
                    input[i] = _ResolveQAPartsQuestionPostiveNegativeNeutral(input[i]); //Must be called BEFORE _ResolveQAPartsQToA
                    input[i] = _ResolveQAPartsQToA(input[i]);
                }
                return input;
            }

            //Update lists.
            CorrectSentenceItems = _DoResolve(CorrectSentenceItems);
            FalseOptions = _DoResolve(FalseOptions);

        }

        private string _ResolveQAPartsQToA(string phrase)
        {
            //Get matches if exists.
            if (phrase.IndexOf('$') > -1)
            {
                // Each match has the form word$word; the question line takes the left word and the
                // answer line the right.
                MatchCollection matches = Regex.Matches(phrase, patternResolveQAParts);

                foreach (Match match in matches)
                {
                    string correspondingQAPart;
                    if (ConversationLine == ConversationLineType.Q)
                    {
                        correspondingQAPart = StringHelper.TokenAt(match.ToString(), '$', 0);
                    }
                    else//Is Answer
                    {
                        correspondingQAPart = StringHelper.TokenAt(match.ToString(), '$', 1);
                    }
                    // Replace changes every copy of the match in the phrase, not only this one.
                    phrase = phrase.Replace(match.ToString(), correspondingQAPart);
                }
            }
            return phrase;
        }

        private string _ResolveQAPartsQuestionPostiveNegativeNeutral(string phrase)
        {
            // A cheap check that skips the regex for phrases without a "($" marker.
            if (phrase.IndexOf(QAPartsPreCheckString) > -1)
            {

                MatchCollection forwardMatches = Regex.Matches(phrase, patternQPNU);
                string QAPartsQPNUPattern = _GetQAPartsQPNUPattern();

                foreach (Match forwardMatch in forwardMatches)
                {
                    // The lookbehind pattern returns the word after the chosen marker, e.g.
                    // "[($Q)x ($P)y ($N)z ($U)w]" with the P pattern gives "y".
                    MatchCollection matches = Regex.Matches(forwardMatch.ToString(), QAPartsQPNUPattern);
                    foreach (Match match in matches)
                    {
                        phrase = phrase.Replace(forwardMatch.ToString(), match.ToString());
                    }
                }
            }
            return phrase;
        }

        private string _GetQAPartsQPNUPattern()
        {
            // Closed questions take the question form whatever the structure's PosNeg.
            if (ConversationLine == ConversationLineType.Q && _openOrClosed == CLOSED)
            {
                return patternQuestion;
            }
            else if (_verbStructure.PosNeg != null)
            {
                string returnPattern;
                switch (_verbStructure.PosNeg)
                {
                    case "POS":
                        returnPattern = patternPos;
                        break;
                    case "NEG":
                        returnPattern = patternNeg;
                        break;
                    case "NEUTRAL":
                        returnPattern = patternNeutral;
                        break;
                    default:
                        // Unknown PosNeg values and null fall back to the positive form.
                        returnPattern = patternPos;
                        break;
                }
                return returnPattern;
            }
            return patternPos;
        }

        #region Whittle and Remove False Options

        /// <summary>
        /// Default codes for false options; the past simple and modal set leaves out S and s.
        /// </summary>
        const string standardFalseOptionPhraseCodes = "XxCNSsvV";
        const string standardFalseOptionPhraseCodesPastSimpleVerbs = "XxCNvV";

        /// <summary>
        /// Description: Remove false options that equal the correct option or clash with the sentence.
        /// </summary>
        private void _RemoveFalseOptionsExceptions(string correctOption, RawSentenceData rawData)
        {
            //Remove correct option from false option list if exists. "A False Option should NOT be the same as the correct Option".
            for (int i = FalseOptions.Count - 1; i >= 0; i--)
            {
                if (FalseOptions[i] == correctOption)
                {
                    FalseOptions.RemoveAt(i);
                }
            }
            //Check false options against previous phrases used.
            for (int i = FalseOptions.Count - 1; i >= 0; i--)
            {
                // A false option is dropped when _ExceptionsCheck returns false, i.e. when it
                // clashes with the sentence.
                if (_ExceptionsCheck(correctOption, FalseOptions[i], rawData) == false)
                {
                    FalseOptions.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Note: A false OPEN closed verb cannot be the same as the correct verb if they already exist e.g There there is a close a person," You rum do?"
        /// The False Option is therefore "rum" and cannot be used.
        /// </summary>
        private bool _ExceptionsCheck(string correctOption, string falseOption, RawSentenceData rawData)
        {
            //DO NOT MOVE. This is first because it should skip over other exceptions and cause a faster result as most other check need string comparison.
            for (int i = 0; i < CorrectSentenceItems.Count; i++)
            {
                string phrasePart = CorrectSentenceItems[i];
                // Drops the false option paired with a word already in the sentence, e.g. "have"
                // when "eat" is present.
                if (wordClashes.ContainsKey(phrasePart) && wordClashes[phrasePart] == falseOption)
                {
                    return false;
                }
            }

            if (rawData.Verb != "Do" && _openOrClosed == "OPEN")
            {
                if (falseOption == "do" || falseOption == "does")
                {
                    // For open questions with a verb other than Do, "do"/"does" are not offered
                    // against a past simple "did".
                    if (correctOption == "did" && rawData.TenseKey == "PaSi")
                    {
                        return false;
                    }
                }
            }

            if (rawData.Verb != "Do" && _openOrClosed == "OPEN" && falseOption == "did")
            {
                if (correctOption == "do" || correctOption == "does")
                {
                    // The reverse case: "did" is not offered against present simple "do"/"does".
                    if (rawData.TenseKey == "PrSi")
                    {
                        return false;
                    }
                }
            }

            //*** Keyword QA: Both question and answer sides of conversation look OK. 
            //Note: Sentence is having 'is', 's', 'are', 'am', 're', 'm' rejected as false options, if the verb is LIKE which seems understandable as the question type is "Do"
            if ((rawData.Verb != "Like" && (falseOption == "is" || falseOption == "'s") && correctOption == "does") || ((falseOption == "are" || falseOption == "am" || falseOption == "'re" || falseOption == "'m") && correctOption == "do"))
            {
                return false;
            }

            if (correctOption == "do")
            {
                if (falseOption == "have" || falseOption == "'ve")
                {
                    // do and have are not offered against each other when the blank is a V/v code.
                    if (_chosenFalseOptionsCode == 'V' || _chosenFalseOptionsCode == 'v')
                    {
                        return false;
                    }
                }
            }

            if (correctOption == "have" || correctOption == "'ve")
            {
                if (falseOption == "do")
                {
                    if (_chosenFalseOptionsCode == 'V' || _chosenFalseOptionsCode == 'v')
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Description: Whittle false options down to the requested number, keeping a user specified false option first.
        /// </summary>
        private void _WhittleFalseOptions(string correctOption, UnitData unitData)
        {
            //Remove correct option from false option list if exists. "A False Option should NOT be the same as the correct Option".
            for (int i = FalseOptions.Count - 1; i >= 0; i--)
            {
                if (FalseOptions[i] == correctOption)
                {
                    FalseOptions.RemoveAt(i);
                }
            }

            //Whittle List Down
            int indexOffset = 0;

            //The output should NEVER contain the option that is correct.
            string userSpecifiedFalseOption = unitData.GetSpecifiedFalseOptionWord(_chosenFalseOptionsCode);
            // A unit-specified option goes to index 0, and indexOffset protects it from random
            // removal.
            if (userSpecifiedFalseOption != string.Empty)
            {
                FalseOptions.Insert(0, userSpecifiedFalseOption);
                indexOffset = 1;
            }
            // The total includes the specified option, so it takes one of the NumFalseOptions
            // places.
            while (FalseOptions.Count > unitData.NumFalseOptions && FalseOptions.Count > indexOffset)
            {
                FalseOptions.RemoveAt(rand.Next(indexOffset, FalseOptions.Count));
            }
        }
        #endregion

        private static void GetSentenceType(ShuffleManager shuffleManager, RawSentenceData rawSentenceData, UnitData unitData, ConversationLineType conversationLine, ref int OpenClosedConfigTokenIndex, ref string OpenOrClosed, ref string _sentenceType)
        {
            if (conversationLine == ConversationLineType.S)
            {
                _sentenceType = "SENTENCE";
                return;
            }
            else if (conversationLine == ConversationLineType.Q || conversationLine == ConversationLineType.A)
            {
                // -1 means no index chosen yet; the Q pass sets it so the A pass reuses the same
                // open or closed choice.
                if (OpenClosedConfigTokenIndex == -1)
                {
                    // Two types and no open phrase codes force the closed index 1, since an open
                    // sentence cannot be built.
                    if (StringHelper.TokenCount(unitData.SentenceTypeQ, ';') == 2 && rawSentenceData.PhraseCodesOpen == null)
                    {
                        //There are two sentence types e.g Open, Closed (if Raw data phraseCodesOpen is null). Move rawSentenseData to the closed index (which is 1) n.b If conversationLine is A or Q, OpenOrClosed = closed.
                        OpenClosedConfigTokenIndex = 1;
                    }
                    else
                    {
                        //If Config data has two sentence types e.g Open, Closed. Or one sentence type e.g Open.
                        OpenClosedConfigTokenIndex = shuffleManager.Shuffle(StringHelper.TokenCount(unitData.SentenceTypeQ, ';'));
                    }
                }
                if (conversationLine == ConversationLineType.Q)
                {
                    OpenOrClosed = StringHelper.TokenAt(unitData.SentenceTypeQ, ';', OpenClosedConfigTokenIndex);
                    _sentenceType = OpenOrClosed;
                }
                else
                {
                    // The answer type is read at the same token index as the question, keeping the
                    // pair matched.
                    _sentenceType = StringHelper.TokenAt(unitData.SentenceTypeA, ';', OpenClosedConfigTokenIndex);
                }
            }
        }

        const string CLOSED = "CLOSED";

        /// <summary>
        /// Description: Create Sentences and associated False Options. 
        /// </summary>
        public static void CreateSentenceBuilders(ShuffleManager shuffleManager, List<IGrammarSentenceBuilder> sentenceList, RawSentenceData rawSentenceData, ReadOnlyMemory<char> conversationLineData, UnitData unitData, int numberOfConversationLoops, int conversationIndex, ref string totalUsedPhraseForVSE, ref string totalChosenOptionsVSE)
        {
            int zOpenClosedConfigTokenIndex = -1;
            string zOpenOrClosed = "_";
            // One loop for plain sentences, two for a question and answer pair.
            int zCompleteLineLoops = 1; // Default 1 loop. E.g I play at school
            if (unitData.TypeOfConversation != Conversation.S)
            {
                zCompleteLineLoops = 2; // 2 Loops. Question and Answer e.g Q:I play at school: A: I play at school.
            }

            string zWithAdverbs = "_";

            for (int conversationLoop = 0; conversationLoop < zCompleteLineLoops; conversationLoop++)
            {
                ConversationLineType zConversationLine;
                if (conversationLoop == 0)
                {
                    zConversationLine = (unitData.TypeOfConversation == Conversation.QA || unitData.TypeOfConversation == Conversation.QAQA) ? ConversationLineType.Q : ConversationLineType.S;
                }
                else
                {
                    zConversationLine = (unitData.TypeOfConversation == Conversation.QA || unitData.TypeOfConversation == Conversation.QAQA) ? ConversationLineType.A : ConversationLineType.S;
                }

                //Determine Sentence Type. n.b If Q, the type is constant between the Q &A sentences or set when q is created.
                string _sentenceType = "";
                GetSentenceType(shuffleManager, rawSentenceData, unitData, zConversationLine, ref zOpenClosedConfigTokenIndex, ref zOpenOrClosed, ref _sentenceType);

                zWithAdverbs = unitData.WithAdverbs == "YES" && rawSentenceData.HasAdverbs == "YES" ? "YES" : "NO";

                IEnumerable<VerbStructure> zVerbStructureListToUse = VerbSentenceStructureList.Where(x => x.TenseCategory == rawSentenceData.TenseCategory && x.SentenceType == _sentenceType && (x.WithAdverbs == zWithAdverbs || x.WithAdverbs == "_"));
                if (zConversationLine == ConversationLineType.A || zConversationLine == ConversationLineType.S)
                {
                    string zPosNeg;
                    // Answers to open questions are always positive.
                    if (zOpenOrClosed == "OPEN" && zConversationLine == ConversationLineType.A)
                    {
                        zPosNeg = "POS";
                    }
                    else if (unitData.PosNeg == "_")
                    {
                        // Neutral is offered only when an adverb structure with NEUTRAL exists
                        // among the candidates.
                        if(zVerbStructureListToUse.Any(x => x.WithAdverbs == "YES" && x.PosNeg == "NEUTRAL"))
                        {
                            zPosNeg = posNegNeutral[shuffleManager.ShuffleByStringComparison(posNegNeutral)];
                        }
                        else
                        {
                            zPosNeg = posNeg[shuffleManager.ShuffleByStringComparison(posNeg)];
                        }
                    }
                    else
                    {
                        zPosNeg = unitData.PosNeg;
                    }

                    string requestedContractedPhrase = zPosNeg == "POS" || zPosNeg == "NEUTRAL" ? unitData.ContractedPos : unitData.ContractedNeg;
                    // A null contraction setting keeps only uncontracted structures; "_" applies
                    // no contraction or PosNeg filter.
                    if (requestedContractedPhrase == null)
                    {
                        zVerbStructureListToUse = zVerbStructureListToUse.Where(x => (x.PosNeg == "_" || x.PosNeg == zPosNeg) && (x.Contraction == null || x.Contraction == "_"));
                    }
                    else if (requestedContractedPhrase != "_")
                    {
                        zVerbStructureListToUse = zVerbStructureListToUse.Where(x => (x.PosNeg == "_" || x.PosNeg == zPosNeg) && (x.Contraction != null && (x.Contraction == "_" || requestedContractedPhrase.IndexOf(x.Contraction) > -1)));
                    }
                }

                //Outcome 1: Phrase.
                VerbStructure zVerbStructure = zVerbStructureListToUse.ElementAt(shuffleManager.Shuffle(zVerbStructureListToUse.Count()));

                _phraseBuilder.Clear();
                _phraseBuilder.Append(zVerbStructure.PhraseCodes);

                if (zVerbStructure.InsertPhraseCodesRef != null)
                {
                    if (zVerbStructure.InsertPhraseCodesRef == CLOSED)
                    {
                        _phraseBuilder.Append(rawSentenceData.PhraseCodesClosed);
                    }
                    else if (zVerbStructure.InsertPhraseCodesRef == "OPEN")
                    {
                        _phraseBuilder.Append(rawSentenceData.PhraseCodesOpen);
                    }
                }

                if (zVerbStructure.AppendPhraseCodes != null)
                {
                    _phraseBuilder.Append(zVerbStructure.AppendPhraseCodes);
                }
                // "_" placeholders from any of the joined parts are removed, leaving only real
                // code letters.
                _phraseBuilder.Replace("_", "");

                string phraseCodesOfSentence = _phraseBuilder.ToString();
                string requestedFalseCodes = rawSentenceData.TenseCategory == "MODAL" || (rawSentenceData.TenseKey == "PaSi" && rawSentenceData.TenseCategory == "SIMPLE") ? standardFalseOptionPhraseCodesPastSimpleVerbs : standardFalseOptionPhraseCodes;

                //Outcome 2: False Option Phrase Codes. Remove this if set Null.
                char chosenFalseOptionsCode = DetermineFalseOptionsCode(1, shuffleManager, conversationLineData, unitData, phraseCodesOfSentence, unitData.FalseOptionPhraseCodes != null && unitData.FalseOptionPhraseCodes.Length > 0 ? unitData.FalseOptionPhraseCodes : requestedFalseCodes, requestedFalseCodes);

                int cont;
                int cont2;
                if (unitData.TypeOfConversation == Conversation.S)
                {
                    cont = numberOfConversationLoops; //Total number of sentences.
                    cont2 = conversationIndex; //index of AA to SS
                }
                else
                {
                    cont = numberOfConversationLoops * 2; //Total number of sentences is doubled for A A SS
                    // Even indexes are the first line of a pair, odd the second; e.g. index 3,
                    // loop 1 gives 7 out of 2 * loops.
                    cont2 = conversationIndex * 2 + conversationLoop; //If conversationLoop is 0, conversationIndex is SS is even number else A is odd number. A A SS.
                }
                sentenceList.Add(new GrammarSentenceBuilderVSE(cont, cont2, zConversationLine, unitData.UnitId, zVerbStructure, zOpenOrClosed, phraseCodesOfSentence, chosenFalseOptionsCode));
                _phraseBuilder.Clear();

                totalUsedPhraseForVSE += phraseCodesOfSentence;
                // The running totals record every code string and chosen code across all lines.
                totalChosenOptionsVSE += chosenFalseOptionsCode;
            }
        }

        /// <summary>
        /// Description: essentially goes through all possible options and takes any requested option, then checks if the requested options are available. If not, it falls back to either requested(if requested contains null) or some other false code values.
        /// Note: Some false options might not be needed especially if the sentence actually already contains the false option.
        /// e.g The false option might be "did", but the sentence phrase is "He did not...", where "did" is supposed to be a false option. In this instance we need the fallback false codes to work.
        /// </summary>
        private static char DetermineFalseOptionsCode(int attempts, ShuffleManager shuffleManager, ReadOnlyMemory<char> lineData, UnitData unitData, string phraseCodesOfSentence, string requestedFalseCodes, string backFillFalseOptionPhraseCodes)
        {
            List<char> falseOptionCodeList = requestedFalseCodes.ToCharArray().ToList();
            for (int i = falseOptionCodeList.Count - 1; i >= 0; i--)
            {
                // The position in the reference order is also the '_'-separated token index in
                // lineData.
                int phraseCodePosition = CompleteVerbDataPhraseOrder.IndexOf(falseOptionCodeList[i]);

                //Remove False Code, If is not present in the sentence or if false code cannot be used(if is null my data), or if string value is only a single letter/word during listening data loops
                if (phraseCodesOfSentence.IndexOf(falseOptionCodeList[i]) == -1 || StringHelper.TokenContainsData(lineData, '_', phraseCodePosition) == false)
                {
                    falseOptionCodeList.RemoveAt(i);
                }
                else if (unitData.IsDataCurrentlyBeingUsedForListening)
                {
                    ReadOnlyMemory<char> falseOptionValues = StringHelper.TokenAt(lineData, '_', phraseCodePosition);
                    // In listening mode, a code whose token holds fewer than two '|' or '#' values
                    // cannot give alternatives and is dropped.
                    if (StringHelper.TokenCount(falseOptionValues, '|') < 2 && StringHelper.TokenCount(falseOptionValues, '#') < 2) //TokenCount(falseOptionValues,'#') <= 1 is a case where line is made up of singular option like 'profile' and desired false options are camera, write and pen.
                    {
                        falseOptionCodeList.RemoveAt(i);
                    }
                }
            }

            if (falseOptionCodeList.Count > 0)
            {
                string codesToPickFrom = new string(falseOptionCodeList.ToArray());
                return falseOptionCodeList[shuffleManager.ParallelShuffleOfStringCode(codesToPickFrom)];
            }
            else if (attempts >= 3)
            {
                return '_';
            }
            else if (attempts == 2 && unitData.IsDataCurrentlyBeingUsedForListening)
            {
                return DetermineFalseOptionsCode(attempts + 1, shuffleManager, lineData, unitData, phraseCodesOfSentence, standardFalseOptionPhraseCodes, standardFalseOptionPhraseCodes);
            }
            else
            {
                return DetermineFalseOptionsCode(attempts + 1, shuffleManager, lineData, unitData, phraseCodesOfSentence, backFillFalseOptionPhraseCodes, backFillFalseOptionPhraseCodes);
            }
        }


        private static readonly List<string> posNegNeutral = new List<string> { "POS", "NEG", "NEUTRAL" };
        private static readonly List<string> posNeg = new List<string> { "POS", "NEG" };

        private const string patternResolveQAParts = @"[A-Za-z]+\$[A-Za-z]+";
        private const string patternQPNU = @"\[\(\$Q\).+\(\$P\).+\(\$N\).+\(\$U\).+\]";
        private const string QAPartsPreCheckString = "($";

        private const string patternQuestion = @"(?<=\(\$Q\))[A-Za-z]+";
        private const string patternPos = @"(?<=\(\$P\))[A-Za-z]+";
        private const string patternNeg = @"(?<=\(\$N\))[A-Za-z]+";
        private const string patternNeutral = @"(?<=\(\$U\))[A-Za-z]+";

        private static Dictionary<string, string> wordClashes = new Dictionary<string, string>
        {
           {"eat",   "have"  },
           {"eats",   "has"  },
           {"ate",   "had"  },
           {"need",  "have"  },
           {"needs",  "has"  },
           {"want",  "have"  },
           {"wants",  "has"  },
           {"cause",  "have"  },
           {"caused",  "had"  },
           {"causes",  "has"  },
           {"study",  "have"  },
           {"studies",  "has"  },
           {"studied",  "had"  },
           { "make",  "do"  },
           { "makes",  "does"  },
           { "made",  "did"  }
        };
    }
}
