using UnityEngine;
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class AttackBeamGameDataReference : GameDataReference
    {
        AttackBeamGameData m_data = null;

        public AttackBeamGameDataReference() : base() { }

        public override System.Guid[] GetDataTypes() { return s_dataTypeIDs; }
        protected override GameDataObject GetGameDataObject() { return Data; }

        public AttackBeamGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();

                return m_data;
            }
        }

        public static implicit operator AttackBeamGameData(AttackBeamGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as AttackBeamGameData;
            if (m_data == null)
            {
                m_data = AttackBeamGameData.Empty;

                if (Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        public AttackBaseComponent AttackBaseComponent { get { if (m_data != null) return m_data.AttackBaseComponent; else { AssignReference(); return m_data.AttackBaseComponent; } } }
        public AttackBeamComponent AttackBeamComponent { get { if (m_data != null) return m_data.AttackBeamComponent; else { AssignReference(); return m_data.AttackBeamComponent; } } }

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
        /// List of <see cref="GameDataReference.DataTypes"/> for all objects of type <see cref="AttackBeamGameData"/>
        /// </summary>
        static System.Guid[] s_dataTypeIDs = new System.Guid[] {
            new System.Guid("f895abaa-3ddf-4075-b6b3-0fbefdd6e5ec"),
        };
    }
}
