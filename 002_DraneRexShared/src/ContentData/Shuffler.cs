/*
 * Picks indexes from lists of options so that repeated picks draw without replacement, following a
 * tree of choices. ShuffleManager owns a root ShuffleBranch and a depth counter, and each ordered
 * Shuffle call in a pass targets one level deeper. Each branch remembers its last pick and keeps a
 * child branch per picked index, so the same earlier choices lead to the same child and its pool.
 * LastElementReached ends a pass by marking the node below the deepest pick and resetting the
 * depth to -1. In non-random mode branches step through indexes in order, with deeper levels
 * changing fastest. Shufflers keyed by string lists or codes are held in static dictionaries and
 * shared across all branches.
 */
using DraneRex.Shared.Helpers;
using System;
using System.Collections.Generic;

namespace DraneRex.Shared.ContentData
{
    /// <summary>
    /// Draws indexes from 0 to count - 1 without replacement. When the pool empties, it refills
    /// with every index except the one just returned, so with count &gt; 1 the same index never
    /// comes twice in a row. E.g. with count 3 and picks 2, 0, 1, the refill holds {0, 2}.
    /// </summary>
    class IndexShuffler
    {
        private List<int> RemainingChoices;
        private int? lastIndex;
        private int totalObjects;

        public int Count => totalObjects;

        public IndexShuffler(int count)
        {
            totalObjects = count;
            RemainingChoices = new List<int>(count);
            LoadRemainingChoices();
        }

        public int GetNextRandomIndex(Random rand)
        {
            // With zero or fewer objects there is nothing to draw, so -1 is returned.
            if (totalObjects < 1) { return -1; }
            if (RemainingChoices.Count == 0)
            {
                LoadRemainingChoices(lastIndex); //load all options except last provided index, so can be used logically as next randon value
            }
            var next = rand.Next(RemainingChoices.Count);
            lastIndex = RemainingChoices[next];
            RemainingChoices.RemoveAt(next);
            return lastIndex.Value;
        }

        private void LoadRemainingChoices(int? selectedIndex = null)
        {
            for (int o = 0; o < totalObjects; o++)
            {
                // With a single object the exclusion is skipped, so the refill is never empty.
                if (selectedIndex != null && o == selectedIndex && totalObjects != 1)
                {
                    continue;
                }
                RemainingChoices.Add(o);
            }
        }
    }




    /// <summary>
    /// A node in the tree of choices. It holds a shuffler for numeric counts, the index it picked
    /// last, and children created on demand for each picked index. A call whose levelThis equals
    /// the target depth picks here. A call with a smaller level is forwarded to the child of the
    /// last pick, one level deeper.
    /// </summary>
    class ShuffleBranch
    {
        /// <summary>
        /// This flag is static, so every branch of every manager shares it;
        /// ShuffleManager.SetToNonRandomMode sets it.
        /// </summary>
        public static bool IsInNonRandomMode = false;
        /// <summary>
        /// Pools are keyed by the '_'-joined option strings or by the code string, so any branch
        /// facing the same options continues the same pool. ClearShuffleMemory empties only the
        /// first of these two dictionaries.
        /// </summary>
        private static Dictionary<string, IndexShuffler> staticPhraseGroupIndexShufflers = new Dictionary<string, IndexShuffler>();
        private static Dictionary<string, IndexShuffler> staticStringCodeIndexShufflers = new Dictionary<string, IndexShuffler>();

        private IndexShuffler numericalOptionIndexShuffler;
        private Dictionary<int, ShuffleBranch> childShuffleBranchList;
        private ShuffleBranch lastChildShuffleBranch = null;

        private bool _isSpecifiedIndex = false;
        private int _optionCount = 0;
        private int _lastSelectionIndex = -1;
        public bool IsLastInChain = false;

        public ShuffleBranch(int index)
        {
        }

