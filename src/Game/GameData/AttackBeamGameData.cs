using UnityEngine;
using System;
using System.Xml.Serialization;

namespace Game.GameData
{
    public class AttackBeamGameData : AttackBaseGameData
    {
        /// <summary>
        /// The GUID of this game data object type
        /// NOTE: See Data_Classes.xlsx for details
        /// NOTE: If this type is updated, then do be sure to update <seealso cref="AttackBeamGameDataReference.s_dataTypeIDs"/>
        /// </summary>
        public const String DataTypeID = "f895abaa-3ddf-4075-b6b3-0fbefdd6e5ec";

        /// <summary>
        /// The name of the bundle the prefab should be found in for this game data type
        /// </summary>
        public const String BundleName = "attacks";

        /// <summary>
        /// The empty instance of this object
        /// </summary>
        private static AttackBeamGameData s_empty;

        /// <summary>
        /// Default constructor
        /// </summary>
        public AttackBeamGameData()
            : base()
        {
        }

        /// <summary>
        /// The empty instance of this object
        /// </summary>
        public static AttackBeamGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttackBeamGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// The AttackBeamComponent for this game data object.
        /// </summary>
        public AttackBeamComponent AttackBeamComponent { get; private set; }

        /// <summary>
        /// The essential duration in seconds that this attack will last once active.This is used in conjunction with the BeamInterval parameter to determine
        /// how many times the beam will 'Pulse' with it's status effects.
        /// </summary>
        public float BeamDuration { get { return AttackBeamComponent.BeamDuration; } }

        /// <summary>
        /// This parameter comingles with the BeamDuration parameter to determine what the 'Pulse' rate of the status effects of this attack should be.
        /// </summary>
        public float BeamInterval { get { return AttackBeamComponent.BeamInterval; } }

        /// <summary>
        /// This is how to determine how to select units as targets for this attack.
        /// </summary>
        public TargetType BeamTargets { get { return AttackBeamComponent.BeamTargets; } }

        /// <summary>
        /// This parameter determines if this attack's status effects will be applied to the main attack's target.
        /// </summary>
        public bool BeamExcludesMainTarget { get { return AttackBeamComponent.BeamExcludesMainTarget; } }

        /// <summary>
        /// This is the bundle path of the visual effect that will be used for this attack's beam.
        /// </summary>
        public String LoopingBeamVisualEffect { get { return AttackBeamComponent.LoopingBeamVisualEffect; } }

        /// <summary>
        /// This is the bundle path of the visual effect that will be used when this attack is first performed on a candidate in the caster.
        /// </summary>
        public String CasterSustainedVisualEffect { get { return AttackBeamComponent.CasterSustainedVisualEffect; } }

        /// <summary>
        /// This is the bundle path of the visual effect that will be used on a candidate when this attack hits, in the target.
        /// </summary>
        public String TargetSustainedVisualEffect { get { return AttackBeamComponent.TargetSustainedVisualEffect; } }

        /// <summary>
        /// This is the bundle path of the visual effect that will be used when a beam is fired to another target.
        /// NOTE: For example, if this attack hits 4 targets and no beams effects were activated, selection of beam targets would still continue, but wouldn't spawn
        /// tons of beam effects.
        /// </summary>
        public String BeamEmitterVisualEffect { get { return AttackBeamComponent.BeamEmitterVisualEffect; } }

        /// <summary>
        /// This is the vertical offset that will be used when calculating the centroid of the source of the beam.
        /// NOTE: This beam emits from the top of the source-- so you should always use some amount of positive offset.  0.0 will be positioned near the feet.
        /// </summary>
        public float CasterOffset { get { return AttackBeamComponent.CasterOffset; } }

        /// <summary>
        /// This is the vertical offset that will be used when calculating the centroid of the destination of the beat.
        /// NOTE: This beam emits from the top of the source-- you probably want to use a much lower value here.
        /// </summary>
        public float TargetOffset { get { return AttackBeamComponent.TargetOffset; } }

        /// <summary>
        /// Assigns the attack beam component.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            AttackBeamComponent = GetComponent(typeof(AttackBeamComponent)) as AttackBeamComponent;
            if (AttackBeamComponent == null)
                AttackBeamComponent = AttackBeamComponent.Empty;
        }

        /// <summary>
        /// Gets the interval rate for beams
        /// NOTE: When Tactical Combat is enabled, this is tied to the effect time per round
        /// </summary>
        public float GetIntervalRate()
        {
            return TacticalModeManager.IsTacticalModeEnabled ? TacticalModeManager.EffectTimePerRound : BeamInterval;
        }

        public override float EffectValueMultiplier
        {
            get
            {
                // if we are in tactical mode, wacky effect value adjustment based on time per round
                if (TacticalModeManager.IsTacticalModeEnabled)
                {
                    return base.EffectValueMultiplier * TacticalModeManager.EffectTimePerRound / BeamInterval;
                }

                return base.EffectValueMultiplier;
            }
        }

        protected override bool AffectsTarget()
        {
            return BeamExcludesMainTarget == false;
        }

        public override void GetAdditionalEffects(AttackBase instance, StringEffects stringEffects, GameObject character)
        {
            AddEffects(instance, StatBlockUtils.BEAM_TARGET, character, 1.0f, stringEffects, BeamTargets);
            base.GetAdditionalEffects(instance, stringEffects, character);
        }

        public override string GetDurationString(AttackBase instance, GameObject character, StatBlockUtils.StringKeyColors color)
        {
            string beamDurationString = StatBlockUtils.FormatWC(GuiStringTable.GetText(1634), color, GuiStringTable.CombatTime(BeamDuration));
            return TextUtils.Join("\n", base.GetDurationString(instance, character, color), beamDurationString);
        }
    }
}
