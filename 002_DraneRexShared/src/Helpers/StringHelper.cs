/*
 * Delimited-text helpers for strings, spans and memory. TokenAt picks the field between the nth
 * and (n+1)th delimiter, and TokenCount, TokenSplit, TokenContainsData, TokenIndexOf and
 * TokenAtAndSplitInTwo repeat the same delimiter scan. The span and memory forms return slices of
 * the input instead of new strings, using the IndexOf extensions defined further down. A few plain
 * utilities round it out: a space-only Trim, int parsing, leading zeroes and en-GB date strings.
 */
using System;
using System.Text;
using System.Globalization;

namespace DraneRex.Shared.Helpers
{
    public static class StringHelper
    {
        /// <summary>
        /// The standard numeric format "D" followed by a digit count pads an integer with leading
        /// zeroes.
        /// </summary>
        private const string zeroesFormatter = "D";

        /// <summary>
        /// Walks the delimiters, counting as it goes. The index-th delimiter sets the start just
        /// after itself, and the next one sets the end. With "a,b,c", index 0 gives "a", 1 gives
        /// "b" and 2 gives "c"; "a,,b" at index 1 gives an empty string.
        /// </summary>
        public static string TokenAt(this string s, char delimiter, Int32 index)
        {
            Int32 indexStart = 0, indexEnd = s.Length, indexCountDown = 0;
            Int32 indexOf = 0, completedIndexOf = 0;

            // The loop stops as soon as the delimiter after the token is found, so the rest of the
            // text is not scanned.
            while ((indexOf = s.IndexOf(delimiter, completedIndexOf)) != -1 && indexCountDown < (index + 1))
            {
                indexCountDown++;
                if (indexCountDown == index)
                    indexStart = indexOf + 1;
                else if (indexCountDown == index + 1)
                {
                    indexEnd = indexOf;
                    break;
                }
                completedIndexOf = indexOf + 1;
            }

            // With no delimiter in s, the whole input comes back. An index past the last token
            // also leaves indexStart at 0 and indexEnd at the length, so "a,b" at index 5 returns
            // "a,b".
            if(indexCountDown>0)
                return s.Substring(indexStart, indexEnd - indexStart);

            return s;
        }

        /// <summary>
        /// The same scan with a multi-character delimiter, matched ordinally. Start and resume
        /// positions move past the whole delimiter, so "a::b" with "::" at index 1 gives "b".
        /// </summary>
        public static string TokenAt(this string s, string delimiter, Int32 index)
        {
            Int32 indexStart = 0, indexEnd = s.Length, indexCountDown = 0;
            Int32 indexOf = 0, completedIndexOf = 0;

            while ((indexOf = s.IndexOf(delimiter, completedIndexOf, StringComparison.Ordinal)) != -1 && indexCountDown < (index + 1))
            {
                indexCountDown++;
                if (indexCountDown == index)
                    indexStart = indexOf + delimiter.Length;
                else if (indexCountDown == index + 1)
                {
                    indexEnd = indexOf;
                    break;
                }
                completedIndexOf = indexOf + delimiter.Length;
            }

            if (indexCountDown > 0)
                return s.Substring(indexStart, indexEnd - indexStart);

            return s;
        }

        //check Token at...string is split by delimiter --any index that is between this delimiter will be considered a word & returned

        public static ReadOnlySpan<char> TokenAt(this ReadOnlySpan<char> s, char delimiter, Int32 index)
        {
            // Same bounds as the string form, but the result is a slice of the span, so no string
            // is allocated.
            Int32 indexStart = 0, indexEnd = s.Length, indexCountDown = 0;
            Int32 indexOf = 0, completedIndexOf = 0;

            while ((indexOf = StringHelper.IndexOf(s, delimiter, completedIndexOf)) != -1 && indexCountDown < (index + 1))
            {
                indexCountDown++;
                if (indexCountDown == index)
                    indexStart = indexOf + 1;
                else if (indexCountDown == index + 1)
                {
                    indexEnd = indexOf;
                    break;
                }
                completedIndexOf = indexOf + 1;
            }

            if (indexCountDown > 0)
                return s.Slice(indexStart, indexEnd - indexStart);

            return s;
        }

