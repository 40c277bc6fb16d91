/*
 * Answers weapon specialization questions from the global game settings: whether a weapon type
 * belongs to a specialization category, the category's weapon names as one display string, and how
 * a character's specialization abilities scale an attack's damage. The category lists are read
 * from the settings on every call.
 */
using Game.GameData;
using System;
using UnityEngine;

namespace Game
{
    public static class WeaponSpecializationData
    {
        public static bool IsWeaponTypeOnList(WeaponType type, WeaponSpecializationCatagory category)
        {
            // The array order must match the category enum's numeric values, because the lookup
            // below indexes it by casting the category to int.
            WeaponTypeStructure[][] structs =
            {
                GlobalGameSettingsGameData.Instance.AdventurerWeaponTypes,
                GlobalGameSettingsGameData.Instance.KnightWeaponTypes,
                GlobalGameSettingsGameData.Instance.NobleWeaponTypes,
                GlobalGameSettingsGameData.Instance.PeasantWeaponTypes,
                GlobalGameSettingsGameData.Instance.RuffianWeaponTypes,
                GlobalGameSettingsGameData.Instance.SoldierWeaponTypes,
            };

            foreach (WeaponTypeStructure wts in structs[((int)category)])
                if (wts.WeaponType == type) return true;

            return false;
        }

        public static string GetWeaponTypeList(WeaponSpecializationCatagory category)
        {
            WeaponTypeStructure[] wtList = null;

            // A category with no case here leaves wtList null, and the method then returns an
            // empty string.
            switch (category)
            {
                case WeaponSpecializationCatagory.Adventurer: wtList = GlobalGameSettingsGameData.Instance.AdventurerWeaponTypes; break;
                case WeaponSpecializationCatagory.Knight: wtList = GlobalGameSettingsGameData.Instance.KnightWeaponTypes; break;
                case WeaponSpecializationCatagory.Noble: wtList = GlobalGameSettingsGameData.Instance.NobleWeaponTypes; break;
                case WeaponSpecializationCatagory.Peasant: wtList = GlobalGameSettingsGameData.Instance.PeasantWeaponTypes; break;
                case WeaponSpecializationCatagory.Ruffian: wtList = GlobalGameSettingsGameData.Instance.RuffianWeaponTypes; break;
                case WeaponSpecializationCatagory.Soldier: wtList = GlobalGameSettingsGameData.Instance.SoldierWeaponTypes; break;
            }

            if (wtList != null)
                return TextUtils.FuncJoin
                (
                    (WeaponTypeStructure wt) => CustomGameDataLookup.GetWeaponTypeGameDataObject(wt.WeaponType).GetDisplayName(),
                    wtList,
                    GuiStringTable.Comma()
                );

            return String.Empty;
        }

        public static AdjustedValue AddWeaponSpecialization(AdjustedValue damageAmount, CharacterStats attacker, AttackBase attack, StatBreakdown breakdown = null)
        {
            // Damage comes back unchanged when there is no attacker or the attack has no
            // originating weapon.
            if (attacker == null)
                return damageAmount;

            Weapon weapon = attack == null ? null : attack.WeaponOrigin;
            if (weapon == null)
                return damageAmount;

            if (weapon.IsUniversalType)
            {
                // Universal weapons take the best bonus across all specialization categories.
                float[] categoryBonuses = new float[6];
                // Within a category the bonuses add: two Knight specializations of 1.15 and 1.10
                // total 0.25, giving a category multiplier of 1.25 rather than 1.265. The array
                // size of six assumes category values from 0 to 5.
                foreach (WeaponSpecialization specialization in attacker.AbilityList.FindAbilitiesByType<WeaponSpecialization>())
                    categoryBonuses[(int)specialization.WeaponSpecializationAbilityData.SpecializationCategory] += specialization.WeaponSpecializationAbilityData.BonusDamageMult - 1f;

                // Each category's candidate includes the +1, so a category with no specialization
                // offers 1. With a Knight total of 1.25 and a Soldier total of 1.2, only 1.25 is
                // applied.
                float bestMultiplier = 0f;
                for (int i = 0; i < categoryBonuses.Length; i++)
                    bestMultiplier = Mathf.Max(bestMultiplier, categoryBonuses[i] + 1f);

                damageAmount.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, bestMultiplier, StringTableType.Gui, -1));
            }
            else
            {
                // Each applying specialization multiplies the damage separately and adds its own
                // breakdown entry, so 1.15 and 1.10 compound to 1.265.
                foreach (WeaponSpecialization specialization in attacker.AbilityList.FindAbilitiesByType<WeaponSpecialization>())
                    if (WeaponSpecialization.WeaponSpecializationApplies(attack, specialization.WeaponSpecializationAbilityData.SpecializationCategory))
                        damageAmount.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, specialization.WeaponSpecializationAbilityData.BonusDamageMult, specialization));
            }

            return damageAmount;
        }
    }
}
