/*
 * Compares, orders and hashes strings as file paths, treating backslash and slash as the same
 * character and ignoring case by upper-casing each character with the current culture. Every
 * Equals overload and the non-generic interfaces route to Compare(string, string) or
 * GetHashCode(string), and both normalize characters the same way, so paths that compare equal
 * always hash alike. Null arguments throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Onyx
{
    public class PathComparer : IEqualityComparer<string>, IComparer<string>, IComparer, IEqualityComparer
    {
        /// <summary>
        /// Shared instance; the class holds no state, so one object can serve every caller.
        /// </summary>
        public static readonly PathComparer Instance = new PathComparer();

        public PathComparer() { }

        #region IComparer Members
        public int Compare(object x, object y) { return Compare((string)x, (string)y); }
        #endregion

        #region IComparer<string> Members
        /// <summary>
        /// Compares normalized characters by code; when one path is a prefix of the other, the
        /// shorter sorts first. "a/B" against "A\b\c" matches over three characters and returns 3 -
        /// 5 = -2.
        /// </summary>
        public int Compare(string x, string y)
        {
            if (x == null) { throw new ArgumentNullException("x"); }
            if (y == null) { throw new ArgumentNullException("y"); }
            int sharedLength = Math.Min(x.Length, y.Length);
            for (int i = 0; i < sharedLength; i++)
            {
                char cx = x[i];
                char cy = y[i];
                if (cx == '\\')
                {
                    cx = '/';
                }
                else
                {
                    cx = Char.ToUpper(cx);
                }
                if (cy == '\\')
                {
                    cy = '/';
                }
                else
                {
                    cy = Char.ToUpper(cy);
                }
                if (cx != cy)
                {
                    return cx - cy;
                }
            }
            return x.Length - y.Length;
        }
        #endregion

        #region IEqualityComparer Members
        public new bool Equals(object x, object y) { return Compare(x, y) == 0; }
        #endregion

        #region IEqualityComparer<string> Members
        public new bool Equals(string x, string y) { return Compare(x, y) == 0; }
        #endregion

        #region IEqualityComparer Members
        public int GetHashCode(object obj) { return GetHashCode((string)obj); }
        #endregion

        #region IEqualityComparer<string> Members
        /// <summary>
        /// Runs two hash chains side by side: characters at even positions feed hash1 and those at
        /// odd positions feed hash2, each step multiplying by 33 and xoring in the character.
        /// Overflow wraps, as unchecked int arithmetic does.
        /// </summary>
        public int GetHashCode(string obj)
        {
            if (obj == null) { throw new ArgumentNullException("obj"); }

            // http://stackoverflow.com/questions/1660501/what-is-a-good-64bit-hash-function-in-c-sharp/1666303#1666303
            int hash1 = 5381;
            int hash2 = hash1;

            for (int i = 0, len = obj.Length; i < len; i++)
            {
                char c = obj[i];
                if (c == '\\')
                {
                    c = '/';
                }
                else
                {
                    c = Char.ToUpper(c);
                }
                hash1 = ((hash1 << 5) + hash1) ^ c;
                // Together with the loop's own step, this extra increment advances two characters
                // per pass; for "ab", 'A' goes into hash1 and 'B' into hash2.
                i++;
                if (i < len)
                {
                    c = obj[i];
                    if (c == '\\')
                    {
                        c = '/';
                    }
                    else
                    {
                        c = Char.ToUpper(c);
                    }
                    hash2 = ((hash2 << 5) + hash2) ^ c;
                }
                else
                {
                    break;
                }
            }

            // Folds both chains into one int; the multiplication also wraps on overflow.
            return hash1 + (hash2 * 1566083941);
        }
        #endregion
    }
}
