/*
 * Holds the static yes-or-no checks that scripts can call. Each check carries a ConditionalScript
 * attribute with a display name and a category path, plus ScriptParam attributes that give every
 * argument a label, a description and a default. The ship duel checks read live state from the
 * ShipDuelManager.Instance singleton: its CurrentState, per-ship configurations and states, and
 * the LastResult array of volley outcomes. The targeting filter checks turn GUIDs into components
 * through Scripts.TryGetComponentByGuid and return false when the component is not found; several
 * of them treat SpecialCharacterInstanceID.ThisGuid as the acting character. Numeric tests go
 * through CompareInt or CompareFloat, always passing the measured value first and the script's
 * value second. Two of the lists used here, s_abilityList and s_statusEffectInstances, are static
 * and shared, so each method empties them before filling them and again after scanning them.
 */
using System;
using UnityEngine;

namespace Game
{
	public static partial class Conditionals
    {

		/// <summary>
		/// True once the current duel distance reaches the configured RetreatDistance. The test
		/// uses &gt;=, so a distance exactly equal to the threshold already counts: a distance of
		/// 300 against a RetreatDistance of 300 returns true.
		/// </summary>
		[ConditionalScript("Is At Ship Retreat Distance", "Conditionals\\Ship Duel")]        
		public static bool IsAtShipRetreatDistance()
        {
            return ShipDuelManager.Instance.CurrentState.Distance >= GameData.ShipDuelSettingsGameData.Instance.RetreatDistance;
        }

        /// <summary>
        /// Asks the manager for the participant's ship type and tests plain equality. The default
        /// type None only matches a ship that the manager also reports as None.
        /// </summary>
        [ConditionalScript("Is Ship Type", "Conditionals\\Ship Duel")]
        [ScriptParam0("Target", "The ship to test", ShipDuelParticipant.Player)]
        [ScriptParam1("Type", "The ship type to test against.", GameData.ShipType.None)]     
        public static bool IsShipType(ShipDuelParticipant target, GameData.ShipType shipType)
        {
            return (ShipDuelManager.Instance.GetShipType(target) == shipType);
        }

        /// <summary>
        /// Reads DeathType from the participant's ship in the current duel state. IsShipExploded is
        /// built on this check with the Exploded value fixed.
        /// </summary>
        [ConditionalScript("Is Ship Death Type", "Conditionals\\Ship Duel")]
        [ScriptParam0("Target", "Which ship to test.", ShipDuelParticipant.Player)]
        [ScriptParam1("Type", "Status to test for.", ShipDeathType.Exploded)]
        public static bool IsShipDeathType(ShipDuelParticipant target, ShipDeathType deathType)
        {
            return (ShipDuelManager.Instance.CurrentState.GetShip(target).DeathType == deathType);
        }