        /// <summary>
        /// The returned slice points into the same buffer as s; nothing is copied.
        /// </summary>
        public static ReadOnlyMemory<char> TokenAt(this ReadOnlyMemory<char> s, char delimiter, Int32 index)
        {
            Int32 indexStart = 0, indexEnd = s.Length, indexCountDown = 0;
            Int32 indexOf = 0, completedIndexOf = 0;

            while ((indexOf = StringHelper.IndexOf(s.Span, delimiter, completedIndexOf)) != -1 && indexCountDown < (index + 1))
            {
                indexCountDown++;
                if (indexCountDown == index)
                    indexStart = indexOf + 1;
                else if (indexCountDown == index + 1)
                {
                    indexEnd = indexOf;
                    break;
                }
                completedIndexOf = indexOf + 1;
            }

            if (indexCountDown > 0)
                return s.Slice(indexStart, indexEnd - indexStart);

            return s;
        }

        /// <summary>
        /// Same as TokenAt, but split the Token at Index int two values from position delimiterSplit and returned result is an array of size 2
        /// </summary>
        /// <param name="s"></param>
        /// <param name="delimiterAt"></param>
        /// <param name="index"></param>
        /// <param name="delimiterSplit"></param>
        /// <returns></returns>

        public static String[] TokenAtAndSplitInTwo(this string s, char delimiterAt, Int32 index, char delimiterSplit)
        {
            //###################### CHECK that Resulting String is:
                // Value + Delimiter + Value                    OK

                // Delimiter + Value                            alternatively 2nd value Value EMPTY instead of Skip 2nd  result OK

                // Value + Delimiter + str                       
                // Value + Delimiter + str                    - last split is EMPTY OK
            
            if (s.Length == 0)
                return new string[] { "" };

            // Finds the token bounds exactly as TokenAt does. An empty s has already returned a
            // single empty string.
            Int32 indexStart = 0, indexEnd = s.Length, indexCountDown = 0;
            Int32 indexOf = 0, completedIndexOf = 0;

            while ((indexOf = s.IndexOf(delimiterAt, completedIndexOf)) != -1 && indexCountDown < (index + 1))
            {
                indexCountDown++;
                if (indexCountDown == index)
                    indexStart = indexOf + 1;
                else if (indexCountDown == index + 1)
                {
                    indexEnd = indexOf;
                    break;
                }
                completedIndexOf = indexOf + 1;
            }

            // The split character is searched from the token start and may lie past the token. The
            // checks below accept it only when it falls inside.
            Int32 indexSplit = s.IndexOf(delimiterSplit, indexStart);
            String[] resultSplitIsTwo;

            // Trace with "a;k=v;b", ';' at index 1 and '=': the token spans 2 to 5 and '=' is at
            // 3, giving {"k", "v"}. A token that starts with the split character gives {"", rest},
            // and one that ends with it gives {head, ""}. A token with no split character, or made
            // only of it, comes back as a single element.
            if (indexSplit != -1 && indexSplit < indexEnd-1 && s[indexStart] != delimiterSplit)
                resultSplitIsTwo = new string[2] { s.Substring(indexStart, indexSplit - indexStart), s.Substring(indexSplit + 1, indexEnd - indexSplit - 1) };

            else if (indexSplit != -1 && indexSplit < indexEnd-1)
                resultSplitIsTwo = new string[2] { "", s.Substring(indexSplit + 1, indexEnd - indexSplit - 1) };

            else if (indexSplit != -1 && s[indexStart] != delimiterSplit && indexSplit == indexEnd-1)
                resultSplitIsTwo = new string[2] { s.Substring(indexStart, indexSplit - indexStart), "" };

            else
                resultSplitIsTwo = new string[1] { indexCountDown > 0 ? s.Substring(indexStart, indexEnd - indexStart) : s };
                        
            return resultSplitIsTwo;
        }

