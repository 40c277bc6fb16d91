/*
 * Describes how AddUrlTags should link a text: which meta-categories to link, one entry to leave
 * unlinked, and replace flags such as UseCache and FirstOnly. Static presets cover common
 * combinations, while Ignore builds params that allow every category but skip a given entry. Value
 * equality and hashing let it serve inside GlossaryCacheKey.
 */
using System;

namespace Game
{
    public struct GlossaryInsertParams : IEquatable<GlossaryInsertParams>
    {
        /// <summary>
        /// Casting UInt16.MaxValue sets the low 16 bits, so any category flag within them passes
        /// the overlap test in AddUrlTags.
        /// </summary>
        public const GameData.GlossaryMetaCategory AllCategories = (GameData.GlossaryMetaCategory)UInt16.MaxValue;

        /// <summary>
        /// These presets are ordinary static fields, so assigning to one changes it for every later
        /// user.
        /// </summary>
        public static GlossaryInsertParams ForAll = ForCategories(AllCategories, 0);
        public static GlossaryInsertParams ForAllCached = ForCategories(AllCategories, GlossaryReplaceFlags.UseCache);
        public static GlossaryInsertParams ForMechanics = ForCategories(GameData.GlossaryMetaCategory.Mechanics, 0);
        public static GlossaryInsertParams ForMechanicsCached = ForCategories(GameData.GlossaryMetaCategory.Mechanics, GlossaryReplaceFlags.UseCache);
        /// <summary>
        /// The Lore presets use FirstOnly, so each lore entry is linked at most once per text
        /// outside &lt;g&gt; scopes.
        /// </summary>
        public static GlossaryInsertParams ForLore = ForCategories(GameData.GlossaryMetaCategory.Lore, GlossaryReplaceFlags.FirstOnly);
        public static GlossaryInsertParams ForLoreCached = ForCategories(GameData.GlossaryMetaCategory.Lore, GlossaryReplaceFlags.UseCache | GlossaryReplaceFlags.FirstOnly);
        public static GlossaryInsertParams ForAllFirstOnly = ForCategories(AllCategories, GlossaryReplaceFlags.FirstOnly);

        public GameData.GlossaryMetaCategory UseCategories;
        public GameData.GlossaryEntryGameData Ignored;
        public GlossaryReplaceFlags Flags;

        public static GlossaryInsertParams ForCategories(GameData.GlossaryMetaCategory categories, GlossaryReplaceFlags flags)
        {
            // Ignored is set to GlossaryEntryGameData.Empty rather than left at its default,
            // because AddUrlTags compares each entry's ID with Ignored.ID.
            return new GlossaryInsertParams { UseCategories = categories, Ignored = GameData.GlossaryEntryGameData.Empty, Flags = flags };
        }

        public static GlossaryInsertParams Ignore(GameData.GlossaryEntryGameData ignore, GlossaryReplaceFlags flags)
        {
            return new GlossaryInsertParams { UseCategories = AllCategories, Ignored = ignore, Flags = flags };
        }


        public bool Equals(GlossaryInsertParams other)
        {
            // All three fields take part, matching GetHashCode, so equal params always hash alike.
            return UseCategories == other.UseCategories && Ignored == other.Ignored && Flags == other.Flags;
        }

        public override bool Equals(object obj)
        {
            return obj is GlossaryInsertParams && Equals((GlossaryInsertParams)obj);
        }

        public static bool operator ==(GlossaryInsertParams a, GlossaryInsertParams b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(GlossaryInsertParams a, GlossaryInsertParams b)
        {
            return !a.Equals(b);
        }


        public override int GetHashCode()
        {
            return UseCategories.GetHashCode() + Ignored.GetHashCode() * 13 + Flags.GetHashCode() * 31;
        }
    }
}
