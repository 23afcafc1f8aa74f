/*
 * Loads the content data behind grammar questions and tidies generated sentence lists. LoadData
 * resolves the loader's unit into leaf units, recursing through "UNIT_REF" units by their child
 * keys. It fetches each leaf's raw sentences from SEN_DATA or VERB_DATA, sets listening and review
 * flags from the parent unit, and collects the leaves in unitDataList for subclasses to generate
 * from. Every SQL string is built in one shared static StringBuilder, with single quotes doubled
 * in key values. RemoveDupicates post-processes a generated sentence list, spacing out batches
 * with the same answer and dropping batches that repeat their predecessor.
 */
using DraneRex.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace DraneRex.Shared.ContentData
{
    public abstract class QuestionManagerGrammarDataLoader
    {
        /// <summary>
        /// Static, so one lock is shared by every instance of every subclass. GetGrammarBatchList
        /// holds it while generating, which serialises a background fill with synchronous top-ups.
        /// </summary>
        protected static object _generatorLock = new object();
        protected ShuffleManager shuffleManager = new ShuffleManager();

        protected UnitData parentUnit;
        protected List<UnitData> unitDataList = new List<UnitData>();
        /// <summary>
        /// RemoveDupicates writes the number of reinsertion passes it ran here, and
        /// QuestionManagerGrammarTests reads it for its statistics log.
        /// </summary>
        protected int _reshuffleAttemptsLastForDebug = 0;

        /// <summary>
        /// One static builder serves every query method. Each method clears it first and returns
        /// ToString before anything else appends, so a query is built and taken within one call.
        /// </summary>
        private static StringBuilder queryBuilder = new StringBuilder(128);

        private const string senDataQuery = "Select * From [SEN_DATA] Where Unit = '";
        private const string verbDataQuery = "Select * From [VERB_DATA] Where (";
        private const string unitDataQuery = "Select * From [UNITS] Where (";

        private const string phraseCodesNotNull = " And PhraseCodesOpen Is Not Null";

        private const string verbKey = "Verb = '";
        private const string tenseKey = "TenseKey = '";
        private const string unitKey = "UnitKey = '";
        private const string orJoin = " Or ";
        private const string andJoin = ") And (";
        private const string close = ")";

        public QuestionManagerGrammarDataLoader(UnitData uData)
        {
            parentUnit = uData;
        }
        public async Task<bool> LoadData()
        {
            await _GetRawDataForUnits(unitDataList, parentUnit);
            return await Task.FromResult(true);
        }
        /// <summary>
        /// Walks the unit tree depth first. A unit whose DataSource is "UNIT_REF" is replaced by
        /// its child units fetched from UNITS. Every other unit is loaded and appended to the
        /// shared list, so unitDataList ends up holding only leaf units.
        /// </summary>
        private async Task<bool> _GetRawDataForUnits(List<UnitData> unitDataList, UnitData uData)
        {
            if (uData.DataSource == "UNIT_REF")
            {
                var childUnitList = await DatabaseManager.GetFromOpenDatabaseAsync<UnitData>( DataBaseType.CONTENT_DATA, _GetChildUnitListQuery(uData));
                for (var i = 0; i < childUnitList.Count; i++)
                {
                    await _GetRawDataForUnits(unitDataList, childUnitList[i]).ConfigureAwait(false);
                }
            }
            else
            {
                // The flags are decided from parentUnit, the unit the loader was built with, not
                // from this child. So every leaf under a listening or review unit gets them.
                uData.SentenceData = await _GetRawSentenceData(uData);
                _IfListeningLevelSetProperties(uData);
                _IfReviewLevelSetProperties(uData);
                unitDataList.Add(uData);
            }
            return await Task.FromResult(true);
        }
        private static async Task<List<RawSentenceData>> _GetRawSentenceData(UnitData uData)
        {
            // DataSource "SEN_DATA" selects rows by unit key; any other value uses the verb and
            // tense query.
            return (uData.DataSource == "SEN_DATA") ?
                await DatabaseManager.GetFromOpenDatabaseAsync<RawSentenceData>( DataBaseType.CONTENT_DATA,_GetSenDataQuery(uData)) :
                await DatabaseManager.GetFromOpenDatabaseAsync<RawSentenceData>( DataBaseType.CONTENT_DATA,_GetVerbDataQuery(uData));
        }
        /// <summary>
        /// Works on a flat list where an entry with IndexInBatch 0 starts a batch and the following
        /// non-zero entries belong to it; batches always move or drop as a whole. It first moves
        /// apart adjacent batches that share a target answer, then removes any batch whose
        /// sentences repeat the batch just before it. It mutates and returns the same list
        /// instance.
        /// </summary>
        protected List<QuestionModelGrammar> RemoveDupicates(List<QuestionModelGrammar> qList, int numSentencesRequested)
        {
            // Returns the index of the first batch start at or after startIndex, or null when none
            // remains.
            int? GetNextValue(int startIndex)
            {
                for (var i = startIndex; i < qList.Count; i++)
                {
                    if (qList[i].IndexInBatch == 0)
                    {
                        return i;
                    }
                }
                return null;
            }          
            int? _GetIndexOfStartOfLastBatch()
            {
                for (var i = qList.Count - 1; i >= 0; i--)
                {
                    if (qList[i].IndexInBatch == 0)
                    {
                        return i;
                    }
                }
                return null;
            }


            //reshuffle if next batch has duplicate answer as it's avoiding showing the last answer again.
            var usedAnswers = new List<string>(qList.Count);

            // Counts the distinct target answers among batch starts. The spacing pass below runs
            // only when more than two exist.
            for (var i = qList.Count - 1; i >= 0; i--)
            {
                if (qList[i].IndexInBatch == 0)
                {
                    var phrase = qList[i].TargetPhraseAsWritten();
                    if (usedAnswers.IndexOf(phrase) == -1)
                    {
                        usedAnswers.Add(phrase);
                    }
                }
            }


            var spareBin = new List<QuestionModelGrammar>((int)Math.Ceiling(qList.Count * 0.5f));

            if (usedAnswers.Count > 2)
            {
                string currentQuestionAnswer = null;
                // Walks backward, remembering the answer of the nearest later batch that stays.
                // Example: batch answers A, B, B, C keep C, then B, then move the earlier B with
                // its members to spareBin, leaving A, B, C. After RemoveAt(i) the members shift
                // down to index i, so the inner loop keeps reading i.
                for (var i = qList.Count - 1; i >= 0; i--)
                {
                    if (qList[i].IndexInBatch==0)
                    {
                        if (currentQuestionAnswer != null && currentQuestionAnswer == qList[i].TargetPhraseAsWritten())
                        {
                            var sen = qList[i];
                            qList.RemoveAt(i);
                            spareBin.Add(sen);
                            while (i < qList.Count && qList[i].IndexInBatch != 0)
                            {
                                sen = qList[i];
                                qList.RemoveAt(i);
                                spareBin.Add(sen);
                            }
                        }
                        else
                        {
                            currentQuestionAnswer = qList[i].TargetPhraseAsWritten();
                        }
                    }
                }
            }
           
            int reshuffleAttempt = 0;
            // Up to 15 passes reinsert spare batches, and a pass that places nothing ends the loop
            // early. Whatever remains afterwards is appended at the end.
            while (reshuffleAttempt < 15 && spareBin.Count > 0)
            {
                var countToPutBackIn = spareBin.Count;

                //push duplicate answers back in.
                for (var i = spareBin.Count - 1; i >= 0; i--)
                {
                    if (spareBin[i].IndexInBatch == 0)
                    {
                        // prevAnswerIndex and nextAnswerIndex bracket a gap between neighbouring
                        // batch starts. The search starts in front of qList[0], with no previous
                        // batch, and moves gap by gap until the slot after the last batch has been
                        // tried.
                        int? prevAnswerIndex = null;
                        int? nextAnswerIndex = 0;
                        while (((prevAnswerIndex != null || nextAnswerIndex == 0) && nextAnswerIndex != null)
                            || ((nextAnswerIndex != null || prevAnswerIndex == _GetIndexOfStartOfLastBatch()) && prevAnswerIndex != null))
                        {
                            
                            // A gap is accepted when at least one neighbouring batch exists and
                            // every existing neighbour has a different target answer. Example:
                            // spare B against A, B, C is accepted in front of A, giving B, A, B,
                            // C.
                            if (((prevAnswerIndex == null || qList[(int)prevAnswerIndex].TargetPhraseAsWritten() != spareBin[i].TargetPhraseAsWritten()) &&
                                (nextAnswerIndex != null && qList[(int)nextAnswerIndex].TargetPhraseAsWritten() != spareBin[i].TargetPhraseAsWritten()))
                                || ((nextAnswerIndex == null || qList[(int)nextAnswerIndex].TargetPhraseAsWritten() != spareBin[i].TargetPhraseAsWritten()) &&
                                    prevAnswerIndex != null && qList[(int)prevAnswerIndex].TargetPhraseAsWritten() != spareBin[i].TargetPhraseAsWritten()))
                            {
                                int insertIndex = nextAnswerIndex == null ? qList.Count : (int)nextAnswerIndex;

                                qList.Insert(insertIndex, spareBin[i]); spareBin.RemoveAt(i);
                                insertIndex++;
                                // The spare batch's member sentences sit right after its start in
                                // spareBin and shift to index i after each removal. So they follow
                                // it into qList in order.
                                while (i < spareBin.Count && spareBin[i].IndexInBatch != 0)
                                {
                                    var sen = spareBin[i];
                                    spareBin.RemoveAt(i);
                                    qList.Insert(insertIndex, sen);
                                    insertIndex++;
                                }
                                break;
                            }
                            else
                            {
                                prevAnswerIndex = nextAnswerIndex;

                                if (prevAnswerIndex != null)
                                {
                                    nextAnswerIndex = GetNextValue((int)prevAnswerIndex + 1);
                                }
                                else
                                {
                                    nextAnswerIndex = null;
                                }
                            }
                        }

                    }
                }

                reshuffleAttempt++;
                if (countToPutBackIn == spareBin.Count) { break; }
            }
            _reshuffleAttemptsLastForDebug = reshuffleAttempt;

            for (var i = 0; i < spareBin.Count; i++)
            {
                qList.Add(spareBin[i]);
            }

            spareBin.Clear();
            //end duplicate answer reshuffle

            //check for duplicate batches
            var previousQSet = new List<QuestionModelGrammar>(2);
            var idList = new List<DuplicateQ>(4);
            // Compares each batch with the batch just before it, position by position, on
            // WrittenTextValue. A batch is a duplicate when every one of its sentences matches.
            // Example: [X, Y] followed by [X, Y] gives two matches for length two, so the second
            // batch's range is recorded.
            for (var ni = 0; ni < qList.Count; ni++)
            {
                if (qList[ni].IndexInBatch == 0)
                {
                    var currentQSet = new List<QuestionModelGrammar>(2);

                    int lengthOfQSet = 0;
                    int numberOfDups = 0;
                    while (lengthOfQSet == 0 || (qList.Count > ni + lengthOfQSet && qList[ni + lengthOfQSet].IndexInBatch != 0))
                    {
                        var q = qList[ni + lengthOfQSet];

                        currentQSet.Add(q);

                        if (previousQSet.Count > lengthOfQSet && previousQSet[lengthOfQSet].WrittenTextValue == q.WrittenTextValue)
                        {
                            numberOfDups++;
                        }

                        lengthOfQSet++;
                    }

                    var isDup = (lengthOfQSet == numberOfDups) && numberOfDups > 0;
                    if (isDup) { idList.Add(new DuplicateQ { IndexStart = ni, IndexEnd = ni + numberOfDups - 1, IsWholeBatchADuplicate = isDup }); }
                    previousQSet = currentQSet;
                }
            }

            if (idList.Count > 0)
            {
                // Ranges are removed from the last one back, so earlier recorded indexes stay
                // valid.
                for (var i = idList.Count - 1; i >= 0; i--)
                {
                    DuplicateQ currentDup = idList[i];
                    for(var ii = currentDup.IndexEnd; ii >= currentDup.IndexStart; ii--)
                    {
                        qList.RemoveAt(ii);
                    }    
                }
            }//end check for duplicates

            return qList;
        }
        private class DuplicateQ
        {
            public int IndexStart { get; set; }
            public int IndexEnd { get; set; }
            public bool IsWholeBatchADuplicate { get; set; }
        }
        /// <summary>
        /// Example: SubUnitReferences "a;b" gives Select * From [UNITS] Where (UnitKey = 'a' Or
        /// UnitKey = 'b').
        /// </summary>
        private static string _GetChildUnitListQuery(UnitData uData)
        {
            queryBuilder.Clear();
            queryBuilder.Append(unitDataQuery);

            var subUnits = StringHelper.TokenSplit(uData.SubUnitReferences.AsMemory(), ';');

            for (var i = 0; i < subUnits.Length; i++)
            {
                queryBuilder.Append(unitKey);
                queryBuilder.Append(subUnits[i].ToString().Replace("'", "''"));
                queryBuilder.Append('\'');
                queryBuilder.Append((i < subUnits.Length - 1) ? orJoin : close);
            }
            return queryBuilder.ToString();
        }
        /// <summary>
        /// Verbs come from SubUnitReferences and tenses from TenseKeys, both split on ';'. Example:
        /// "go;see" and "past" give Where (Verb = 'go' Or Verb = 'see') And (TenseKey = 'past').
        /// The PhraseCodesOpen filter is added only when SentenceTypeQ is "OPEN".
        /// </summary>
        private static string _GetVerbDataQuery(UnitData uData)
        {
            queryBuilder.Clear();
            queryBuilder.Append(verbDataQuery);

            var verbs = StringHelper.TokenSplit(uData.SubUnitReferences.AsMemory(), ';');

            for (var i = 0; i < verbs.Length; i++)
            {
                queryBuilder.Append(verbKey);
                queryBuilder.Append(verbs[i].ToString().Replace("'", "''"));
                queryBuilder.Append('\'');
                queryBuilder.Append((i < verbs.Length - 1) ? orJoin : andJoin);
            }

            var tenseKeys = StringHelper.TokenSplit(uData.TenseKeys.AsMemory(), ';');

            for (var i = 0; i < tenseKeys.Length; i++)
            {
                queryBuilder.Append(tenseKey);
                queryBuilder.Append(tenseKeys[i].ToString().Replace("'", "''"));
                queryBuilder.Append('\'');
                queryBuilder.Append((i < tenseKeys.Length - 1) ? orJoin : close);
            }

            if (uData.SentenceTypeQ != null && uData.SentenceTypeQ == "OPEN")
            {
                queryBuilder.Append(phraseCodesNotNull);
            }
            return queryBuilder.ToString();
        }
        private static string _GetSenDataQuery(UnitData uData)
        {
            queryBuilder.Clear();
            queryBuilder.Append(senDataQuery);
            queryBuilder.Append(uData.UnitKey?.Replace("'", "''"));
            queryBuilder.Append('\'');
            return queryBuilder.ToString();
        }

        private void _IfListeningLevelSetProperties(UnitData uData)
        {
            if (parentUnit.GameLoop == Models.GameLoopType.LISTEN_AND_LINK)
            {
                uData.IsDataCurrentlyBeingUsedForListening = true;
                uData.FalseOptionPhraseCodes = "OAa";
            }
        }
        /// <summary>
        /// The title must equal "Review" exactly, since plain string equality is case-sensitive.
        /// </summary>
        private void _IfReviewLevelSetProperties(UnitData uData)
        {
            if (parentUnit.UnitTitle == "Review")
            {
                uData.IsDataCurrentlyBeingUsedForReview = true;
            }
        }

    }
}