        public int GetIndex(int count, int levelThis, int currentDepthInWind, Random rand, int? specifiedIndex = null)
        {
            // Both modes return -1 for a count below 1. Otherwise the mode decides whether the
            // pick is drawn at random or stepped in order.
            if (IsInNonRandomMode)
            {
                if (count < 1) { return -1; }
                return GetNonRandomIndex(count, levelThis, currentDepthInWind, rand, specifiedIndex);
            }
            else
            {
                if (count < 1) { return -1; }
                return GetRandomIndex(count, levelThis, currentDepthInWind, rand, specifiedIndex);
            }
        }
        public int GetIndexByStringComparison(List<string> stringList, int levelThis, int currentDepthInWind, Random rand, int? specifiedIndex = null)
        {
            if (IsInNonRandomMode)
            {
                if (stringList.Count < 1) { return -1; }
                return GetNonRandomIndex(stringList.Count, levelThis, currentDepthInWind, rand, specifiedIndex);
            }
            else
            {
                if (stringList.Count < 1) { return -1; }
                return GetRandomIndexByStringComparison(stringList, levelThis, currentDepthInWind, rand, specifiedIndex);
            }
        }

        //THIS FUNCTION IS USED TO ENSURE PARALLEL SHUFFLING RATHER THAN SHUFFLING IN THE SAME SEQUENCE
        public int GetIndexFromStringCodeInParallel(string s, Random rand, int? specifiedIndex = null)
        {
            // Unlike the other getters, this ignores depth and never changes the last pick or
            // child, so it leaves the current path as it is. In non-random mode it falls back to a
            // plain random draw and ignores specifiedIndex.
            if (IsInNonRandomMode)
            {
                if (s.Length < 1) { return -1; }
                return rand.Next(s.Length);
            }
            else
            {
                if (s.Length < 1) { return -1; }
                return GetRandomIndexByStringCode(s, rand, specifiedIndex);
            }
        }


        public int GetIndex(string[] stringList, int levelThis, int currentDepthInWind, Random rand, int? specifiedIndex = null)
        {
            // Works like the count overload, using the array length as the count.
            if (IsInNonRandomMode)
            {
                if (stringList.Length < 1) { return -1; }
                return GetNonRandomIndex(stringList.Length, levelThis, currentDepthInWind, rand, specifiedIndex);
            }
            else
            {
                if (stringList.Length < 1) { return -1; }
                return GetRandomIndex(stringList.Length, levelThis, currentDepthInWind, rand, specifiedIndex);
            }
        }

        ShuffleBranch GetChildShuffleBranch(int index)
        {
            // Children are created on demand and kept, so returning to an index later reuses that
            // child's pool and last pick.
            if (childShuffleBranchList == null)
            {
                childShuffleBranchList = new Dictionary<int, ShuffleBranch>();
            }
            if (!childShuffleBranchList.ContainsKey(index))
            {
                childShuffleBranchList.Add(index, new ShuffleBranch(index));
            }
            return childShuffleBranchList[index];
        }

        /// <summary>
        /// A specified index overrides the draw, and a single option always gives 0. Otherwise this
        /// branch's own shuffler draws, and the shuffler is rebuilt whenever the count changes,
        /// which discards its pool. For example, the first call of a pass (depth 0) picks at the
        /// root, say 2; the second call (depth 1) is forwarded to the root's child 2, which draws
        /// from its own pool.
        /// </summary>
        int GetRandomIndex(int count, int levelThis, int currentDepthInWind, Random rand, int? specifiedIndex = null)
        {
            _optionCount = count;
            if (levelThis == currentDepthInWind)
            {
                if (specifiedIndex != null)
                {
                    _lastSelectionIndex = (int)specifiedIndex;
                    _isSpecifiedIndex = true;
                }
                else
                {
                    if (_optionCount == 1)
                    {
                        _lastSelectionIndex = 0;
                    }
                    else
                    {
                        if (numericalOptionIndexShuffler == null || numericalOptionIndexShuffler.Count != _optionCount)
                        {
                            numericalOptionIndexShuffler = new IndexShuffler(_optionCount);
                        }
                        _lastSelectionIndex = numericalOptionIndexShuffler.GetNextRandomIndex(rand);
                    }
                }
                lastChildShuffleBranch = GetChildShuffleBranch(_lastSelectionIndex);
                return _lastSelectionIndex;
            }
            else
            {
                // If no earlier pick was made at this level, there is no path to follow and -1 is
                // returned.
                if (lastChildShuffleBranch == null) { return -1; }
                return lastChildShuffleBranch.GetIndex(count, levelThis + 1, currentDepthInWind, rand, specifiedIndex);
            }
        }

        /// <summary>
        /// Joins the first _optionCount strings with '_', e.g. ["a", "b"] gives "a_b". _optionCount
        /// must already hold the list's count, as the caller sets it first.
        /// </summary>
        string _SerialiseStringList(List<string> stringList)
        {
            string output = "";
            for (int i = 0; i < _optionCount; i++)
            {
                output += (i > 0 ? "_" + stringList[i] : stringList[i]);
            }
            return output;
        }

