using System.Collections.Generic;

namespace ExprParser_implementation______
{
    /// <summary>
    /// Text scanning that skips text in quotes and nested brackets.
    /// </summary>
    public static class ExprParser_implementation______
    {
        /// <summary>
        /// The 0-based positions from 'from' on whose characters stand outside quotes and outside
        /// brackets opened after 'from'.
        /// </summary>
        internal static IEnumerable<int> TopLevel(string s, int from)
        {
            int depth = 0;
            bool quoted = false;
            for (int i = from; i < s.Length; i++)
            {
                var c = s[i];
                if (c == '"') quoted = !quoted;
                if (quoted || c == '"') continue;
                if (depth == 0) yield return i;
                if (c == '(' || c == '[') depth++;
                else if (c == ')' || c == ']') depth--;
            }
        }

        /// <summary>
        /// The 1-based position of the first ch at or after the 1-based position from, outside
        /// quotes and nested brackets; 0 when there is none.
        /// </summary>
        public static int FindNext(string s, int from, char ch)
        {
            foreach (int i in TopLevel(s, from - 1))
                if (s[i] == ch) return i + 1;
            return 0;
        }

        /// <summary>
        /// Splits s at each separator outside quotes and brackets into at most count parts (-1:
        /// no limit).
        /// </summary>
        public static string[] SmartSplit(string s, string separator, int count)
        {
            var ret = new List<string>();
            int start = 0;
            foreach (int i in TopLevel(s, 0))
            {
                if (i < start || ret.Count + 1 == count || string.CompareOrdinal(s, i, separator, 0, separator.Length) != 0) continue;
                ret.Add(s.Substring(start, i - start));
                start = i + separator.Length;
            }
            ret.Add(s.Substring(start));
            return ret.ToArray();
        }
    }
}
