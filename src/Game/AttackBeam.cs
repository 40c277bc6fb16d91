/*
 * Runs a sustained beam attack. On impact it fires a first pulse, starts an interval timer and a
 * duration timer, and spawns looping beam visuals and the activation sound. Outside tactical
 * combat, later pulses come from elapsed effect time. In tactical combat they come at the start of
 * the owner's turn instead. The duration timer running out, or the owner or a required target
 * becoming dead or unconscious, completes the attack, and CleanUp shuts down the visuals and
 * zeroes both timers. Saving writes only the base attack state, behind a version number.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Game
{
    [Serializable]
    public class AttackBeam : AttackBase
    {
        public const int SaveVersion = 1;

        [Serializable]
        private class PersistentData
        {

        }

        public static readonly Guid TypeID = new Guid("a0241e5a-1cbd-4dc1-8e09-b1ecd1891e1a");

        /// <summary>
        /// Stores visual effect for beam
        /// </summary>
        public BeamEffectData EffectData;

        /// <summary>
        /// Counts down BeamDuration from impact. Empty means no beam is running, so the end checks
        /// in OnTimeElapsed are skipped.
        /// </summary>
        private Onyx.TimerValue m_durationTimer = Onyx.TimerValue.Empty;
        /// <summary>
        /// Time left until the next real-time pulse. A positive value also marks the beam as
        /// running: ImpactImpl sets it and CleanUp zeroes it.
        /// </summary>
        private float m_intervalTimer;
        private BeamVfx m_beam_fx = null;
        /// <summary>
        /// Records that the activate sound was played, so CleanUp plays the deactivate sound only
        /// once.
        /// </summary>
        private bool m_beam_audio = false;

        [NonSerialized]
        private int m_loadVersion;

        public Game.GameData.AttackBeamGameData AttackBeamData
        {
            // This is a direct cast, so it throws if AttackData is not beam data; the sibling
            // classes use an as-cast that returns null instead.
            get { return (Game.GameData.AttackBeamGameData)AttackData; }
        }

        public override void Initialize()
        {
            base.Initialize();

            // A fresh BeamEffectData is built on every call. Effect names left empty in the data
            // leave the matching prefab unset.
            EffectData = new BeamEffectData();

            if (!String.IsNullOrEmpty(AttackBeamData.LoopingBeamVisualEffect))
            {
                EffectData.LoopingBeamVisualEffect = ResourceManager.GetEffectsPrefab(AttackBeamData.LoopingBeamVisualEffect, AttackBeamData);
            }

            if (!String.IsNullOrEmpty(AttackBeamData.CasterSustainedVisualEffect))
            {
                EffectData.SourceSustainedVisualEffect = ResourceManager.GetEffectsPrefab(AttackBeamData.CasterSustainedVisualEffect, AttackBeamData);
            }

            if (!String.IsNullOrEmpty(AttackBeamData.TargetSustainedVisualEffect))
            {
                EffectData.TargetSustainedVisualEffect = ResourceManager.GetEffectsPrefab(AttackBeamData.TargetSustainedVisualEffect, AttackBeamData);
            }

            if (!String.IsNullOrEmpty(AttackBeamData.BeamEmitterVisualEffect))
            {
                EffectData.BeamEmitterVisualEffect = ResourceManager.GetEffectsPrefab(AttackBeamData.BeamEmitterVisualEffect, AttackBeamData);
            }

            EffectData.SourceOffset = AttackBeamData.CasterOffset;
            EffectData.TargetOffset = AttackBeamData.TargetOffset;
        }

        public override string GetAnalyticName()
        {
            return "attack_beam";
        }

        protected override void OnOwnerTurnStart(AIController sender)
        {
            // In tactical combat the real-time pulse loop is skipped, so an independent beam
            // pulses once at each start of its owner's turn.
            if (CurrentState == AttackBase.State.Independent)
            {
                ApplyPulse();
            }

            base.OnOwnerTurnStart(sender);
        }

        public override void OnTimeElapsed(Onyx.TimeType type, float deltaTime)
        {
            base.OnTimeElapsed(type, deltaTime);

            if (type == Onyx.TimeType.EffectTime)
            {
                // If the beam is still active after the interval has expired, start a new one.
                if (m_intervalTimer > 0 && !TacticalModeManager.IsInTacticalCombat(m_ownerAi))
                {
                    // The 0.01 floor keeps the catch-up loop below from running forever when the
                    // data gives a zero or negative interval.
                    float effectiveInterval = Mathf.Max(0.01f, AttackBeamData.GetIntervalRate());
                    m_intervalTimer -= deltaTime;
                    // One large deltaTime can span several intervals, so missed pulses are caught
                    // up. With an interval of 0.5, 0.2 left and a delta of 0.9, the timer goes to
                    // -0.7, then -0.2, then 0.3, firing two pulses.
                    while (m_intervalTimer <= 0)
                    {
                        ApplyPulse();
                        m_intervalTimer += effectiveInterval;
                    }
                }
            }

            if (!m_durationTimer.IsExpired)
            {
                Health targetHealth = ComponentUtils.GetComponent<Health>(TargetObject);
                // Expiry is checked first, so the incapacitation checks run only while time
                // remains. Every branch ends the attack the same way.
                if (m_durationTimer.NotifyTimeElapsed(type, deltaTime))
                {
                    // Time remaining has expired.
                    // End the attack.
                    CompleteAttack();
                }
                else if (m_ownerHealth != null && m_ownerHealth.IsDeadOrUnconscious)
                {
                    // Owner has become incapacitated during the attack.
                    // End the attack.
                    CompleteAttack();
                }
                else if (AttackData.RequiresHitObject && targetHealth != null && targetHealth.IsDeadOrUnconscious)
                {
                    // Target has become incapacitated.
                    // End the attack.
                    CompleteAttack();
                }
            }
        }


        protected override void ImpactImpl()
        {
            if (m_ownerStats != null)
            {
                // Beam-hit triggers on the owner's stats fire once per impact, not once per pulse.
                m_ownerStats.TriggerWhenBeamHits(TargetObject);
            }

            // The first pulse lands at impact itself. The timers set right after it schedule the
            // following pulses.
            ApplyPulse();
            m_intervalTimer = AttackBeamData.GetIntervalRate();
            m_durationTimer = new Onyx.TimerValue(AttackBeamData.BeamDuration);

            // Object-targeted beams end at the target's hit transform; all other beams end at the
            // fixed TargetLocation.
            if (CurrentTargetStyle == GameData.TargetStyle.Object)
            {
                m_beam_fx = BeamVfx.Create(EffectData, AbilityOrigin, GetLaunchTransform(), GetHitTransform(TargetObject), true);
            }
            else
            {
                m_beam_fx = BeamVfx.Create(EffectData, AbilityOrigin, GetLaunchTransform(), TargetLocation, true);
            }
            AbilityAudioManager.Instance.PlayBeamActivate(AbilityOrigin, Owner);
            m_beam_audio = true;
        }

        private void ApplyPulse()
        {
            if (OverrideLaunchTransform)
            {
                // With an overridden launch transform, the beam runs between navigation positions
                // with target type None, and the main target gets no direct effects.
                HandleBeam(GetLaunchNavPosition(), GetTargetNavPosition(), false, GameData.TargetType.None);
            }
            else if (CurrentTargetStyle == GameData.TargetStyle.Object)
            {
                HandleBeam(Owner, TargetObject);

                // Besides HandleBeam, the main target is given the attack's effects directly
                // unless the data excludes it.
                if (!AttackBeamData.BeamExcludesMainTarget)
                {
                    ApplyEffects(TargetObject);
                }
            }
            else
            {
                HandleBeam(Owner, TargetLocation);
            }
        }

        protected override void CleanUp()
        {
            if (m_beam_fx != null)
            {
                m_beam_fx.ShutDown();
                m_beam_fx = null;
            }

            if (m_beam_audio)
            {
                AbilityAudioManager.Instance.PlayBeamDeactivate(AbilityOrigin, Owner);
                m_beam_audio = false;
            }

            // Zeroing the interval timer stops the real-time pulse loop, and the empty duration
            // timer stops the end checks. Both happen before base cleanup runs.
            m_intervalTimer = 0f;
            m_durationTimer = Onyx.TimerValue.Empty;

            base.CleanUp();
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
            // The base version number is written first so that Load can pass it on to base.Load.
            Onyx.PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            // Only version 1 is recognised. Any other number throws rather than reading an unknown
            // layout.
            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into AttackBeam.");
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {

        }

        private void LoadVersion1(BinaryReader reader)
        {
            // Reads the base version number that Save wrote ahead of the base state.
            int baseSaveHash = Onyx.PersistentUtils.ReadInt(reader);
            base.Load(reader, baseSaveHash);
        }
    }
}
