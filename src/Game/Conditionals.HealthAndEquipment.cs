/*
 * Script-callable true/false checks on abilities, health, party and object inventories, equipment
 * slots, soulbound items, the enchanting window and a minigame result. Each method turns a GUID
 * into a component or game data object, reads one value from it, and either returns a flag or
 * passes a number to CompareFloat or CompareInt with an operator chosen by the script. The
 * attributes on each method give the script editor its display name, category, parameter labels,
 * defaults and browser types. The health and ability checks use plain lookups and use the result
 * directly. The item, equipment and soulbind checks that take a GUID use Try lookups and return
 * false when nothing is found; IsNaked negates one of these, so it returns true in that case. No
 * state is kept between calls, so every call reads the current game state.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    //Scripting conditionals
    public static partial class Conditionals
    {
        /// <summary>
        /// Estimates the caster's average hit with the ability. It gathers the caster's damage
        /// adjustments into a throwaway DamageInfo, applies them to the minimum and maximum of the
        /// attack's damage range, and takes the midpoint. An ability with no attack counts as 0
        /// damage.
        /// </summary>
        [ConditionalScript("Ability Average Damage Is", "Conditionals\\Abilities")]
        [ScriptParam0("Caster", "The object casting the ability.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData)]
        [ScriptParam2("Operator", "Comparison operator.", Operator.EqualTo)]
        [ScriptParam3("Damage", "Value to compare against.", 10.0f)]
        public static bool AbilityAverageDamageIs(System.Guid casterGuid, System.Guid abilityGuid, Operator op, float target)
        {
            var casterStats = Scripts.GetComponentByGuid<CharacterStats>(casterGuid);
            var ability = Scripts.GetGameDataByGuid<GenericAbilityGameData>(abilityGuid);

            // The DamageInfo exists only to collect adjustments. Attacker is set so the caster's
            // stats can treat it as their own outgoing damage; Target is passed as it stands,
            // since nothing here assigns it.
            DamageInfo dummyInfo = new DamageInfo();
            dummyInfo.Attacker = casterStats.gameObject;
            // This has to run before the two AdjustDamage calls below, so that whatever it changes
            // on dummyInfo applies to both ends of the range.
            casterStats.AdjustDamageDealt(dummyInfo.Target, dummyInfo, null);

            float avgDamage = 0;
            // With no attack data, avgDamage stays 0, so for example "GreaterThan 0" fails and
            // "EqualTo 0" is decided by CompareFloat on 0.
            if (!DataObject.IsNullOrEmpty(ability.Attack))
            {
                // Float midpoint of the adjusted range. For example, if the adjusted minimum is 8
                // and the adjusted maximum is 14, then (8 + 14) / 2 = 11.
                avgDamage = (dummyInfo.AdjustDamage(ability.Attack.DamageData.GetMinimum(casterStats, ability.Attack, null)) + dummyInfo.AdjustDamage(ability.Attack.DamageData.GetMaximum(casterStats, ability.Attack, null))) / 2;
            }
            return CompareFloat(avgDamage, target, op);
        }

        /// <summary>
        /// Compares the attack's PenetrationRating as it is stored in the ability data, with no
        /// caster involved and no modifiers applied. An ability with no attack counts as 0.
        /// </summary>
        [ConditionalScript("Ability Penetration Rating Is", "Conditionals\\Abilities")]
        [ScriptParam0("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData)]
        [ScriptParam1("Operator", "Comparison operator.", Operator.EqualTo)]
        [ScriptParam2("Bypass", "Value to compare against.", 0.0f)]
        public static bool AbilityPenetrationRatingIs(System.Guid abilityGuid, Operator op, float target)
        {
            var ability = Scripts.GetGameDataByGuid<GenericAbilityGameData>(abilityGuid);
            float pen = 0;
            if (!DataObject.IsNullOrEmpty(ability.Attack))
            {
                pen = ability.Attack.PenetrationRating;
            }
            return CompareFloat(pen, target, op);
        }

        /// <summary>
        /// Gives a rough count of how many targets an ability can reach. An area attack uses its
        /// blast radius, a ranged attack uses its projectile count, and any other attack counts as
        /// one target. The result is then multiplied by the maximum number of bounces.
        /// </summary>
        [ConditionalScript("Ability Estimated Max Targets Is", "Conditionals\\Abilities")]
        [ScriptParam0("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData)]
        [ScriptParam1("Operator", "Comparison operator.", Operator.EqualTo)]
        [ScriptParam2("Targets", "Number rating to compare against.", 1)]
        public static bool AbilityEstimatedMaxTargetsIs(System.Guid abilityGuid, Operator op, int target)
        {
            var ability = Scripts.GetGameDataByGuid<GenericAbilityGameData>(abilityGuid);
            // Starting value for single-target attacks. It also stays in place when the ability
            // has no attack.
            int numTargets = 1;
            if (!DataObject.IsNullOrEmpty(ability.Attack))
            {
                if (ability.Attack is AttackAOEGameData)
                {
                    float radius = ((AttackAOEGameData)ability.Attack).BlastRadius;
                    // Area estimate divided by 4, rounded to the nearest integer. A radius of 2
                    // gives PI*4/4 ≈ 3.14, so 3 targets. A radius of 1 gives ≈ 0.79, so 1. A
                    // radius of 0.5 gives ≈ 0.20, so 0.
                    numTargets = Mathf.RoundToInt(Mathf.PI * radius * radius / 4);
                }
                else if (ability.Attack is AttackRangedGameData)
                {
                    // Each projectile counts as one target. For example, 3 projectiles give 3.
                    numTargets = ((AttackRangedGameData)ability.Attack).AttackRangedComponent.ProjectileCount;
                }

                // Bounces are queried with only the ability supplied and no character or context,
                // so the result comes from the data alone.
                int maxBounces = ability.Attack.GetMaxBounces(null, null, ability, false, null);
                // Only a positive bounce count multiplies the estimate. Zero leaves it unchanged
                // instead of wiping it to 0. For example, 3 projectiles with 2 bounces give 6.
                if (maxBounces > 0)
                {
                    numTargets *= maxBounces;
                }
            }
            return CompareInt(numTargets, target, op);
        }

        /// <summary>
        /// Compares the object's absolute CurrentHealth to healthValue. Use the percentage check
        /// below for a value relative to maximum health.
        /// </summary>
        [ConditionalScript("Is Health Value", "Conditionals\\Health")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Comparison operator.", Operator.EqualTo)]
        [ScriptParam2("Health Value", "Compare the object's statmina against this value.", 0.0f)]
        public static bool IsHealthValue(System.Guid objectGuid, GameData.Operator comparisonOperator, float healthValue)
        {
            var health = Scripts.GetComponentByGuid<Health>(objectGuid);
            return CompareFloat(health.CurrentHealth, healthValue, comparisonOperator);
        }

        /// <summary>
        /// The script supplies a percentage from 0 to 100, but the object's health is stored as a
        /// ratio.
        /// </summary>
        [ConditionalScript("Is Health Percentage", "Conditionals\\Health")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Comparison operator.", Operator.EqualTo)]
        [ScriptParam2("Health Percentage", "Compare the object's health against this percentage (0-100).", 0.0f)]
        public static bool IsHealthPercentage(System.Guid objectGuid, GameData.Operator comparisonOperator, float healthPercentage)
        {
            var health = Scripts.GetComponentByGuid<Health>(objectGuid);
            // The percentage is scaled to a ratio before comparing. For example, 25 becomes 0.25,
            // and "LessThan 25" is true when CurrentHealthRatio is below 0.25.
            return CompareFloat(health.CurrentHealthRatio, healthPercentage * 0.01f, comparisonOperator);
        }

        /// <summary>
        /// Returns the Health component's IsUnconscious flag as it is.
        /// </summary>
        [ConditionalScript("Is Unconscious", "Conditionals\\Health")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        public static bool IsUnconscious(System.Guid objectGuid)
        {
            var health = Scripts.GetComponentByGuid<Health>(objectGuid);
            return health.IsUnconscious;
        }

        /// <summary>
        /// Returns the Health component's IsDead flag as it is.
        /// </summary>
        [ConditionalScript("Is Dead", "Conditionals\\Health")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        public static bool IsDead(System.Guid objectGuid)
        {
            var health = Scripts.GetComponentByGuid<Health>(objectGuid);
            return health.IsDead;
        }

        /// <summary>
        /// Counts one item across every active primary party member, adding up each member's main
        /// inventory, quickbar inventory and equipped items. The total is then compared with
        /// itemCount.
        /// </summary>
        [ConditionalScript("Party Has Item Count", "Conditionals\\Items")]
        [ItemRequirement("itemGuid", "comparisonOperator", "itemCount")]
        [ScriptParam0("Item", "The item to check.", "", "b051b1a5-b45c-45ef-8db3-1eb49e8361d0", Scripts.BrowserType.GameData)]
        [ScriptParam1("Operator", "Comparison operator.", Operator.GreaterThanOrEqualTo)]
        [ScriptParam2("Count", "Compare the item count against this value.", 1)]
        public static bool IsItemCount(System.Guid itemGuid, GameData.Operator comparisonOperator, int itemCount)
        {
            Game.GameData.ItemGameData item = Scripts.TryGetGameDataByGuid<Game.GameData.ItemGameData>(itemGuid);
            // An item GUID that does not resolve gives false whatever the operator, even one like
            // "LessThan 1" that a count of zero would pass.
            if (DataObject.IsNullOrEmpty(item))
            {
                return false;
            }
            // The sum is kept in OnyxInt and cast to int only for the final comparison.
            OnyxInt numItems = 0;
            // With no PartyManager the loop is skipped and the count stays 0. That 0 is still
            // compared, so "LessThan 1" returns true.
            if (PartyManager.Instance != null)
            {
                var partyMembers = PartyManager.Instance.GetActivePrimaryPartyMembers();
                for (int i = 0; i < partyMembers.Count; i++)
                {
                    PartyMember member = partyMembers[i];
                    if (member.Inventory != null)
                    {
                        numItems += member.Inventory.GetItemCount(item);
                    }
                    if (member.QuickbarInventory != null)
                    {
                        numItems += member.QuickbarInventory.GetItemCount(item);
                    }
                    // Equipped items sit on a separate Equipment component, so they are added here
                    // apart from both inventories. For example, 2 in the pack, 1 on the quickbar
                    // and 1 worn give 4.
                    var equipment = member.GetComponent<Equipment>();
                    if (equipment != null)
                    {
                        numItems += equipment.GetItemCount(item);
                    }
                }
            }
            return CompareInt((int)numItems, itemCount, comparisonOperator);
        }

        /// <summary>
        /// The item GUID has to resolve to equippable data and the object has to have an Equipment
        /// component. If either is missing, the result is false.
        /// </summary>
        [ConditionalScript("Is Item Equipped", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Item", "The item to check.", "", "b051b1a5-b45c-45ef-8db3-1eb49e8361d0", Scripts.BrowserType.GameData)]
        public static bool IsItemEquipped(System.Guid objectGuid, System.Guid itemGuid)
        {
            Game.GameData.EquippableGameData equippable = Scripts.TryGetGameDataByGuid<Game.GameData.EquippableGameData>(itemGuid);
            if (!DataObject.IsNullOrEmpty(equippable))
            {
                var inv = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
                if (inv != null)
                {
                    return inv.CurrentItems.IsEquipped(equippable);
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the player character's Money with amount.
        /// </summary>
        [ConditionalScript("Player Has Money", "Conditionals\\Items")]
        [ScriptParam0("Operator", "Comparison operator.", Operator.GreaterThanOrEqualTo)]
        [ScriptParam1("Amount", "Compare the player's money against this value.", 1)]
        public static bool HasMoneyPlayer(Operator comparisonOperator, int amount)
        {
            PlayerInventory inventory = GameState.PlayerCharacter.Inventory;
            // A missing player inventory gives false for every operator. CompareInt is not reached
            // in that case.
            return inventory != null && CompareInt(inventory.Money, amount, comparisonOperator);
        }

        /// <summary>
        /// A fixed "at least" version of HasMoneyPlayer. For example, amount 50 is true when Money
        /// is 50 or more.
        /// </summary>
        [ConditionalScript("Player Has Money At Least", "Conditionals\\Items")]
        [MoneyRequirement()]
        [ScriptParam0("Amount", "Does the player have at least this amount of money?", 1)]
        public static bool CanGiveMoney(int amount)
        {
            return HasMoneyPlayer(Operator.GreaterThanOrEqualTo, amount);
        }

        /// <summary>
        /// Only the object's Inventory component is counted. Unlike the party count above, it skips
        /// quickbar and equipment. A missing item or a missing inventory gives false.
        /// </summary>
        [ConditionalScript("Object Has Item Count", "Conditionals\\Items")]
        [ScriptParam0("Object", "Object with an inventory.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Item", "The item to check.", "", "b051b1a5-b45c-45ef-8db3-1eb49e8361d0", Scripts.BrowserType.GameData)]
        [ScriptParam2("Operator", "Comparison operator.", Operator.GreaterThanOrEqualTo)]
        [ScriptParam3("Count", "Compare the item count against this value.", 1)]
        public static bool ObjectHasItemCount(System.Guid objectGuid, System.Guid itemGuid, Operator comparisonOperator, int itemCount)
        {
            Game.GameData.ItemGameData item = Scripts.TryGetGameDataByGuid<Game.GameData.ItemGameData>(itemGuid);
            if (!DataObject.IsNullOrEmpty(item))
            {
                var inv = Scripts.TryGetComponentByGuid<Inventory>(objectGuid);
                if (inv != null)
                {
                    return CompareInt((int)inv.GetItemCount(item), itemCount, comparisonOperator);
                }
            }
            return false;
        }

        /// <summary>
        /// Looks only at the primary weapon of the currently selected weapon set. Other weapon sets
        /// and the secondary slot are not checked.
        /// </summary>
        [ConditionalScript("Is Weapon Type Equipped In Primary Slot", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Weapon Type", "Type of Weapon", Game.GameData.WeaponType.None)]
        public static bool IsWeaponTypeEquippedInPrimarySlot(System.Guid objectGuid, Game.GameData.WeaponType weaponType)
        {
            Equipment stats = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            if (stats == null)
            {
                return false;
            }
            Game.Equippable item = stats.CurrentItems.GetSelectedWeaponSet().PrimaryWeapon;
            if ((item != null) && (item.EquipmentType == weaponType))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the chest slot is checked, and only an ArmorComponent on its item data decides the
        /// category.
        /// </summary>
        [ConditionalScript("Is Armor Type Equipped", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Armor Type", "Type of armor", Game.GameData.ArmorCategory.Light)]
        public static bool IsArmorTypeEquipped(System.Guid objectGuid, Game.GameData.ArmorCategory armorType)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            // This uses the Unity object's bool conversion, so a destroyed Equipment component
            // also returns false.
            if (!eq)
            {
                return false;
            }
            // An empty chest slot, or a chest item without an ArmorComponent, leaves armor null.
            // The check then returns false.
            Game.GameData.ArmorComponent armor = eq.CurrentItems.Chest == null ? null : eq.CurrentItems.Chest.ItemData.GetComponent(typeof(Game.GameData.ArmorComponent)) as Game.GameData.ArmorComponent;
            if (armor != null && armor.ArmorCategory == armorType)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when either slot of the selected weapon set holds a Weapon. An empty slot, or a
        /// slot holding some other Equippable, does not count.
        /// </summary>
        [ConditionalScript("Is Any Weapon Equipped", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        public static bool IsAnyWeaponEquipped(System.Guid objectGuid)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            if (eq != null)
            {
                // The "is Weapon" test is false for null, so an empty slot does not need its own
                // null check.
                return (eq.CurrentItems.GetSelectedWeaponSet().PrimaryWeapon is Weapon) || (eq.CurrentItems.GetSelectedWeaponSet().SecondaryWeapon is Weapon);
            }
            return false;
        }

        /// <summary>
        /// Same test as above, limited to the primary slot of the selected weapon set.
        /// </summary>
        [ConditionalScript("Is Any Weapon Equipped In Primary Slot", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        public static bool IsAnyWeaponEquippedInPrimarySlot(System.Guid objectGuid)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            if (eq != null)
            {
                return eq.CurrentItems.GetSelectedWeaponSet().PrimaryWeapon is Weapon;
            }
            return false;
        }

        /// <summary>
        /// Same test, limited to the secondary slot of the selected weapon set.
        /// </summary>
        [ConditionalScript("Is Any Weapon Equipped In Secondary Slot", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        public static bool IsAnyWeaponEquippedInSecondarySlot(System.Guid objectGuid)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            if (eq != null)
            {
                return eq.CurrentItems.GetSelectedWeaponSet().SecondaryWeapon is Weapon;
            }
            return false;
        }

        /// <summary>
        /// Checks the kind of eq.PrimaryAttack rather than the item in the slot. It is true when
        /// that attack is an AttackMelee.
        /// </summary>
        [ConditionalScript("Is Melee Weapon Equipped In Primary Slot", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptDisplayString("IsMeleeWeaponEquippedInPrimarySlotGetString")]
        public static bool IsMeleeWeaponEquippedInPrimarySlot(System.Guid objectGuid)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            if (eq != null)
            {
                return eq.PrimaryAttack is AttackMelee;
            }
            return false;
        }

        /// <summary>
        /// Display text for the condition, named by the ScriptDisplayString attribute. It returns
        /// the same GUI string table entry whatever the objectGuid is.
        /// </summary>
        public static string IsMeleeWeaponEquippedInPrimarySlotGetString(System.Guid objectGuid)
        {
            return GuiStringTable.GetText(1369);
        }

        /// <summary>
        /// Same approach as the melee check, true when PrimaryAttack is an AttackRanged.
        /// </summary>
        [ConditionalScript("Is Ranged Weapon Equipped In Primary Slot", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptDisplayString("IsRangedWeaponEquippedInPrimarySlotGetString")]
        public static bool IsRangedWeaponEquippedInPrimarySlot(System.Guid objectGuid)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);

            if (eq != null)
            {
                return eq.PrimaryAttack is AttackRanged;
            }
            return false;
        }

        /// <summary>
        /// Fixed GUI string table text for the ranged primary check, the same for any object.
        /// </summary>
        public static string IsRangedWeaponEquippedInPrimarySlotGetString(System.Guid objectGuid)
        {
            return GuiStringTable.GetText(1367);
        }

        /// <summary>
        /// Reads PrimaryWeapon and SecondaryWeapon directly on CurrentItems rather than through
        /// GetSelectedWeaponSet. It is true only when both are null. An object without Equipment
        /// returns false, not true.
        /// </summary>
        [ConditionalScript("Is Unarmed", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptDisplayString("IsUnarmed")]
        public static bool IsUnarmed(System.Guid objectGuid)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);

            if (eq != null)
            {
                return eq.CurrentItems.PrimaryWeapon == null && eq.CurrentItems.SecondaryWeapon == null;
            }
            return false;
        }

        /// <summary>
        /// Secondary version of the melee check, reading eq.SecondaryAttack.
        /// </summary>
        [ConditionalScript("Is Melee Weapon Equipped In Secondary Slot", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptDisplayString("IsMeleeWeaponEquippedInPrimarySlotGetString")]
        public static bool IsMeleeWeaponEquippedInSecondarySlot(System.Guid objectGuid)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            if (eq != null)
            {
                return eq.SecondaryAttack is AttackMelee;
            }
            return false;
        }

        /// <summary>
        /// Secondary version of the ranged check, reading eq.SecondaryAttack.
        /// </summary>
        [ConditionalScript("Is Ranged Weapon Equipped In Secondary Slot", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptDisplayString("IsRangedWeaponEquippedInPrimarySlotGetString")]
        public static bool IsRangedWeaponEquippedInSecondarySlot(System.Guid objectGuid)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);

            if (eq != null)
            {
                return eq.SecondaryAttack is AttackRanged;
            }
            return false;
        }

        /// <summary>
        /// Returns Equipment's IsWieldingTwoHandedWeapon. An object without Equipment gives false.
        /// </summary>
        [ConditionalScript("Is Two Hand Weapon Equipped", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        public static bool IsTwoHandWeaponEquipped(System.Guid objectGuid)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            if (eq != null)
            {
                return eq.IsWieldingTwoHandedWeapon;
            }
            return false;
        }

        /// <summary>
        /// Checks a chosen weapon set, not just the selected one. weaponSet is zero-based, so the
        /// first set is 0.
        /// </summary>
        [ConditionalScript("Is Melee Weapon In Weapon Set Primary Slot", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("WeaponSet", "Weapon Set to check (zero based)", 0)]
        public static bool IsMeleeWeaponInWeaponSetPrimarySlot(System.Guid objectGuid, int weaponSet)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            // An index at or past WeaponSetCount returns false instead of reaching WeaponSets. For
            // example, with 2 sets, index 2 fails here.
            if (eq != null && weaponSet < eq.WeaponSetCount)
            {
                Equippable weapon = eq.CurrentItems.WeaponSets[weaponSet].PrimaryWeapon;
                // The slot has to hold a Weapon whose Attack is an AttackMelee. Other Equippables
                // placed in a weapon slot fail.
                if ((weapon != null) && (weapon is Weapon) && (weapon.Attack is AttackMelee))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same as the primary version, but it reads SecondaryWeapon of the given set.
        /// </summary>
        [ConditionalScript("Is Melee Weapon In Weapon Set Secondary Slot", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("WeaponSet", "Weapon Set to check (zero based)", 0)]
        public static bool IsMeleeWeaponInWeaponSetSecondarySlot(System.Guid objectGuid, int weaponSet)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            if (eq != null && weaponSet < eq.WeaponSetCount)
            {
                Equippable weapon = eq.CurrentItems.WeaponSets[weaponSet].SecondaryWeapon;
                if ((weapon != null) && (weapon is Weapon) && (weapon.Attack is AttackMelee))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ranged version of the per-set check, which requires an AttackRanged on the primary
        /// weapon.
        /// </summary>
        [ConditionalScript("Is Ranged Weapon In Weapon Set Primary Slot", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("WeaponSet", "Weapon Set to check (zero based)", 0)]
        public static bool IsRangedWeaponInWeaponSetPrimarySlot(System.Guid objectGuid, int weaponSet)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            if (eq != null && weaponSet < eq.WeaponSetCount)
            {
                Equippable weapon = eq.CurrentItems.WeaponSets[weaponSet].PrimaryWeapon;
                if ((weapon != null) && (weapon is Weapon) && (weapon.Attack is AttackRanged))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ranged version of the per-set check for the secondary slot.
        /// </summary>
        [ConditionalScript("Is Ranged Weapon In Weapon Set Secondary Slot", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("WeaponSet", "Weapon Set to check (zero based)", 0)]
        public static bool IsRangedWeaponInWeaponSetSecondarySlot(System.Guid objectGuid, int weaponSet)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            if (eq != null && weaponSet < eq.WeaponSetCount)
            {
                Equippable weapon = eq.CurrentItems.WeaponSets[weaponSet].SecondaryWeapon;
                if ((weapon != null) && (weapon is Weapon) && (weapon.Attack is AttackRanged))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Per-set version of the weapon type check. The item has to be a Weapon and its
        /// EquipmentType must equal weaponType.
        /// </summary>
        [ConditionalScript("Is Weapon Type In Weapon Set Primary Slot", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("WeaponSet", "Weapon Set to check (zero based)", 0)]
        [ScriptParam2("Weapon Type", "Type of Weapon", Game.GameData.WeaponType.None)]
        public static bool IsWeaponTypeInWeaponSetPrimarySlot(System.Guid objectGuid, int weaponSet, Game.GameData.WeaponType weaponType)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            if (eq != null && weaponSet < eq.WeaponSetCount)
            {
                Equippable weapon = eq.CurrentItems.WeaponSets[weaponSet].PrimaryWeapon;
                if ((weapon != null) && (weapon is Weapon) && (weapon.EquipmentType == weaponType))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The lock flag lives on CharacterStats, not on Equipment. A missing or destroyed
        /// component gives false through Unity's bool conversion.
        /// </summary>
        [ConditionalScript("Is Equipment Locked", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        public static bool IsEquipmentLocked(System.Guid objectGuid)
        {
            CharacterStats c = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
            return c && c.IsEquipmentLocked;
        }

        /// <summary>
        /// Each link in the chain is checked for null. A GrimoireOrTrinket slot that holds an item
        /// which is not a grimoire gives false.
        /// </summary>
        [ConditionalScript("Has Grimoire", "Conditionals\\Items")]
        [ScriptParam0("Object", "Object to check if any grimoire is equipped.", "", Scripts.BrowserType.ObjectGuid)]
        public static bool HasGrimoire(System.Guid objectGuid)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            if (eq != null && eq.CurrentItems != null && eq.CurrentItems.GrimoireOrTrinket != null && eq.CurrentItems.GrimoireOrTrinket.IsGrimoire)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns Equipment's HasShieldEquipped result once the component is known to exist.
        /// </summary>
        [ConditionalScript("Is Shield Equipped", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        public static bool IsShieldEquipped(System.Guid objectGuid)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            if (eq == null)
            {
                return false;
            }
            return eq.HasShieldEquipped();
        }

        /// <summary>
        /// Any item in the chest slot counts, whatever its armor category. Other slots are not
        /// looked at.
        /// </summary>
        [ConditionalScript("Is Armor Equipped", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        public static bool IsArmorEquipped(System.Guid objectGuid)
        {
            Equipment eq = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            if (eq != null && eq.CurrentItems != null && eq.CurrentItems.Chest != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A straight negation of IsArmorEquipped. An object with no Equipment component, or a GUID
        /// that does not resolve, therefore counts as naked.
        /// </summary>
        [ConditionalScript("Is Naked", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        public static bool IsNaked(System.Guid objectGuid)
        {
            return !IsArmorEquipped(objectGuid);
        }

        [ConditionalScript("Is Soulbind Item Stage", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Comparison operator.", Operator.GreaterThanOrEqualTo)]
        [ScriptParam2("Stage", "Compare the item soulbind stage against this value.", 0)]
        public static bool IsSoulbindStage(System.Guid objectGuid, GameData.Operator comparisonOperator, int stage)
        {
            //Get the talking item
            var talkingItem = Scripts.TryGetComponentByGuid<TalkingItem>(objectGuid);

            // An object with no TalkingItem gives false before CompareInt runs. For example,
            // "GreaterThanOrEqualTo 0" still fails for such an object.
            return talkingItem && CompareInt(talkingItem.GetSoulbindStage(), stage, comparisonOperator);
        }

        /// <summary>
        /// Compares the progress count for one unlock type of the item's current soulbind stage. A
        /// missing TalkingItem gives false.
        /// </summary>
        [ConditionalScript("Is Soulbind Item Progress", "Conditionals\\Items")]
        [ScriptParam0("Object", "object", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Type", "UnlockType.", GameData.SoulbindUnlockType.Kills)]
        [ScriptParam2("Operator", "Comparison operator.", Operator.GreaterThanOrEqualTo)]
        [ScriptParam3("Progress", "Compare the current stage progress count against this value.", 0)]
        public static bool IsSoulbindProgress(System.Guid objectGuid, SoulbindUnlockType type, GameData.Operator comparisonOperator, int progress)
        {
            //Get the talking item
            var talkingItem = Scripts.TryGetComponentByGuid<TalkingItem>(objectGuid);

            return talkingItem && CompareInt(talkingItem.GetSoulbindProgress(type), progress, comparisonOperator);
        }

        /// <summary>
        /// The three recipe checks read the item from the enchanting window. ScriptEnchantTarget is
        /// used when it holds an Equippable; otherwise EnchantTarget is used. If there is no window
        /// instance, or neither target is an Equippable, the result is false.
        /// </summary>
        [ConditionalScript("(Recipe) Is Unique", "Conditionals\\Items")]
        public static bool IsUnique()
        {
            if (Game.UI.UISingletonHudWindow<Game.UI.UIEnchantingManager>.Instance == null)
                return false;

            // The "as" cast turns a target that is not an Equippable into null, so that target is
            // skipped rather than throwing.
            Game.Equippable tempItem = Game.UI.UISingletonHudWindow<Game.UI.UIEnchantingManager>.Instance.ScriptEnchantTarget as Game.Equippable;

            Game.Equippable item = Game.UI.UISingletonHudWindow<Game.UI.UIEnchantingManager>.Instance.EnchantTarget as Game.Equippable;

            // ScriptEnchantTarget wins whenever it is set. EnchantTarget is then ignored, even
            // when it names a different item.
            if (tempItem != null)
                return tempItem.EquippableGameData.IsUnique;

            return item != null && item.EquippableGameData.IsUnique;
        }

        /// <summary>
        /// Same target choice as IsUnique. An item counts as soulbound when its equippable data has
        /// a SoulbindComponent.
        /// </summary>
        [ConditionalScript("(Recipe) Is Soulbound", "Conditionals\\Items")]
        public static bool IsSoulbound()
        {
            if (Game.UI.UISingletonHudWindow<Game.UI.UIEnchantingManager>.Instance == null)
                return false;

            Game.Equippable tempItem = Game.UI.UISingletonHudWindow<Game.UI.UIEnchantingManager>.Instance.ScriptEnchantTarget as Game.Equippable;

            Game.Equippable item = Game.UI.UISingletonHudWindow<Game.UI.UIEnchantingManager>.Instance.EnchantTarget as Game.Equippable;

            if (tempItem != null)
                return tempItem.EquippableGameData.GetComponent<SoulbindComponent>() != null;

            return (item != null && item.EquippableGameData.GetComponent<SoulbindComponent>() != null);
        }

        /// <summary>
        /// Same target choice as IsUnique. It checks whether the chosen item already has the given
        /// item mod.
        /// </summary>
        [ConditionalScript("(Recipe) Has Item Mod", "Conditionals\\Items")]
        [ScriptParam0("Item Mod", "The item mod to check.", "", "8fdce117-e860-4ebc-8f36-6ce55c49f13c", Scripts.BrowserType.GameData)]

        public static bool HasItemMod(System.Guid itemModGuid)
        {
            if (Game.UI.UISingletonHudWindow<Game.UI.UIEnchantingManager>.Instance == null)
                return false;

            Game.Equippable tempItem = Game.UI.UISingletonHudWindow<Game.UI.UIEnchantingManager>.Instance.ScriptEnchantTarget as Game.Equippable;

            Game.Equippable item = Game.UI.UISingletonHudWindow<Game.UI.UIEnchantingManager>.Instance.EnchantTarget as Game.Equippable;

            Game.GameData.ItemModGameData itemMod = Scripts.TryGetGameDataByGuid<Game.GameData.ItemModGameData>(itemModGuid);
            // A mod GUID that does not resolve gives false before either target is examined.
            if (DataObject.IsNullOrEmpty(itemMod))
            {
                return false;
            }

            if (tempItem != null)
                return tempItem.HasItemMod(itemMod);

            return item != null && item.HasItemMod(itemMod);
        }

        /// <summary>
        /// Reads only the first entry of ContestantRolls and compares its ResultType with result.
        /// The other entries are not checked.
        /// </summary>
        [ConditionalScript("Dozens Game Player Result Is", "Conditionals\\Minigame")]
        [ScriptParam0("Result", "Result to check for.", Game.Minigames.Dozens.Result.TALKERS)]
        public static bool DozensGamePlayerResultIs(Game.Minigames.Dozens.Result result)
        {
            return Game.Minigames.Dozens.ContestantRolls[0].ResultType == result;
        }
    }
}
