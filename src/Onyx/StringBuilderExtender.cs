/*
 * Extension helpers that edit a StringBuilder in place and return the same builder so calls can
 * chain, plus appenders that format text through Game.GuiStringTable by string id or through
 * StringUtility, and a comparer that orders strings by length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Onyx
{
    public static class StringBuilderExtender
    {
        public static StringBuilder Clear(this StringBuilder builder)
        {
            // Setting Length to 0 empties the builder while keeping its allocated capacity for
            // reuse.
            builder.Length = 0;
            return builder;
        }

        public static StringBuilder TrimEnd(this StringBuilder sb)
        {
            // Scans back to the last non-white-space character and cuts everything after it; an
            // all-white-space builder is emptied.
            for (int i = sb.Length - 1; i >= 0; i--)
            {
                if (!Char.IsWhiteSpace(sb[i]))
                {
                    sb.Remove(i + 1, sb.Length - (i + 1));
                    return sb;
                }
            }
            sb.Length = 0;
            return sb;
        }


        public static StringBuilder Remove(this StringBuilder sb, int start)
        {
            // Cuts from start to the end; start equal to Length removes nothing.
            return sb.Remove(start, sb.Length - start);
        }

        public static StringBuilder AppendGuiFormat(this StringBuilder sb, int stringId, params object[] param)
        {
            return sb.Append(Game.GuiStringTable.Format(stringId, param));
        }

        public static StringBuilder AppendGuiFormatLine(this StringBuilder sb, int stringId, params object[] param)
        {
            return sb.AppendLine(Game.GuiStringTable.Format(stringId, param));
        }

        public static StringBuilder AppendCatchFormat(this StringBuilder sb, string fstring, params object[] param)
        {
            return sb.Append(StringUtility.Format(fstring, param));
        }

        public static StringBuilder AppendCatchFormatLine(this StringBuilder sb, string fstring, params object[] param)
        {
            return sb.AppendLine(StringUtility.Format(fstring, param));
        }


        public static StringBuilder AppendDelimiter(this StringBuilder sb, string delimiter)
        {
            // Only a non-empty builder gets the delimiter, so appending items as
            // delimiter-then-item yields no leading separator.
            if (sb.Length > 0)
                sb.Append(delimiter);
            return sb;
        }


        /// <summary>
        /// Returns true if the builder is null, empty or holds only white space.
        /// </summary>
        public static bool IsNullOrWhitespace(StringBuilder str)
        {
            // Not declared with this, so it is called as
            // StringBuilderExtender.IsNullOrWhitespace(sb), not on the builder.
            if (str == null || str.Length == 0)
            {
                return true;
            }

            for (int index = 0; index < str.Length; index++)
            {
                if (!Char.IsWhiteSpace(str[index]))
                {
                    return false;
                }
            }

            return true;
        }
    }

    public class StringLengthComparer : IComparer<string>
    {
        /// <summary>
        /// One shared instance serves all callers, since the comparer holds no state.
        /// </summary>
        private static StringLengthComparer s_instance = new StringLengthComparer();

        public static StringLengthComparer Instance
        {
            get { return s_instance; }
        }

        public int Compare(string a, string b)
        {
            // Shorter strings sort first; strings of equal length compare as 0.
            return a.Length.CompareTo(b.Length);
        }
    }
}
