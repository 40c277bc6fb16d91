/*
 * What a TargetType lets an attack or effect affect, seen as a set of kinds of character: the caster
 * itself, its other allies, neutral characters and hostile ones. All is every kind, Ally is the caster
 * and its allies, Friendly adds neutrals, NotSelf is everyone else, and so on. Layering one type over
 * another keeps what both allow.
 */
using System;

namespace Game.GameData
{
    public static class TargetTypeUtils
    {
        [Flags]
        private enum Kinds
        {
            None = 0,
            Self = 1,
            OtherAlly = 2,
            Neutral = 4,
            Hostile = 8,
        }

        private static Kinds GetKinds(TargetType type)
        {
            switch (type)
            {
                case TargetType.All: return Kinds.Self | Kinds.OtherAlly | Kinds.Neutral | Kinds.Hostile;
                case TargetType.Hostile: return Kinds.Hostile;
                case TargetType.Ally: return Kinds.Self | Kinds.OtherAlly;
                case TargetType.AllyNotSelf: return Kinds.OtherAlly;
                case TargetType.AllyNotSelfOrHostile: return Kinds.OtherAlly | Kinds.Hostile;
                case TargetType.Self: return Kinds.Self;
                case TargetType.NotSelf: return Kinds.OtherAlly | Kinds.Neutral | Kinds.Hostile;
                case TargetType.Friendly: return Kinds.Self | Kinds.OtherAlly | Kinds.Neutral;
                default: return Kinds.None;
            }
        }

        /// <summary>The target type restricted by a layer type (None leaves it as it is); the type that allows what both allow.</summary>
        public static TargetType LayerTargetTypes(TargetType type, TargetType layer)
        {
            if (layer == TargetType.None)
            {
                return type;
            }
            Kinds both = GetKinds(type) & GetKinds(layer);
            foreach (TargetType candidate in Enum.GetValues(typeof(TargetType)))
            {
                if (GetKinds(candidate) == both)
                {
                    return candidate;
                }
            }
            return both == Kinds.None ? TargetType.None : type;
        }

        public static bool ValidTargetNone(TargetType type) { return GetKinds(type) == Kinds.None; }

        /// <summary>Affects anyone.</summary>
        public static bool ValidTargetAny(TargetType type) { return type == TargetType.All; }

        /// <summary>Affects only the caster.</summary>
        public static bool ValidTargetSelf(TargetType type) { return GetKinds(type) == Kinds.Self; }

        public static bool ValidTargetAlly(TargetType type) { return (GetKinds(type) & Kinds.OtherAlly) != 0; }

        public static bool ValidTargetHostile(TargetType type) { return (GetKinds(type) & Kinds.Hostile) != 0; }

        /// <summary>Affects allies or neutrals but never hostiles.</summary>
        public static bool ValidTargetFriendly(TargetType type)
        {
            Kinds kinds = GetKinds(type);
            return (kinds & (Kinds.OtherAlly | Kinds.Neutral)) != 0 && (kinds & Kinds.Hostile) == 0;
        }

        /// <summary>The target type as words for ability descriptions ("Ally Not Self" reads "ally not self").</summary>
        public static string GetValidTargetString(TargetType type)
        {
            return System.Text.RegularExpressions.Regex.Replace(type.ToString(), "(?<=[a-z])(?=[A-Z])", " ").ToLowerInvariant();
        }
    }
}
