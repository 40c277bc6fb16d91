/*
 * Runs an area attack that pulses while its projectile lingers at the hit point. The first impact,
 * while the projectile is not yet pulsing, gives the projectile a pulse duration and hit position
 * and starts an optional looping linger effect. Impacts after that go through the base area
 * handling. Every area application also fires the pulsed visual effect at its position, and
 * projectile cleanup ends the linger effect. A missing projectile is logged as an error and
 * handled as a plain area attack.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Game.GameData;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Class for attack that deal damage to a region of area in a series of pulses.
    /// </summary>
    [Serializable]
    public class AttackPulsedAOE : AttackAOE
    {
        public const int SaveVersion = 1;

        [Serializable]
        private class PersistentData
        {

        }

        public static readonly Guid TypeID = new Guid("6c11f4cc-1bda-4e7e-9817-095a6be02a7e");

        public Game.GameData.AttackPulsedAOEGameData AttackPulsedAOEData
        {
            get { return AttackData as Game.GameData.AttackPulsedAOEGameData; }
        }

        public float PulseDuration
        {
            // Duration adjusted by GetAdjustedDuration for this owner and this attack, then
            // converted to float.
            get { return (float)AttackPulsedAOEData.GetAdjustedDuration(Owner, this, null); }
        }

        public virtual float PulseIntervalRate
        {
            // Virtual, so derived attacks can supply a different interval.
            get { return AttackPulsedAOEData.GetIntervalRate(); }
        }

        /// <summary>
        /// Looping effect started by BeginPulse and ended in ProjectileCleanup.
        /// </summary>
        private GameObject m_lingerVFX;

        [NonSerialized]
        private int m_loadVersion;

        protected override void ImpactImpl()
        {
            if (CurrentProjectile == null)
            {
                Debug.LogError("AttackPulseAOE '" + DebugName + "' does not have a projectile set. Projectiles are required for pulsed AOEs.");
                base.ImpactImpl();
            }
            else if (!CurrentProjectile.IsPulsing)
            {
                // A projectile that is not yet pulsing starts pulsing here, instead of the area
                // effects being applied now.
                BeginPulse(TargetLocation);
            }
            else
            {
                // Once the projectile is pulsing, impacts apply the base area effects.
                base.ImpactImpl();
            }
        }

        public override string GetAnalyticName()
        {
            return "attack_pulseAOE";
        }

        public override void ApplyEffectsInArea(Vector3 position, GameObject excludedObject)
        {
            base.ApplyEffectsInArea(position, excludedObject);

            // When the data's Scale flag is set, the effect uses GetDesiredEffectScale; otherwise
            // the scale is 1.
            float scale = AttackPulsedAOEData.Scale ? GetDesiredEffectScale() : 1.0f;
            // Fired after the base applies its effects, once per call, so each application shows
            // its own ground effect.
            GameUtilities.FireVisualEffect(AttackPulsedAOEData.PulsedVisualEffect, EffectAttachType.Ground, EffectAttachMode.Position, AbilityOrigin, position, scale, Quaternion.identity);
        }

        /// <summary>
        /// Left empty, so pulsed attacks play nothing for a critical miss.
        /// </summary>
        protected override void PlayCriticalMiss()
        {
        }

        private void BeginPulse(Vector3 hitPosition)
        {
            if (CurrentProjectile != null)
            {
                float pulseDuration = PulseDuration;
                CurrentProjectile.SetPulse(pulseDuration, hitPosition);

                if (!String.IsNullOrEmpty(AttackPulsedAOEData.LingerVisualEffect))
                {
                    float scale = AttackPulsedAOEData.Scale ? GetDesiredEffectScale() : 1.0f;
                    // Spawned at the projectile's current position and kept in m_lingerVFX so that
                    // cleanup can end it.
                    m_lingerVFX = GameUtilities.FireLoopingEffect(AttackPulsedAOEData.LingerVisualEffect, AttackPulsedAOEData.LingerEffectAttachPoint,
                        AttackPulsedAOEData.LingerEffectAttachMode, AbilityOrigin, CurrentProjectile.transform.position, scale, Quaternion.identity, TargetObject);
                }
            }
            else
            {
                BounceOrDie();
            }
        }

        public override void ProjectileCleanup()
        {
            base.ProjectileCleanup();
            // Base cleanup runs first, then the linger effect is ended.
            GameUtilities.EndVisualEffect(m_lingerVFX);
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
            Onyx.PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            // Writes the base version number ahead of the base state; LoadVersion1 reads it back
            // in the same order.
            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    // Any version other than 1 throws.
                    throw new Exception("Invalid version number " + version + " passed into AttackPulsedAOE.");
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {

        }

        private void LoadVersion1(BinaryReader reader)
        {
            int baseSaveHash = Onyx.PersistentUtils.ReadInt(reader);
            base.Load(reader, baseSaveHash);
        }
    }
}