        /// <summary>
        /// Works like GetRandomIndex, except the pool comes from the static dictionary keyed by the
        /// joined strings. The pool is therefore shared by every branch that sees the same option
        /// set, while the path through children still follows this branch's picks.
        /// </summary>
        int GetRandomIndexByStringComparison(List<string> stringList, int levelThis, int currentDepthInWind, Random rand, int? specifiedIndex = null)
        {
            _optionCount = stringList.Count;
            if (levelThis == currentDepthInWind)
            {
                if (specifiedIndex != null)
                {
                    _lastSelectionIndex = (int)specifiedIndex;
                    _isSpecifiedIndex = true;
                }
                else
                {
                    if (_optionCount == 1)
                    {
                        _lastSelectionIndex = 0;
                    }
                    else
                    {
                        string key = _SerialiseStringList(stringList);
                        if (!staticPhraseGroupIndexShufflers.ContainsKey(key))
                        {
                            staticPhraseGroupIndexShufflers.Add(key, new IndexShuffler(_optionCount));
                        }

                        _lastSelectionIndex = staticPhraseGroupIndexShufflers[key].GetNextRandomIndex(rand);
                    }
                }
                lastChildShuffleBranch = GetChildShuffleBranch(_lastSelectionIndex);
                return _lastSelectionIndex;
            }
            else
            {
                if (lastChildShuffleBranch == null) { return -1; }
                return lastChildShuffleBranch.GetIndexByStringComparison(stringList, levelThis + 1, currentDepthInWind, rand, specifiedIndex);
            }
        }


        /// <summary>
        /// Draws a position in the code string from a static shuffler keyed by the whole string, so
        /// every caller with the same code shares one pool. A specified index is returned
        /// unchanged, and a one-character code yields 0.
        /// </summary>
        int GetRandomIndexByStringCode(string s, Random rand, int? specifiedIndex = null)
        {
            _optionCount = s.Length;
            if (specifiedIndex != null)
            {
                return (int)specifiedIndex;
            }
            if (_optionCount == 1)
            {
                return 0;
            }
            if (!staticStringCodeIndexShufflers.ContainsKey(s))
            {
                staticStringCodeIndexShufflers.Add(s, new IndexShuffler(_optionCount));
            }
            return staticStringCodeIndexShufflers[s].GetNextRandomIndex(rand);
        }

        /// <summary>
        /// Steps through indexes in order instead of drawing them. The branch at the target depth
        /// keeps its pick until its child's subtree reports the end of its wind. It then moves to
        /// the next index, using MathHelper.LoopIterator over the range 0 to count - 1. A deeper
        /// level therefore advances on every completed pass before the level above it moves.
        /// </summary>
        int GetNonRandomIndex(int count, int levelThis, int currentDepthInWind, Random rand, int? specifiedIndex = null)
        {
            if (levelThis == currentDepthInWind)
            {
                // A count that differs from the last one seen restarts this level at the specified
                // index or 0, with a fresh child. This includes the first call, when _optionCount
                // is still 0.
                if (count != _optionCount) //If the option count changes, reset the chain and start afresh
                {
                    _optionCount = count;
                    _isSpecifiedIndex = specifiedIndex != null ? true : false;
                    _lastSelectionIndex = specifiedIndex != null ? (int)specifiedIndex : 0;

                    lastChildShuffleBranch = new ShuffleBranch(_lastSelectionIndex);
                }
                else if (_lastSelectionIndex != -1)
                {
                    if (lastChildShuffleBranch != null && lastChildShuffleBranch.CheckIsAtEndOfWind())
                    {
                        lastChildShuffleBranch = null;
                        // Creating a new child drops all state below the old pick, so deeper
                        // levels start over from their first index.
                        _lastSelectionIndex = specifiedIndex != null ? (int)specifiedIndex : MathHelper.LoopIterator(_lastSelectionIndex + 1, 0, count - 1);
                        lastChildShuffleBranch = new ShuffleBranch(_lastSelectionIndex);
                    }
                }
                return _lastSelectionIndex;
            }
            else
            {
                if (lastChildShuffleBranch == null) { return -1; }
                return lastChildShuffleBranch.GetNonRandomIndex(count, levelThis + 1, currentDepthInWind, rand, specifiedIndex);
            }
        }