        /// <summary>
        /// Memory form of the same split; every part is a slice of s. An empty s returns s itself
        /// as the single element.
        /// </summary>
        public static ReadOnlyMemory<char>[] TokenAtAndSplitInTwo(this ReadOnlyMemory<char> s, char delimiterAt, Int32 index, char delimiterSplit)
        {
            if (s.Length == 0)
                return new ReadOnlyMemory<char>[] { s };

            Int32 indexStart = 0, indexEnd = s.Length, indexCountDown = 0;
            Int32 indexOf = 0, completedIndexOf = 0;
            while ((indexOf = StringHelper.IndexOf(s, delimiterAt, completedIndexOf)) != -1 && indexCountDown < (index + 1))
            {
                indexCountDown++;
                if (indexCountDown == index)
                    indexStart = indexOf + 1;
                else if (indexCountDown == index + 1)
                {
                    indexEnd = indexOf;
                    break;
                }
                completedIndexOf = indexOf + 1;
            }

            // Uses the ReadOnlyMemory IndexOf overload below, which takes a start index.
            Int32 indexSplit = StringHelper.IndexOf(s, delimiterSplit, indexStart);
            ReadOnlyMemory<char>[] resultSplitIsTwo;

            if (indexSplit != -1 && indexSplit < indexEnd-1 && s.Span[indexStart] != delimiterSplit)
                resultSplitIsTwo = new ReadOnlyMemory<char>[2] { s.Slice(indexStart, indexSplit - indexStart), s.Slice(indexSplit + 1, indexEnd - indexSplit - 1) };

            else if (indexSplit != -1 && indexSplit < indexEnd-1)
                resultSplitIsTwo = new ReadOnlyMemory<char>[2] { ReadOnlyMemory<char>.Empty, s.Slice(indexSplit + 1, indexEnd - indexSplit - 1) };

            else if (indexSplit != -1 && s.Span[indexStart] != delimiterSplit && indexSplit == indexEnd-1)
                resultSplitIsTwo = new ReadOnlyMemory<char>[2] { s.Slice(indexStart, indexSplit - indexStart), ReadOnlyMemory<char>.Empty };

            else
                resultSplitIsTwo = new ReadOnlyMemory<char>[1] { indexCountDown > 0 ? s.Slice(indexStart, indexEnd - indexStart) : s };

            return resultSplitIsTwo;
        }

        /// <summary>
        /// check the extracted parameter is EMPTY or just WHITESPACE or has actual data
        /// </summary>
        /// <param name="s"></param>
        /// <param name="delimiter"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static bool TokenContainsData(this string s, char delimiter, Int32 index)
        {
            // Same bounds as TokenAt, but only the length is tested. A token of spaces therefore
            // counts as data, while "a,,b" at index 1 gives false. An index past the last token
            // measures the whole string.
            Int32 indexStart = 0, indexEnd = s.Length, indexCountDown = 0;
            Int32 indexOf = 0, completedIndexOf = 0;

            while ((indexOf = s.IndexOf(delimiter, completedIndexOf)) != -1 && indexCountDown < (index + 1))
            {
                indexCountDown++;
                if (indexCountDown == index)
                    indexStart = indexOf + 1;
                else if (indexCountDown == index + 1)
                {
                    indexEnd = indexOf;
                    break;
                }
                completedIndexOf = indexOf + 1;
            }

            return (indexEnd - indexStart) > 0;
        }

        public static bool TokenContainsData(this ReadOnlySpan<char> s, char delimiter, Int32 index)
        {
            // Span form of the same length test, with no allocation.
            Int32 indexStart = 0, indexEnd = s.Length, indexCountDown = 0;
            Int32 indexOf = 0, completedIndexOf = 0;

            while ((indexOf = StringHelper.IndexOf(s, delimiter, completedIndexOf)) != -1 && indexCountDown < (index + 1))
            {
                indexCountDown++;
                if (indexCountDown == index)
                    indexStart = indexOf + 1;
                else if (indexCountDown == index + 1)
                {
                    indexEnd = indexOf;
                    break;
                }
                completedIndexOf = indexOf + 1;
            }

            return (indexEnd - indexStart) > 0;
        }

