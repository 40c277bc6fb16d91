/*
 * Dictionary key pairing the raw input text with the GlossaryInsertParams used for it, so
 * AddUrlTags caches a separate result for each combination. Equality requires an ordinal string
 * match and equality of all three params fields.
 */
using System;

namespace Game
{
    public struct GlossaryCacheKey : IEquatable<GlossaryCacheKey>
    {
        public string BaseString;
        public GlossaryInsertParams Params;

        public GlossaryCacheKey(string str, GlossaryInsertParams insertParams)
        {
            BaseString = str;
            Params = insertParams;
        }

        public override int GetHashCode()
        {
            // Combines both parts; BaseString must be non-null, or GetHashCode throws.
            return BaseString.GetHashCode() + Params.GetHashCode() * 51;
        }

        public override bool Equals(object obj)
        {
            return (obj is GlossaryCacheKey) && Equals((GlossaryCacheKey)obj);
        }

        public bool Equals(GlossaryCacheKey other)
        {
            return other.BaseString == BaseString && other.Params == Params;
        }

        public static bool operator ==(GlossaryCacheKey a, GlossaryCacheKey b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(GlossaryCacheKey a, GlossaryCacheKey b)
        {
            return !a.Equals(b);
        }
    }
}