        /// <summary>
        /// Compares absolute hull health taken from the ship configuration, not from the duel
        /// ShipState that the ratio checks below use. For example, a CurrentHullHealth of 40 tested
        /// GreaterThanOrEqualTo 0 goes to CompareInt as (40, 0, op).
        /// </summary>
        [ConditionalScript("Is Current Hull Health Value", "Conditionals\\Ship Duel")]
        [ScriptParam0("Target", "Which ship to test the hull health of.", ShipDuelParticipant.Player)]
        [ScriptParam1("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo)]
        [ScriptParam2("Value", "Value to test the health against.", 0)]
        public static bool IsCurrentHullHealthValue(ShipDuelParticipant target, GameData.Operator comparisonOperator, int value)
        {
            int health = ShipDuelManager.Instance.GetShipConfiguration(target).CurrentHullHealth;
            return CompareInt(health, value, comparisonOperator);
        }

        /// <summary>
        /// Same pattern as the hull value check, but reads CurrentSailHealth from the participant's
        /// ship configuration.
        /// </summary>
        [ConditionalScript("Is Current Sail Health Value", "Conditionals\\Ship Duel")]
        [ScriptParam0("Target", "Which ship to test the sail health of.", ShipDuelParticipant.Player)]
        [ScriptParam1("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo)]
        [ScriptParam2("Value", "Value to test the health against.", 0)]
        public static bool IsCurrentSailHealthValue(ShipDuelParticipant target, GameData.Operator comparisonOperator, int value)
        {
            int health = ShipDuelManager.Instance.GetShipConfiguration(target).CurrentSailHealth;
            return CompareInt(health, value, comparisonOperator);
        }

        /// <summary>
        /// Filed under the "Conditionals\\Ships" category rather than "Ship Duel", so it appears in
        /// a different group. The ratio comes from the participant's ShipState and is compared as a
        /// float. With the defaults, the test is "ratio less than 1".
        /// </summary>
        [ConditionalScript("Is Current Hull Health Ratio", "Conditionals\\Ships")]
        [ScriptParam0("Ship", "The ship to test.", ShipDuelParticipant.Player)]
        [ScriptParam1("Operator", "Comparison operator.", GameData.Operator.LessThan)]
        [ScriptParam2("Value", "Compare the ship's current health ratio against this value.", 1)]
        public static bool IsShipHullHealthRatio(ShipDuelParticipant ship, GameData.Operator comparisonOperator, float ratio)
        {
            ShipState shipState = ShipDuelManager.Instance.GetShipState(ship);
            return CompareFloat(shipState.CurrentHullHealthRatio, ratio, comparisonOperator);
        }

        /// <summary>
        /// Sail version of the hull ratio check. It reads CurrentSailHealthRatio from the same
        /// ShipState source and uses the same LessThan 1 defaults.
        /// </summary>
        [ConditionalScript("Is Current Sail Health Ratio", "Conditionals\\Ships")]
        [ScriptParam0("Ship", "The ship to test.", ShipDuelParticipant.Player)]
        [ScriptParam1("Operator", "Comparison operator.", GameData.Operator.LessThan)]
        [ScriptParam2("Value", "Compare the ship's current health ratio against this value.", 1)]
        public static bool IsShipSailHealthRatio(ShipDuelParticipant ship, GameData.Operator comparisonOperator, float ratio)
        {
            ShipState shipState = ShipDuelManager.Instance.GetShipState(ship);
            return CompareFloat(shipState.CurrentSailHealthRatio, ratio, comparisonOperator);
        }

        /// <summary>
        /// Works outside combat as well as in a duel, by choosing where the injured ratio comes
        /// from. The defaults (GreaterThan 0) make this true as soon as any crew member counts as
        /// injured.
        /// </summary>
        [ConditionalScript("Is Injured Crew Ratio", "Conditionals\\Ships")]
        [ScriptParam0("Ship", "The ship to test.", ShipDuelParticipant.Player)]
        [ScriptParam1("Operator", "Comparison operator.", GameData.Operator.GreaterThan)]
        [ScriptParam2("Value", "Compare the ship's current health ratio against this value.", 0)]
        public static bool IsShipInjuredCrewRatio(ShipDuelParticipant ship, GameData.Operator comparisonOperator, float ratio)
        {
            float injuredRatio;
            // Inside a combat encounter, the ratio comes from the duel's per-ship state for the
            // given participant.
            if(ShipDuelManager.IsInCombatEncounter())
            {
                // Combat encounters use the current ship duel state.
                ShipState shipState = ShipDuelManager.Instance.GetShipState(ship);
                injuredRatio = shipState.CurrentInjuredCrewRatio;
            }
            else
            {
                // Outside combat, the ratio is always computed from the active player ship,
                // whatever value the ship parameter holds.
                ShipConfiguration playerShip = ShipManager.Instance.GetActivePlayerShip();
                // The cast to float happens before the division so that it is not integer
                // division. For example, 3 injured out of 12 crew gives 0.25 here, where 3 / 12 in
                // integers would give 0.
                injuredRatio = (float)playerShip.CrewLayout.GetInjuredCrewCount() / playerShip.CrewLayout.Count;
            }

            return CompareFloat(injuredRatio, ratio, comparisonOperator);
        }

        /// <summary>
        /// Passes the advantage question straight to the manager instance for the chosen
        /// participant.
        /// </summary>
        [ConditionalScript("Has Ship Duel Advantage", "Conditionals\\Ship Duel")]
        [ScriptParam0("Target", "Participant to check for advantage", ShipDuelParticipant.Player)]
        public static bool HasShipDuelAdvantage(ShipDuelParticipant target)
        {
            return ShipDuelManager.Instance.HasAdvantage(target);
        }

        /// <summary>
        /// True when the current duel state reports any ongoing action for the participant,
        /// whatever its type.
        /// </summary>
        [ConditionalScript("Has Ongoing Action", "Conditionals\\Ship Duel")]
        [ScriptParam0("Target", "Participant who will act.", ShipDuelParticipant.Player)]
        public static bool HasOngoingAction(ShipDuelParticipant target)
        {
            return ShipDuelManager.Instance.CurrentState.HasOngoingAction(target);
        }

        /// <summary>
        /// Narrower form of HasOngoingAction that asks the duel state about one specific action
        /// type.
        /// </summary>
        [ConditionalScript("Has Ongoing Action Of Type", "Conditionals\\Ship Duel")]
        [ScriptParam0("Target", "Participant who will act.", ShipDuelParticipant.Player)]
        [ScriptParam1("Action", "The action to check for.", GameData.ShipDuelActionType.FireCannons)]
        public static bool HasOngoingActionOfType(ShipDuelParticipant target, GameData.ShipDuelActionType action)
        {
            return ShipDuelManager.Instance.CurrentState.HasOngoingAction(target, action);
        }

        /// <summary>
        /// The ShipDuelAction attribute names the "target" and "action" parameters, linking this
        /// check's arguments to a participant and an action. Validity itself is decided by the
        /// current duel state.
        /// </summary>
        [ConditionalScript("Is Action Valid", "Conditionals\\Ship Duel")]
        [ShipDuelAction("target", "action")]
        [ScriptParam0("Target", "Participant who will act.", ShipDuelParticipant.Player)]
        [ScriptParam1("Action", "The action being attempted.", GameData.ShipDuelActionType.FireCannons)]        
        public static bool IsActionValid(ShipDuelParticipant target, GameData.ShipDuelActionType action)
        {
            return ShipDuelManager.Instance.CurrentState.IsActionValid(target, action);
        }

        /// <summary>
        /// Counts hits in the participant's last volley result.
        /// </summary>
        [ConditionalScript("Is Last Volley Hit Count", "Conditionals\\Ship Duel")]
        [ScriptParam0("Target", "Which ship was firing.", ShipDuelParticipant.Player)]
        [ScriptParam1("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo)]
        [ScriptParam2("Value", "Value to test against.", 0)]
        public static bool IsLastVolleyHitCount(ShipDuelParticipant participant, GameData.Operator op, int count)
        {
            // The participant enum value, cast to int, is used directly as the index into
            // LastResult, so each participant has its own slot holding its latest action result.
            ShipDuelActionResult result = ShipDuelManager.Instance.LastResult[(int)participant];
            return CompareInt(result.GetDamageInfoHitCount(), count, op);
        }

        /// <summary>
        /// Same lookup as the hit count, but compares the miss count of the participant's last
        /// volley result.
        /// </summary>
        [ConditionalScript("Is Last Volley Miss Count", "Conditionals\\Ship Duel")]
        [ScriptParam0("Target", "Which ship was firing.", ShipDuelParticipant.Player)]
        [ScriptParam1("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo)]
        [ScriptParam2("Value", "Value to test against.", 0)]
        public static bool IsLastVolleyMissCount(ShipDuelParticipant participant, GameData.Operator op, int count)
        {
            ShipDuelActionResult result = ShipDuelManager.Instance.LastResult[(int)participant];
            return CompareInt(result.GetDamageInfoMissCount(), count, op);
        }

        /// <summary>
        /// Compares the total number of damage entries in the last result, through
        /// GetDamageInfoCount.
        /// </summary>
        [ConditionalScript("Is Last Volley Shot Count", "Conditionals\\Ship Duel")]
        [ScriptParam0("Target", "Which ship was firing.", ShipDuelParticipant.Player)]
        [ScriptParam1("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo)]
        [ScriptParam2("Value", "Value to test against.", 0)]
        public static bool IsLastVolleyShotCount(ShipDuelParticipant participant, GameData.Operator op, int count)
        {
            ShipDuelActionResult result = ShipDuelManager.Instance.LastResult[(int)participant];
            return CompareInt(result.GetDamageInfoCount(), count, op);
        }

        /// <summary>
        /// The damage type comes before the operator here, so the ScriptParam indices shift: Param1
        /// is the type, Param2 the operator and Param3 the value. The compared amount is the damage
        /// of that one type only.
        /// </summary>
        [ConditionalScript("Is Last Volley Damage Amount", "Conditionals\\Ship Duel")]
        [ScriptParam0("Target", "Which ship was firing.", ShipDuelParticipant.Player)]
        [ScriptParam1("Type", "The damage type to test.", GameData.ShipDuelDamageType.Hull)]
        [ScriptParam2("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo)]
        [ScriptParam3("Value", "Value to test against.", 0)]
        public static bool IsLastVolleyDamageAmount(ShipDuelParticipant participant, GameData.ShipDuelDamageType type, GameData.Operator op, int count)
        {
            ShipDuelActionResult result = ShipDuelManager.Instance.LastResult[(int)participant];
            return CompareInt(result.GetDamageInfoDamageByType(type), count, op);
        }

        /// <summary>
        /// Shortcut for IsShipDeathType with the Exploded value fixed, so both checks always agree.
        /// </summary>
        [ConditionalScript("Is Ship Exploded", "Conditionals\\Ship Duel")]
        [ScriptParam0("Target", "The target ship to check.", ShipDuelParticipant.Player)]
        public static bool IsShipExploded(ShipDuelParticipant target)
        {
            return IsShipDeathType(target, ShipDeathType.Exploded);
        }

        /// <summary>
        /// Calls a static AIActionIs on ShipDuelManager rather than going through Instance.
        /// </summary>
        [ConditionalScript("AI Action Is", "Conditionals\\Ship Duel")]
        [ScriptParam0("Action", "The action to check for.", GameData.ShipDuelActionType.Hold)]
        public static bool ShipDuelAIActionIs(GameData.ShipDuelActionType action)
        {
            return ShipDuelManager.AIActionIs(action);
        }

        /// <summary>
        /// Looks at the EngagedBy collection of the object's AIController. An object with no
        /// AIController counts as not engaged.
        /// </summary>
        [ConditionalScript("Is Engaged By Anyone", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool IsEngagedByAnyone(Guid objectGuid)
        {
            AIController ai = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            return (ai != null && ai.EngagedBy.Count > 0);
        }

        /// <summary>
        /// Because of the null guard, an object without an AIController returns false even for a
        /// test that an empty list would pass: "EqualTo 0" on such an object gives false, not true.
        /// </summary>
        [ConditionalScript("Is Engaged By Count", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Comparison operator.", GameData.Operator.EqualTo)]
        [ScriptParam2("Count", "Compare engaged by count with this value.", 1)]
        public static bool IsEngagedByCount(Guid objectGuid, GameData.Operator compareOperator, int count)
        {
            AIController ai = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            return (ai != null && CompareInt(ai.EngagedBy.Count, count, compareOperator));
        }

        /// <summary>
        /// The "engaging" checks read EngagedEnemies, the opposite direction from the EngagedBy
        /// checks above.
        /// </summary>
        [ConditionalScript("Is Engaging Anyone", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool IsEngagingAnyone(Guid objectGuid)
        {
            AIController ai = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            return (ai != null && ai.EngagedEnemies.Count > 0);
        }

        /// <summary>
        /// Count form of the EngagedEnemies check. A missing AIController returns false before any
        /// comparison is made.
        /// </summary>
        [ConditionalScript("Is Engaging Count", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Comparison operator.", GameData.Operator.EqualTo)]
        [ScriptParam2("Count", "Compare engaging count with this value.", 1)]
        public static bool IsEngagingCount(Guid objectGuid, GameData.Operator compareOperator, int count)
        {
            AIController ai = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            return (ai != null && CompareInt(ai.EngagedEnemies.Count, count, compareOperator));
        }

        /// <summary>
        /// Reads the ThreatenedBy collection, with the same missing-component rule as the
        /// engagement checks.
        /// </summary>
        [ConditionalScript("Is Threatened By Anyone", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool IsThreatenedByAnyone(Guid objectGuid)
        {
            AIController ai = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            return (ai != null && ai.ThreatenedBy.Count > 0);
        }

        /// <summary>
        /// Count form of the ThreatenedBy check. As with the other count checks, a missing
        /// AIController gives false even for "EqualTo 0".
        /// </summary>
        [ConditionalScript("Is Threatened By Count", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Comparison operator.", GameData.Operator.EqualTo)]
        [ScriptParam2("Count", "Compare threatened by count with this value.", 1)]
        public static bool IsThreatenedByCount(Guid objectGuid, GameData.Operator compareOperator, int count)
        {
            AIController ai = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            return (ai != null && CompareInt(ai.ThreatenedBy.Count, count, compareOperator));
        }

        /// <summary>
        /// Reads ThreatenedEnemies, the outgoing side of the threat relation.
        /// </summary>
        [ConditionalScript("Is Threatening Anyone", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool IsThreateningAnyone(Guid objectGuid)
        {
            AIController ai = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            return (ai != null && ai.ThreatenedEnemies.Count > 0);
        }

        /// <summary>
        /// Count form of the ThreatenedEnemies check, with the same false result when no
        /// AIController is found.
        /// </summary>
        [ConditionalScript("Is Threatening Count", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Comparison operator.", GameData.Operator.EqualTo)]
        [ScriptParam2("Count", "Compare threatening count with this value.", 1)]
        public static bool IsThreateningCount(Guid objectGuid, GameData.Operator compareOperator, int count)
        {
            AIController ai = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            return (ai != null && CompareInt(ai.ThreatenedEnemies.Count, count, compareOperator));
        }


        /// <summary>
        /// Reads the HasSummonedWeapon flag from the object's Equipment component; an object with
        /// no Equipment returns false.
        /// </summary>
        [ConditionalScript("Has Summoned Weapon", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool HasSummonedWeapon(Guid objectGuid)
        {
            Equipment equipment = Scripts.TryGetComponentByGuid<Equipment>(objectGuid);
            return (equipment != null && equipment.HasSummonedWeapon);
        }


        /// <summary>
        /// The display name says "Targeted" and the check really compares CurrentTarget, not any
        /// engagement list. The acting character comes from SpecialCharacterInstanceID.ThisGuid.
        /// </summary>
        [ConditionalScript("Is Targeted By Attacker's Animal Companion", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool IsEngagedByAttackersAnimalCompanion(Guid objectGuid)
        {
            GameObject engageObject = InstanceID.GetObjectByID(objectGuid);
            GameObject attacker = InstanceID.GetObjectByID(SpecialCharacterInstanceID.ThisGuid);

            // Both objects must resolve before the companion lookup runs; otherwise the method
            // falls through and returns false.
            if (engageObject != null && attacker != null)
            {
                // Finds the acting character's animal companion and takes its AIController. The
                // result is true only when that controller is currently aimed at the checked
                // object.
                AIController animal = ComponentUtils.GetComponent<AIController>(GameUtilities.FindAnimalCompanion(attacker));
                if (animal != null && animal.CurrentTarget == engageObject)
                    return true;
            }

            return false;
            
        }


        /// <summary>
        /// Measures from the acting character (ThisGuid) to the target using a 2D distance helper,
        /// then compares that distance to the script value. For example, a distance of 0.8 with the
        /// defaults (LessThan 1.0) returns true.
        /// </summary>
        [ConditionalScript("Is Distance To Target", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Target", "Target to check distance to.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Operator to use.", GameData.Operator.LessThan)]
        [ScriptParam2("Distance", "The distance to compare against.", 1.0f)]
        public static bool IsDistanceToTarget(Guid objectGuid, GameData.Operator op, float distanceCompare)
        {
            Transform attacker = Scripts.TryGetComponentByGuid<Transform>(SpecialCharacterInstanceID.ThisGuid);
            Transform target = Scripts.TryGetComponentByGuid<Transform>(objectGuid);

            // If either transform is missing, the result is false rather than a comparison against
            // some default distance.
            if (attacker != null && target != null)
            {
                float distance = Onyx.Math.Distance2D(attacker.position, target.position);
                return CompareFloat(distance, distanceCompare, op);
            }
            
            return false;
        }

        /// <summary>
        /// Uses the acting character's attack to test the range to the given object.
        /// </summary>
        [ConditionalScript("Is In Attack Range", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool IsInAttackRange(Guid objectGuid)
        {
            Transform target = Scripts.TryGetComponentByGuid<Transform>(objectGuid);
            AIController animal = Scripts.TryGetComponentByGuid<AIController>(SpecialCharacterInstanceID.ThisGuid);

            // The AIController has to exist before GetCurrentAttack can be called, so this check
            // comes first.
            if (animal == null)
                return false;

            AttackBase attack = animal.GetCurrentAttack();
            // When there is no current attack, the primary attack from the character's Equipment
            // is used instead. The target null check waits until after this fallback.
            if (attack == null)
                attack = animal.GetComponent<Equipment>().PrimaryAttack;

            if (attack == null || target == null)
                return false;

            // The range test itself is delegated to the chosen attack, with the target's
            // GameObject passed in.
            return attack.IsInRange(target.gameObject);
        }


        /// <summary>
        /// Looks up the ability data, collects every instance of it on the object's AbilityList,
        /// and returns true as soon as one instance is active.
        /// </summary>
        [ConditionalScript("Has Active Ability", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Ability", "The ability to check for.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData)]
        public static bool HasActiveAbility(Guid objectGuid, Guid abilityGuid)
        {
            GameData.GenericAbilityGameData ability = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);

            CharacterStats stats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
            if (stats == null)
                return false;
            // s_abilityList is a shared static buffer, so it is emptied first; otherwise leftovers
            // from an earlier call would be scanned as if they belonged to this object.
            s_abilityList.Clear();
            stats.AbilityList.FindAbilityInstances(ability, s_abilityList);

            int abilityCount = s_abilityList.Count;
            bool hasAbility = false;
            for (int i = 0; i < abilityCount; i++)
            {
                GenericAbility targetAbility = s_abilityList[i];
                // The loop stops at the first active instance, because a single active one is
                // enough for true.
                if (targetAbility.IsActive)
                {
                    hasAbility = true;
                    break;
                }
            }

            // Emptied again so the shared list holds no ability instances between calls.
            s_abilityList.Clear();

            return hasAbility;
        }


        /// <summary>
        /// The affliction type data is resolved from its GUID, and the matching itself is left to
        /// the status effect manager. An object with no StatusEffectManager returns false.
        /// </summary>
        [ConditionalScript("Has Affliction Of Type", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Affliction Type", "The affliction type to check.", "", "7e2ef43a-1bbc-4ed1-baf6-6c69412b2132", Scripts.BrowserType.GameData)]
        public static bool HasAfflictionOfType(Guid objectGuid, Guid afflictionTypeDataGuid)
        {
            StatusEffectManager manager = Scripts.TryGetComponentByGuid<StatusEffectManager>(objectGuid);
            GameData.AfflictionTypeGameData afflictionTypeData = ResourceManager.GetGameDataObject<GameData.AfflictionTypeGameData>(afflictionTypeDataGuid);

            if (manager == null)
            {
                return false;
            }

            return manager.HasStatusEffectWithAfflictionType(afflictionTypeData); 
        }


        /// <summary>
        /// True if any effect of the given affliction type has a remaining duration
        /// (LocalDurationLeft) that passes the comparison. For example, effects with 4 and 10
        /// seconds left, tested GreaterThan 5, return true because of the second one.
        /// </summary>
        [ConditionalScript("Has Affliction Of Type with Duration", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Affliction Type", "The affliction type to check.", "", "7e2ef43a-1bbc-4ed1-baf6-6c69412b2132", Scripts.BrowserType.GameData)]
        [ScriptParam2("Operator", "Comparison operator.", GameData.Operator.EqualTo)]
        [ScriptParam3("Duration Value", "Compare the duration of the affliction against this value.", 0.0f)]
        public static bool HasAfflictionOfTypeWithDuration(Guid objectGuid, Guid afflictionTypeDataGuid, GameData.Operator op, float duration)
        {
            StatusEffectManager manager = Scripts.TryGetComponentByGuid<StatusEffectManager>(objectGuid);
            GameData.AfflictionTypeGameData afflictionTypeData = ResourceManager.GetGameDataObject<GameData.AfflictionTypeGameData>(afflictionTypeDataGuid);

            if (manager == null)
            {
                return false;
            }

            // Empties the shared static buffer before FindStatusEffects appends its matches.
            s_statusEffectInstances.Clear();

            manager.FindStatusEffects(
                StatusEffectUtility.GetStatusEffectAfflictionTypePredicate(afflictionTypeData), s_statusEffectInstances);

            int findCount = s_statusEffectInstances.Count;
            bool matchesCriteria = false;
            // The scan stops at the first matching instance, because one match is enough for true.
            for (int i = 0; i < findCount; i++)
            {
                StatusEffectInstance instance = s_statusEffectInstances[i];
                if (CompareFloat(instance.LocalDurationLeft, duration, op))
                {
                    matchesCriteria = true;
                    break;
                }
            }

            // Emptied again so the shared list keeps no effect instances after the call.
            s_statusEffectInstances.Clear();

            return matchesCriteria;
        }

        /// <summary>
        /// Passes the effect data to HasSimilarEffect, so what counts as a match is decided by the
        /// manager, not here.
        /// </summary>
        [ConditionalScript("Has Status Effect", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Status Effect", "The status effect to check", "", "48ec8dff-635c-4f9b-9fbc-7bd373ff7e2c", Scripts.BrowserType.GameData)]
        public static bool HasStatusEffect(Guid objectGuid, Guid statusEffectDataGuid)
        {
            StatusEffectManager manager = Scripts.TryGetComponentByGuid<StatusEffectManager>(objectGuid);
            GameData.StatusEffectGameData effectData = ResourceManager.GetGameDataObject<GameData.StatusEffectGameData>(statusEffectDataGuid);

            if (manager == null)
            {
                return false;
            }

            return manager.HasSimilarEffect(effectData);
        }

        /// <summary>
        /// Like HasStatusEffect, but only effects that the manager ties to the given source object
        /// count.
        /// </summary>
        [ConditionalScript("Has Status Effect From Source", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Status Effect", "The status effect to check", "", "48ec8dff-635c-4f9b-9fbc-7bd373ff7e2c", Scripts.BrowserType.GameData)]
        [ScriptParam2("Object", "Object to check for status effect source.", "7d150000-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool HasStatusEffectFromSource(Guid objectGuid, Guid statusEffectDataGuid, Guid sourceGuid)
        {
            StatusEffectManager manager = Scripts.TryGetComponentByGuid<StatusEffectManager>(objectGuid);
            GameData.StatusEffectGameData effectData = ResourceManager.GetGameDataObject<GameData.StatusEffectGameData>(statusEffectDataGuid);
            GameObject source = Scripts.GetObjectByGuid(sourceGuid);

            if (manager == null)
            {
                return false;
            }

            return manager.HasSimilarEffectFromSource(effectData, source);
        }

        /// <summary>
        /// Tests by StatusEffectType enum value rather than by a specific effect data asset.
        /// </summary>
        [ConditionalScript("Has Status Effect Type", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Status Effect Type", "The status effect to check", GameData.StatusEffectType.None)]
        public static bool HasStatusEffectType(Guid objectGuid, GameData.StatusEffectType type)
        {
            StatusEffectManager manager = Scripts.TryGetComponentByGuid<StatusEffectManager>(objectGuid);

            if (manager == null)
            {
                return false;
            }

            return manager.HasStatusEffectByType(type);
        }

        /// <summary>
        /// Type-based form of the source check, combining the StatusEffectType test with the given
        /// source object.
        /// </summary>
        [ConditionalScript("Has Status Effect Type From Source", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Status Effect Type", "The status effect to check", GameData.StatusEffectType.None)]
        [ScriptParam2("Object", "Object to check for status effect source.", "7d150000-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool HasStatusEffectTypeFromSource(Guid objectGuid, GameData.StatusEffectType type, Guid sourceGuid)
        {
            StatusEffectManager manager = Scripts.TryGetComponentByGuid<StatusEffectManager>(objectGuid);
            GameObject source = Scripts.GetObjectByGuid(sourceGuid);

            if (manager == null)
            {
                return false;
            }

            return manager.HasStatusEffectByTypeFromSource(type, source);
        }

        /// <summary>
        /// Counts the effects that pass StatusEffectUtility.IsStatusEffectHostile. Any count above
        /// zero is true.
        /// </summary>
        [ConditionalScript("Has Hostile Effect", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool HasHostileEffect(Guid objectGuid)
        {
            StatusEffectManager manager = Scripts.TryGetComponentByGuid<StatusEffectManager>(objectGuid);

            if (manager == null)
            {
                return false;
            }

            return manager.CountStatusEffects(
                StatusEffectUtility.IsStatusEffectHostile) > 0;
        }

        /// <summary>
        /// Unlike the affliction duration check, this compares TotalDuration, not the time left.
        /// For example, a hostile effect with a total of 6 and only 1 remaining still passes the
        /// default GreaterThan 1.0.
        /// </summary>
        [ConditionalScript("Has Hostile Effect With Duration", "Conditionals\\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Operator to use.", GameData.Operator.GreaterThan)]
        [ScriptParam2("Duration", "The duration to compare against.", 1.0f)]
        public static bool HasHostileEffectWithDuration(Guid objectGuid, GameData.Operator op, float durationCompare)
        {
            StatusEffectManager manager = Scripts.TryGetComponentByGuid<StatusEffectManager>(objectGuid);

            if (manager == null)
            {
                return false;
            }

            // Uses the same shared buffer as the affliction duration check, so it is emptied first
            // to drop any leftover entries.
            s_statusEffectInstances.Clear();

            manager.FindStatusEffects(StatusEffectUtility.IsStatusEffectHostile, s_statusEffectInstances);            

            int findCount = s_statusEffectInstances.Count;
            bool matchesCriteria = false;
            for (int i = 0; i < findCount; i++)
            {
                StatusEffectInstance instance = s_statusEffectInstances[i];
                if (CompareFloat(instance.TotalDuration, durationCompare, op))
                {
                    matchesCriteria = true;
                    break;
                }
            }

            // Emptied again after the scan, matching the other buffered checks.
            s_statusEffectInstances.Clear();

            return matchesCriteria;
        }
    }
}