        public static bool TokenContainsData(this ReadOnlyMemory<char> s, char delimiter, Int32 index)
        {
            // Memory form of the same test, scanning through s.Span.
            Int32 indexStart = 0, indexEnd = s.Length, indexCountDown = 0;
            Int32 indexOf = 0, completedIndexOf = 0;

            while ((indexOf = StringHelper.IndexOf(s.Span, delimiter, completedIndexOf)) != -1 && indexCountDown < (index + 1))
            {
                indexCountDown++;
                if (indexCountDown == index)
                    indexStart = indexOf + 1;
                else if (indexCountDown == index + 1)
                {
                    indexEnd = indexOf;
                    break;
                }
                completedIndexOf = indexOf + 1;
            }

            return (indexEnd - indexStart) > 0;
        }

        /// <summary>
        /// Count the number of  fields in a line, delimited by delimiter, e.g. 'a,b,c' [char ',' ] returns 3
        /// </summary>
        /// <param name="s"></param>
        /// <param name="delimiter"></param>
        /// <returns></returns>
        public static Int32 TokenCount(this string s, char delimiter)
        {
            // Starts at 1 because n delimiters separate n + 1 fields: "a,b,c" gives 3, "a," gives
            // 2 and an empty string gives 1.
            Int32 indexCount = 1;
            Int32 indexOf = 0, completedIndexOf = 0;

            while ((indexOf = s.IndexOf(delimiter, completedIndexOf)) != -1)
            {
                indexCount++;
                completedIndexOf = indexOf + 1;
            }

            return indexCount;
        }

        public static Int32 TokenCount(this string s, string delimiter)
        {
            // Each search resumes after the whole delimiter, so matches never overlap. "aaaa" with
            // "aa" finds 2 matches and returns 3.
            Int32 indexCount = 1;
            Int32 indexOf = 0, completedIndexOf = 0;

            while ((indexOf = s.IndexOf(delimiter, completedIndexOf, StringComparison.Ordinal)) != -1)
            {
                indexCount++;
                completedIndexOf = indexOf + delimiter.Length;
            }

            return indexCount;
        }

        public static Int32 TokenCount(this ReadOnlySpan<char> s, char delimiter)
        {
            // Same count over a read-only span, through the ReadOnlySpan IndexOf below.
            Int32 indexCount = 1;
            Int32 indexOf = 0, completedIndexOf = 0;

            while ((indexOf = StringHelper.IndexOf(s, delimiter, completedIndexOf)) != -1)
            {
                indexCount++;
                completedIndexOf = indexOf + 1;
            }

            return indexCount;
        }

        public static Int32 TokenCount(this Span<char> s, char delimiter)
        {
            // Writable-span form, resolved to the Span<char> IndexOf overload.
            Int32 indexCount = 1;
            Int32 indexOf = 0, completedIndexOf = 0;

            while ((indexOf = StringHelper.IndexOf(s, delimiter, completedIndexOf)) != -1)
            {
                indexCount++;
                completedIndexOf = indexOf + 1;
            }

            return indexCount;
        }

        public static Int32 TokenCount(this ReadOnlyMemory<char> s, char delimiter)
        {
            // Memory form, using the ReadOnlyMemory IndexOf overload.
            Int32 indexCount = 1;
            Int32 indexOf = 0, completedIndexOf = 0;

            while ((indexOf = StringHelper.IndexOf(s, delimiter, completedIndexOf)) != -1)
            {
                indexCount++;
                completedIndexOf = indexOf + 1;
            }

            return indexCount;
        }

        /// <summary>
        /// Split string mem into string[] divided by delimiter
        /// </summary>
        /// <param name="s"></param>
        /// <param name="delimiter"></param>
        /// <returns></returns>

