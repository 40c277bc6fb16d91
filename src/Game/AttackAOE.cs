/*
 * Resolves an area attack when it hits: it applies effects to every target in the area and pushes
 * nearby rigidbodies. ImpactImpl first applies the one-hit-use effects, then picks the area center
 * (the target object, the launch position for direction-only attacks, or the target location).
 * ApplyEffectsInArea builds a facing direction for cone checks, collects targets through the AOE
 * game data, applies effects to each one except exclusions, and finally pushes physics bodies
 * within the adjusted blast radius. Save and Load wrap the base data behind the base class's
 * version number.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	[Serializable]
    public class AttackAOE : AttackRanged
    {
        /// <summary>
        /// Reused on every ApplyEffectsInArea call to avoid allocating, so its contents are valid
        /// only until the next call.
        /// </summary>
        protected List<GameObject> m_targetCache = new List<GameObject>();

        public const int SaveVersion = 1;
		[NonSerialized] private int m_loadVersion = 0;

        public static readonly Guid TypeID = new Guid("bcf4f178-38e1-42a2-9eec-dc71731acafd");

        [Serializable]
        private class PersistentData
        {
        }

        public GameData.AttackAOEGameData AttackAOEData
        {
            // Null when AttackData is not AOE data, and every property below reads through it.
            get { return this.AttackData as GameData.AttackAOEGameData; }
        }

        public bool IsCone
        {
            get
            {
                return this.AttackAOEData.IsCone;
            }
        }

        public override bool TargetDirectionOnly
        {
            get
            {
                // A cone is always aimed by direction, even when the base attack would not be.
                return this.IsCone || base.TargetDirectionOnly;
            }
        }
        
		public override Vector3 PushOrigin
        {
            get
            {
                // Pushes either from the caster or from the target location, as the data chooses.
                if (this.AttackAOEData.PushFromCaster)
                    return this.Owner.transform.position;
                return this.TargetLocation;
            }
        }

        public override string GetAnalyticName()
        {
            return "attack_AOE";
        }

        protected override void ImpactImpl()
        {
            ApplyOneHitUseEffects();
            
            // The object target style uses the target's position in both branches; only location
            // targeting differs, using the launch position when direction-only and the target
            // location otherwise.
            if (this.TargetDirectionOnly)
            {
                if (this.CurrentTargetStyle == GameData.TargetStyle.Object)
                {
                    ApplyEffectsInArea(this.TargetObject.transform.position, null);
                }
                else
                {
                    ApplyEffectsInArea(GetLaunchNavPosition(), null);
                }
            }
            else if (this.CurrentTargetStyle == GameData.TargetStyle.Object)
            {
                ApplyEffectsInArea(this.TargetObject.transform.position, null);
            }
            else
            {
                ApplyEffectsInArea(this.TargetLocation, null);
            }

            // Runs after the effects so that a bounce starts from a resolved impact.
            BounceOrDie();
        }

        public virtual void ApplyEffectsInArea(Vector3 position, GameObject excludedObject)
        {
            // The direction always runs from the launch position to TargetLocation in 2D, whatever
            // position is passed in.
            Vector3 forward = Onyx.Math.ToVector3(Onyx.Math.Subtract2D(this.TargetLocation, this.GetLaunchNavPosition()));

            float angle = this.AttackAOEData.TargetAngle;
            if (angle != 0)
            {
                // Example: launching from (0,0,0) at a target at (0,0,5) with an angle of 90
                // rotates about the up axis to (5,0,0), which normalizes to (1,0,0).
                forward = Quaternion.AngleAxis(angle, Vector3.up) * forward;
            }

            float magnitude = forward.magnitude;
            // The rotation keeps the vector's length, so a zero length here means the launch
            // position and the target coincide, and the owner's facing is used instead.
            if (magnitude < float.Epsilon)
            {
                forward = this.Owner.transform.forward;
            }
            else
            {
                forward /= magnitude;
            }

            AbilityAudioManager.Instance.PlayPulse(this.AbilityOrigin, position);
            DebugAttacks.LogAttackAOEApplyEffectsInAreaStatic(position, forward, this);

            m_targetCache.Clear();
            this.FindAoeTargets(m_targetCache, forward, position, false);
            for (int i = 0; i < m_targetCache.Count; ++i)
            {
                GameObject target = m_targetCache[i];
                // ImpactImpl passes null, so from there only ExcludePrimaryTarget can skip a
                // target.
                if (target == excludedObject)
                {
                    continue;
                }
                if (this.AttackAOEData.ExcludePrimaryTarget)
                {
                    if (target == this.TargetObject)
                    {
                        continue;
                    }
                }

                ApplyEffects(target);
            }

            // Physics push on ragdolls and such
            {
                // The same adjusted radius serves as both the overlap radius and the explosion's
                // falloff radius, centered on position rather than PushOrigin. The force fades
                // with distance toward that radius.
                float maxDistance = this.AdjustedBlastRadius;
                var colliders = GameUtilities.OverlapSphere(position, maxDistance);
                if (colliders != null)
                {
                    foreach (var collider in colliders)
                    {
                        var rigidbody = collider.GetComponent<Rigidbody>();
                        if (rigidbody != null)
                        {
                            rigidbody.AddExplosionForce(this.AttackAOEData.BlastPhysicsForce, position, maxDistance);
                        }
                    }
                }
            }

          
        }

        public virtual void FindAoeTargets(List<GameObject> myTargets, Vector3 parentForward, Vector3 hitPosition, bool forUi)
        {
            this.AttackAOEData.FindAoeTargets(myTargets, this.Owner, this, this.AbilityOrigin, this.ParentAttack, parentForward, hitPosition, forUi);
        }

        public float AdjustedBlastRadius
        {
            get
            {
                return (float)this.AttackAOEData.GetAdjustedBlastRadius(this.Owner, this, null);
            }
        }

        protected override float GetDesiredEffectScale()
        {
            // Example: a base radius of 4 adjusted to 6 scales the effect by 1.5.
            return this.AdjustedBlastRadius / this.AttackAOEData.BlastRadius;
        }
        
        public override Guid GetTypeID()
        {
            return TypeID;
        }
        
        public override int GetSaveVersion()
        {
            return SaveVersion;
        }
		
		public override void Save(BinaryWriter writer)
		{
			// The base class's version is written first so that LoadVersion1 can read it back
			// before the base data.
			Onyx.PersistentUtils.WriteInt(writer, base.GetSaveVersion());
			
			// Write the base version
			base.Save(writer);
		}

        public override void SaveJson(StringBuilder writer)
        {
            // Write the base version
            base.SaveJson(writer);

            return;
        }

		public override void Load(BinaryReader reader, int version)
		{
			m_loadVersion = version;
			// Only version 1 is accepted; any other value throws.
			switch (m_loadVersion)
            {
			case SaveVersion:
				LoadVersion1(reader);
            	break;
			default:
				throw new Exception("Invalid version number " + version + " passed into AttackAOE.");
            }
        }

        /// <summary>
        /// Reads nothing, matching SaveJson, which adds no fields of its own.
        /// </summary>
        public override void LoadJson(JsonTextReader jsonReader)
        {

        }

        private void LoadVersion1(BinaryReader reader)
        {
            int baseVersion = Onyx.PersistentUtils.ReadInt(reader);
            
            base.Load(reader, baseVersion);
        }
    }
}
