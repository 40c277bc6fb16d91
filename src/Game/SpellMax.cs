/*
 * Computes how many spells of a given level a character may cast for a class, using a
 * per-power-level table on the class data, and from that the highest spell level available.
 * Max-level queries walk spell levels upward and stop at the first level whose cast count is zero.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public static class SpellMax
    {
        public static OnyxInt GetSpellCastMax(CharacterStats caster, CharacterClassGameData spellClass, int spellLevel)
        {
            // A null caster or a spell level below 1 means no limit.
            OnyxInt retVal = OnyxInt.PositiveInfinity;
            if ((caster != null) && (spellLevel >= 1))
            {
                retVal = SpellCastMaxLookup(spellClass, caster.GetClassPowerLevel(spellClass), spellLevel);
                // A table value of -1 stands for unlimited casts; a zero stays zero, so bonus
                // casts are never added to a level the table closes.
                if (retVal == -1)
                    retVal = OnyxInt.PositiveInfinity;

                if (retVal > 0)
                    retVal += caster.GetBonusSpellCasts(spellClass, spellLevel);
            }

            return retVal;
        }

        public static int GetMaxSpellLevel(CharacterStats caster)
        {
            int retVal = 0;

            // Returns the highest level over all classes the caster has, or 0 if it has none.
            var allClasses = CustomGameDataLookup.GetAllClasses();
            for (int i = 0; i < allClasses.Count; i++)
            {
                if (caster.HasClass(allClasses[i]))
                {
                    retVal = Mathf.Max(retVal, GetMaxSpellLevel(caster, allClasses[i]));
                }
            }
            return retVal;
        }

        public static int GetMaxSpellLevel(CharacterStats caster, CharacterClassGameData spellClass)
        {
            for (int i = 1; i <= GlobalGameSettingsGameData.Instance.MaxSpellLevel; ++i)
            {
                // E.g. counts 4, 3, 0 for levels 1 to 3 return 2; if no level returns zero, the
                // configured maximum is returned.
                if (GetSpellCastMax(caster, spellClass, i) == 0)
                {
                    return i -1;
                }
            }

            return GlobalGameSettingsGameData.Instance.MaxSpellLevel;
        }


        private static int SpellCastMaxLookup(CharacterClassGameData casterClass, int casterLevel, int spellLevel)
        {
            if (!casterClass.IsNullOrEmpty() && (casterClass.SpellcastsByPowerLevel.Length > 0))
            {
                // Power levels 1 and below read row 0, and levels past the table reuse the last
                // row; e.g. power 25 with 20 rows reads row 19.
                var casterLevelIndex = Mathf.Max(0, casterLevel - 1);
                if (casterLevelIndex >= casterClass.SpellcastsByPowerLevel.Length)
                    casterLevelIndex = casterClass.SpellcastsByPowerLevel.Length - 1;

                // high caster levels have had their spell levels cutoff 
                if (spellLevel-1 >= casterClass.SpellcastsByPowerLevel[casterLevelIndex].Values.Count)
                {
                    return 0;
                }

                return casterClass.SpellcastsByPowerLevel[casterLevelIndex].Values[spellLevel-1];
            }

            return 0;
        }

    }

}