        public static String[] TokenSplit(this string s, char delimiter)
        {
            // using the method
            return s.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Thin wrappers over string.Split. Here the caller picks the options, while the overloads
        /// without options pass RemoveEmptyEntries, so "a,,b" gives two tokens.
        /// </summary>
        public static String[] TokenSplit(this string s, char delimiter, StringSplitOptions stringSplitOptions)
        {
            // using the method
            return s.Split(delimiter, stringSplitOptions);
        }

        /// <summary>
        /// The string delimiter is matched as a whole, and empty entries are dropped.
        /// </summary>
        public static String[] TokenSplit(this string s, string delimiter)
        {
            // using the method
            return s.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
        }

        public static String[] TokenSplit(this string s, string delimiter, StringSplitOptions stringSplitOptions)
        {
            // using the method
            return s.Split(delimiter, stringSplitOptions);
        }

        //TOKENSplit operates on this Mem - counts tokens, and reallocate slices for each token
        public static ReadOnlyMemory<char>[] TokenSplit(this ReadOnlyMemory<char> s, char delimiter)
        {
            // Unlike the string overloads, this keeps every token, empty ones included: "a,,b"
            // gives three slices. Each TokenAt call scans again from the start of s.
            Int32 numTokens = s.Span.TokenCount(delimiter);
            ReadOnlyMemory<char>[] tokens = new ReadOnlyMemory<char>[numTokens];

            for (int i = 0; i < numTokens; i++)
                tokens[i] = s.TokenAt(delimiter, i);

            return tokens;
        }

        public static ReadOnlyMemory<char>[] TokenSplit(this ReadOnlyMemory<char> s, char delimiter, StringSplitOptions stringSplitOptions)
        {
            // With RemoveEmptyEntries the empty tokens are left out and the array is cut to the
            // tokens kept, as string.Split does.
            Int32 numTokens = s.Span.TokenCount(delimiter);
            // The array is sized for every token, then cut to the kept count by Array.Resize. Any
            // option other than None drops empty tokens; none of them trims whitespace.
            ReadOnlyMemory<char>[] tokens = new ReadOnlyMemory<char>[numTokens];
            int kept = 0;

            for (int i = 0; i < numTokens; i++)
            {
                ReadOnlyMemory<char> m = s.TokenAt(delimiter, i);
                if (m.Length > 0 || stringSplitOptions == StringSplitOptions.None)
                    tokens[kept++] = m;
            }

            Array.Resize(ref tokens, kept);
            return tokens;
        }

        //#####################
        // Functions
        //#####################

        public static Int32? ConvertStringToInt(this string intString)
        {
            // Int32.TryParse uses the current culture. Text that does not parse, null included,
            // returns null instead of throwing.
            Int32 val;
            Boolean success = Int32.TryParse(intString, out val);
            if (success)
                return val;

            return null;
        }


        public static Int32 IndexOf(this StringBuilder sb, char delimiter, Int32 startIndex=0, Boolean ignoreCase = false)
        {
            // Char.ToLower folds case under the current culture. A start index at or past the end
            // returns -1.
            if (ignoreCase)
            {
                for (int i = startIndex; i < sb.Length; ++i)
                {
                    if (Char.ToLower(sb[i]) == Char.ToLower(delimiter))
                        return i;
                }
            }
            else
            {
                for (int i = startIndex; i < sb.Length; ++i)
                {
                    if (sb[i] == delimiter)
                        return i;
                }
            }
            return -1; // not found 
        }

        public static Int32 IndexOf(this StringBuilder sb, string delimiter, Int32 startIndex = 0, Boolean ignoreCase = false)
        {
            Int32 delimiterLength = delimiter.Length;
            // This is the last start position where the whole delimiter still fits. For length 5
            // and a 2-character delimiter, starts stop at 3, so sb[i + j] never reads past the
            // end.
            Int32 loopLength = sb.Length - delimiterLength + 1;

            if (ignoreCase)
            {
                for (int i = startIndex; i < loopLength; ++i)
                {
                    // The first character is compared before the inner loop checks the rest. j
                    // reaching the delimiter length means every character matched.
                    if (Char.ToLower(sb[i]) == Char.ToLower(delimiter[0]))
                    {
                        int j = 1;
                        while (j < delimiterLength && Char.ToLower(sb[i+j]) == Char.ToLower(delimiter[j]))
                        {
                            ++j;
                        }
                        if (j == delimiterLength)
                            return i;
                    }
                }
            }
            else
            {
                for (int i = startIndex; i < loopLength; ++i)
                {
                    if (sb[i] == delimiter[0])
                    {
                        int j = 1;
                        while (j < delimiterLength && sb[i + j] == delimiter[j])
                        {
                            ++j;
                        }
                        if (j == delimiterLength)
                            return i;
                    }
                }
            }

            return -1; // not found 
        }

        /// <summary>
        /// Linear scan over a writable span. The token methods call this overload and the
        /// ReadOnlySpan one below with their resume position.
        /// </summary>
        public static Int32 IndexOf(this Span<char> sp, char delimiter, Int32 startIndex = 0, Boolean ignoreCase = false)
        {
            if (ignoreCase)
            {
                for (int i = startIndex; i < sp.Length; ++i)
                {
                    if (Char.ToLower(sp[i]) == Char.ToLower(delimiter))
                        return i;
                }
            }
            else
            {
                for (int i = startIndex; i < sp.Length; ++i)
                {
                    if (sp[i] == delimiter)
                        return i;
                }
            }
            return -1; // not found 
        }

        public static Int32 IndexOf(this ReadOnlySpan<char> sp, char delimiter, Int32 startIndex = 0, Boolean ignoreCase = false)
        {
            if (ignoreCase)
            {
                for (int i = startIndex; i < sp.Length; ++i)
                {
                    if (Char.ToLower(sp[i]) == Char.ToLower(delimiter))
                        return i;
                }
            }
            else
            {
                for (int i = startIndex; i < sp.Length; ++i)
                {
                    if (sp[i] == delimiter)
                        return i;
                }
            }
            return -1; // not found 
        }

        public static Int32 IndexOf(this ReadOnlySpan<char> sp, string delimiter, Int32 startIndex = 0, Boolean ignoreCase = false)
        {
            Int32 delimiterLength = delimiter.Length;
            // The same fit bound as the StringBuilder version keeps every match inside the span.
            Int32 loopLength = sp.Length - delimiterLength + 1;

            if (ignoreCase)
            {
                for (int i = startIndex; i < loopLength; ++i)
                {
                    if (Char.ToLower(sp[i]) == Char.ToLower(delimiter[0]))
                    {
                        int j = 1;
                        while (j < delimiterLength && Char.ToLower(sp[i + j]) == Char.ToLower(delimiter[j]))
                        {
                            ++j;
                        }
                        if (j == delimiterLength)
                            return i;
                    }
                }
            }
            else
            {
                for (int i = startIndex; i < loopLength; ++i)
                {
                    if (sp[i] == delimiter[0])
                    {
                        int j = 1;
                        while (j < delimiterLength && sp[i + j] == delimiter[j])
                        {
                            ++j;
                        }
                        if (j == delimiterLength)
                            return i;
                    }
                }
            }

            return -1; // not found 
        }

        public static Int32 IndexOf(this ReadOnlyMemory<char> mem, char delimiter, Int32 startIndex = 0, Boolean ignoreCase = false)
        {
            if (ignoreCase)
            {
                for (int i = startIndex; i < mem.Length; ++i)
                {
                    if (Char.ToLower(mem.Span[i]) == Char.ToLower(delimiter))
                        return i;
                }
            }
            else
            {
                for (int i = startIndex; i < mem.Length; ++i)
                {
                    if (mem.Span[i] == delimiter)
                        return i;
                }
            }
            return -1; // not found 
        }

        public static Int32 TokenIndexOf(this string s, string compare, char delimiter, Int32 startIndex = 0)
        {
            // Wraps both strings as memory, so the memory overload does the comparison without
            // creating token strings.
            return ((ReadOnlyMemory<char>)s.AsMemory()).TokenIndexOf((ReadOnlyMemory<char>)compare.AsMemory(), delimiter, startIndex);
        }

        public static Int32 TokenIndexOf(this ReadOnlyMemory<char> mem, ReadOnlyMemory<char> compare, char delimiter, Int32 startIndex = 0)
        {
            // Counts the tokens once, then compares each from startIndex with an ordinal match.
            // "a,b,c" with "b" returns 1; no match returns -1.
            Int32 numTokens = mem.Span.TokenCount(delimiter);

            for (int i = startIndex; i < numTokens; i++)
            {
                if (mem.TokenAt(delimiter, i).Span.Equals(compare.Span, StringComparison.Ordinal))
                    return i;
            }

            return -1;
        }

        public static Int32 TokenIndexOf(this ReadOnlySpan<char> mem, ReadOnlySpan<char> compare, char delimiter, Int32 startIndex = 0)
        {
            // Span form of the same search.
            Int32 numTokens = mem.TokenCount(delimiter);

            for (int i = startIndex; i < numTokens; i++)
            {
                if (mem.TokenAt(delimiter, i).Equals(compare, StringComparison.Ordinal))
                    return i;
            }

            return -1;
        }

        public static ReadOnlyMemory<char> Trim(this ReadOnlyMemory<char> mem)
        {
            // iEnd is tracked as the slice length, not an end index: each space removed from
            // either side lowers it by one.
            int iStart = 0, iEnd = mem.Length, iLastEnd = iEnd-1;
            int iCharSpace = StringHelper.IndexOf(mem, ' ', 0, false);

            // For leading spaces, the next space found must sit exactly at iStart, so the loop
            // stops at the first other character.
            while (iCharSpace != -1 && iCharSpace == iStart)
            {
                ++iStart;
                --iEnd;
                iCharSpace = StringHelper.IndexOf(mem, ' ', iStart, false);
            }

            // On the trailing side, a space found at or after iLastEnd counts only when it is at
            // iLastEnd itself. The iStart guard keeps the two sides from crossing on all-space
            // input.
            iCharSpace = iLastEnd >= iStart ? StringHelper.IndexOf(mem, ' ', iLastEnd, false) : -1;

            while (iCharSpace != -1 && iCharSpace == iLastEnd)
            {
                --iLastEnd;
                --iEnd;
                iCharSpace = iLastEnd >= iStart ? StringHelper.IndexOf(mem, ' ', iLastEnd, false) : -1;
            }

            // Only ' ' is removed, not tabs or line breaks. "  ab " ends with iStart 2 and iEnd 2,
            // giving "ab"; "  " gives an empty slice. An input with nothing to trim returns mem
            // itself.
            return mem.Length != iEnd ? mem.Slice(iStart, iEnd) : mem;
        }

        //#####################
        // GetCurrentDateTime as String
        //#####################

        public static String GetCurrentDateTimeAsString()
        {
            // Local time, formatted day first with a 24-hour clock.
            DateTime dt = System.DateTime.Now;
            CultureInfo enGB = new System.Globalization.CultureInfo("en-GB");
            return dt.ToString("dd/MM/yyyy HH:mm", enGB);
        }

        public static String GetDateTimeFromUnixTimeAsString(long unixTime)
        {
            // Unix seconds are added to the UTC epoch and printed in UTC, not local time: 0 gives
            // "01/01/1970 00:00".
            DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            CultureInfo enGB = new System.Globalization.CultureInfo("en-GB");
            return time.AddSeconds(unixTime).ToString("dd/MM/yyyy HH:mm", enGB);
        }        

        public static String AddLeadingZeroesToString(Int32 i, Int32 value)
        {
            // value becomes the minimum digit count: 7 with 3 gives "007". Extra digits are kept,
            // and a negative number keeps its sign in front.
            return i.ToString(zeroesFormatter + value.ToString());
        }
    }
}