        /// <summary>
        /// Only the phrase-group pools are cleared; string-code pools persist across ShuffleManager
        /// instances.
        /// </summary>
        public static void ClearShuffleMemory()
        {
            staticPhraseGroupIndexShufflers.Clear();
        }

        public bool CheckIsAtEndOfWind()
        {
            // True when this node was marked last, or when it sits on its final or specified index
            // and its child's subtree is also at its end. A node on any earlier, unspecified index
            // returns false at once.
            if (IsLastInChain) { return true; }
            else if ((_isSpecifiedIndex == false && _lastSelectionIndex != _optionCount - 1)) { return false; }
            else if (_optionCount > 0 && lastChildShuffleBranch != null)
            {
                return lastChildShuffleBranch.CheckIsAtEndOfWind();
            }
            else { return false; }
        }

        public void SetLastInChain()
        {
            // Walks down the chain of last-picked children and marks the first node that has no
            // options or no child. That node lies just below the deepest pick made in this pass.
            if (_optionCount > 0 && lastChildShuffleBranch != null)
            {
                lastChildShuffleBranch.SetLastInChain();
            }
            else
            {
                IsLastInChain = true;
            }
        }

    }







    /// <summary>
    /// The entry point for callers. Shuffle and ShuffleByStringComparison each target the next
    /// depth in a pass, so callers must make their picks in the same order every pass and call
    /// LastElementReached after the last one.
    /// </summary>
    public class ShuffleManager
    {
        public bool IsAtEndOfWind { get; set; }


        /// <summary>
        /// Starts at -1 so the first call of a pass increments it to depth 0, the root's own level.
        /// </summary>
        private int _currentDepth = -1;
        private Random rand;
        private ShuffleBranch rootShuffleBranch;
        public ShuffleManager()
        {
            IsAtEndOfWind = false;
            rand = new Random();
            // This clears the static phrase-group pools for all branches, not just this manager's.
            ShuffleBranch.ClearShuffleMemory();
            rootShuffleBranch = new ShuffleBranch(0);
        }


        public int Shuffle(int count, int? specifiedIndex = null)
        {
            // The debug bypass draws plain random indexes without touching the depth or any branch
            // state.
            if (Config.MainConfig.Debug.BypassShuffleMode)
            {
                if (specifiedIndex != null) {  return (int)specifiedIndex; }
                return rand.Next(count);
            }
            if (count > 0)
            {
                _currentDepth++;
                return rootShuffleBranch.GetIndex(count, 0, _currentDepth, rand, specifiedIndex);
            }
            else
            {
                return -1;
            }
        }

        public int ShuffleByStringComparison(List<string> stringList, int? specifiedIndex = null)
        {
            if (Config.MainConfig.Debug.BypassShuffleMode) 
            {
                if (specifiedIndex != null) { return (int)specifiedIndex; }
                return rand.Next(stringList.Count);
            }
            if (stringList.Count > 0)
            {
                _currentDepth++;
                return rootShuffleBranch.GetIndexByStringComparison(stringList, 0, _currentDepth, rand, specifiedIndex);
            }
            else
            {
                return -1;
            }
        }

        public int ParallelShuffleOfStringCode(string s, int? specifiedIndex = null)
        {
            // This call does not advance the depth, so it can sit between ordered picks without
            // shifting the levels of later calls.
            if (Config.MainConfig.Debug.BypassShuffleMode)
            {
                if (specifiedIndex != null) { return (int)specifiedIndex; }
                return rand.Next(s.Length);
            }
            if (s.Length > 0)
            {
                return rootShuffleBranch.GetIndexFromStringCodeInParallel(s, rand, specifiedIndex);
            }
            else
            {
                return -1;
            }
        }

        public void LastElementReached()
        {
            // Ends a pass so the next call starts at the root again. IsAtEndOfWind becomes true
            // when every level's last pick is its final or specified index and the marked end is
            // reached.
            rootShuffleBranch.SetLastInChain();
            IsAtEndOfWind = rootShuffleBranch.CheckIsAtEndOfWind();
            _currentDepth = -1;
        }
        public void Reset()
        {
            // Clears only the flag; branch state and depth stay as they are.
            IsAtEndOfWind = false;
        }
        public void SetToNonRandomMode(bool nonRandom)
        {
            // Sets a static flag, so the mode changes for every manager at once.
            ShuffleBranch.IsInNonRandomMode = nonRandom;
        }

    }
}
