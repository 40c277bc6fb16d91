using UnityEngine;
using System;
using System.Text;
using System.Xml.Serialization;

namespace Game.GameData
{
    public class AttackFirearmGameData : AttackRangedGameData
    {
        /// <summary>
        /// The GUID of this game data object type
        /// NOTE: See Data_Classes.xlsx for details
        /// NOTE: If this type is updated, then do be sure to update <seealso cref="AttackFirearmGameDataReference.s_dataTypeIDs"/>
        /// </summary>
        public const String DataTypeID = "8d62b7eb-ecbe-4289-ae66-a271e6db496d";

        /// <summary>
        /// The name of the bundle the prefab should be found in for this game data type
        /// </summary>
        public const String BundleName = "attacks";

        /// <summary>
        /// The empty instance of this object
        /// </summary>
        private static AttackFirearmGameData s_empty;

        /// <summary>
        /// Default constructor
        /// </summary>
        public AttackFirearmGameData()
            : base()
        {
        }

        /// <summary>
        /// The empty instance of this object
        /// </summary>
        public static AttackFirearmGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttackFirearmGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// The AttackFirearmComponent for this game data object.
        /// </summary>
        public AttackFirearmComponent AttackFirearmComponent { get; private set; }

        /// <summary>
        /// The amount of ammo each handload will occupy
        /// </summary>
        public int ClipSize { get { return AttackFirearmComponent.ClipSize; } }

        /// <summary>
        /// The time it takes to reload this gun.
        /// </summary>
        public float ReloadTime { get { return AttackFirearmComponent.ReloadTime; } }

        /// <summary>
        /// The length of the reload animation. Should be less than or equal to the reload time
        /// </summary>
        public float ReloadAnimationEndTime { get { return AttackFirearmComponent.ReloadAnimationEndTime; } }

        /// <summary>
        /// The type of firearm this attack uses
        /// </summary>
        public FirearmType FirearmType { get { return AttackFirearmComponent.FirearmType; } }

        /// <summary>
        /// Assigns the attack firearm component.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            AttackFirearmComponent = GetComponent(typeof(AttackFirearmComponent)) as AttackFirearmComponent;
            if (AttackFirearmComponent == null)
                AttackFirearmComponent = AttackFirearmComponent.Empty;
        }

        protected override bool GetIsFreeAction(AttackBase instance)
        {
            return base.GetIsFreeAction(instance) && ReloadTime <= 0;
        }

        public float GetReloadTime(AttackBase instance, GameObject owner, StatBreakdown breakdown = null)
        {
            if (breakdown != null)
                breakdown.InvertIncomingMultipliers = true;

            return StatBreakdown.SetBaseValue(breakdown, ReloadTime) * GetReloadTimeMultiplier(instance, owner, breakdown);
        }

        public float GetReloadTimeMultiplier(AttackBase instance, GameObject owner, StatBreakdown breakdown = null)
        {
            AdjustedValue recoveryTimeMultiplier = 1.0f;
            CharacterStats ownerCharacterStats = ComponentUtils.GetComponent<CharacterStats>(owner);
            if (ownerCharacterStats != null)
            {
                // adjustment to recovery time
                recoveryTimeMultiplier = ownerCharacterStats.AdjustRecoveryTime(recoveryTimeMultiplier, GetAttackOrData(instance), true, breakdown);

                // modifier for base ammo reloads
                recoveryTimeMultiplier.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, ownerCharacterStats.CharacterStatsData.StartingReloadTimeMultiplier, StringTableType.Gui, -1));

                // reload status effects
                recoveryTimeMultiplier = ownerCharacterStats.StatusEffectManager.CalculateStatValueForAttack(recoveryTimeMultiplier, StatusEffectType.ReloadTimeMultiplier, GetAttackOrData(instance), breakdown);
            }

            return recoveryTimeMultiplier;
        }

        protected override void AddRecoveryTimeString(StringBuilder stringBuilder, AttackBase instance, GameObject character, bool isWeapon, StatBlockUtils.StringKeyColors color)
        {
            bool tacticalModeEnabled = TacticalModeManager.IsTacticalModeEnabled;
            int stringTableID = tacticalModeEnabled ? 5173 : 3796;

            StatBreakdown breakdown = new StatBreakdown(StringTableType.Gui, stringTableID);
            if(tacticalModeEnabled == false)
                breakdown.SetFormatSeconds();

            breakdown.Total = GetReloadTime(instance, character, breakdown);

            // add recovery
            stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(stringTableID), color,
                StatBlockUtils.FormatBase(
                    breakdown.FormatValue(breakdown.Total),
                    breakdown.GetString(GuiStringTable.Comma(), false),
                    StatBlockUtils.GetAdjustedValueLinkProtocol(breakdown.GetBaseValue(), breakdown.Total, true))));
        }
    }
}
