/*
 * Small generic List<T> helpers for merging, copying, shuffling, halving, pairing and building
 * nested lists. Each walks its source by index, and all but CopyFromListToList return new lists.
 * Reference-type items are shared, not cloned.
 */
using System.Collections.Generic;
using System;

namespace DraneRex.Shared.Helpers
{
    public static class TableHelper
    {
        //new List<T> to  new List<T>..the returned new List<T> is constructed ONE-By-One as ITEMS added to List<T>
        public static List<T> MergeListsIntoNewList<T>(List<T> A, List<T> B)
        {
            List<T> C = new List<T>(A.Count+B.Count);

            for (int i=0; i<A.Count;i++)
                C.Add(A[i]);
            for (int i=0; i<B.Count;i++)
                C.Add(B[i]);

            return C;
        }

        public static List<T> CopyFromListToList<T>(this List<T> A, List<T> B)
        {
            // Appends A to the end of B in place and returns that same B.
            for (int i = 0; i < A.Count; i++)
                B.Add(A[i]);
            return B;
        }

        public static List<T> ShallowCopyList<T>(List<T> A)
        {
            List<T> B = new List<T>(A.Count);

            for (int i = 0; i < A.Count; i++)
                B.Add(A[i]);

            return B;
        }

        public static List<T> ShuffleListIntoNewList<T>(List<T> t)
        {
            List<T> ret = new List<T>(t.Count);
            // Each item goes to a position drawn by MathHelper.RandomNext from the current count
            // plus one. List.Insert accepts only 0 to ret.Count, so that draw must stay below its
            // argument.
            for (int i = 0; i < t.Count; ++i)
            {
                //move every element to new Place
                ret.Insert(MathHelper.RandomNext(ret.Count + 1), t[i]);
            }

            return ret;
        }

        //SPLIT ONE List<T> INTO TWO LISTS<T> NEW

        public static void SplitListInTwo<T>(List<T> t, out List<T> a, out List<T> b)
        {
            Int32 mid;

            // For an odd count, the random pick decides which half gets the extra item: 5 items
            // split 3 and 2, or 2 and 3. Order is kept.
            if (MathHelper.RandomNext(2) == 1)
                mid = (Int32)Math.Ceiling(t.Count * 0.5f);
            else
                mid = (Int32)Math.Floor(t.Count * 0.5f);

            a = new List<T>(mid);
            b = new List<T>((t.Count) - mid);
            for (int i = 0; i < t.Count; i++)
            {
                if (i < mid)
                    a.Add(t[i]);
                else
                    b.Add(t[i]);
            }
        }

        //TWO List => into ONE LIST<(T,T)> NEW

        public static List<(T, T)> MergeListsIntoTupleList<T>(List<T> A, List<T> B)
        {
            List<(T, T)> C = new List<(T, T)>(A.Count);

            for (int i = 0; i < A.Count; i++)
            {
                // B must hold at least A.Count items. Pairs with a null on either side are
                // skipped, so later pairs shift to lower indices.
                if (A[i] != null && B[i] != null)
                    C.Add((A[i], B[i]));
            }

            return C;
        }

        //Construct a 2D MultiDimension List

        public static List<List<T>> CreateList2D<T>(int cols, int rows)
        {
            List<List<T>> d = new List<List<T>>(cols);
            for (int i = 0; i < cols; i++)
            {
                // Inner lists get a capacity of rows but stay empty, so d[c][r] fails until items
                // are added.
                d.Add(new List<T>(rows));
            }
            return d;
        }
    }
}
