/*
 * Compares enum values by their int conversion, compiled once per TEnum as an expression and
 * cached in a static field of the nested generic helper. Equals compares the two ints and
 * GetHashCode returns the int itself, so a value of 3 hashes to 3. The struct has no fields, so
 * default(EnumEqualityComparer<TEnum>) is ready to use.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection.Emit;

namespace Onyx
{
    public struct EnumEqualityComparer<TEnum> : IEqualityComparer<TEnum> where TEnum : struct
    {
        private static class NoBoxHelper
        {
            private static readonly Func<TEnum, int> _wrapper;

            static NoBoxHelper()
            {
                var xExpr = Expression.Parameter(typeof(TEnum));
                // ConvertChecked makes the conversion throw OverflowException for an underlying
                // value outside int's range.
                var xCast = Expression.ConvertChecked(xExpr, typeof(int));
                _wrapper = Expression.Lambda<Func<TEnum, int>>(xCast, xExpr).Compile();
            }

            public static int ToInt(TEnum enu)
            {
                return _wrapper(enu);
            }
        }

        public bool Equals(TEnum firstEnum, TEnum secondEnum)
        {
            return NoBoxHelper.ToInt(firstEnum) == NoBoxHelper.ToInt(secondEnum);
        }

        public int GetHashCode(TEnum firstEnum)
        {
            return NoBoxHelper.ToInt(firstEnum);
        }
    }
}
