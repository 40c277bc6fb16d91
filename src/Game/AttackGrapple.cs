/*
 * Runs a grapple as a melee attack whose hit roll can be made ahead of impact. CheckHit rolls
 * against the current target and forces a miss when the owner's AI cannot target it. It posts miss
 * messages and caches the result. The next RollToHit copies that cached roll instead of rolling
 * again, then clears it. Impact applies the attack's effects to the target and completes the
 * attack at once. A separate damage attack is allocated from the data on first use and linked back
 * to this grapple.
 */
using System;
using UnityEngine;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Game.GameData;
using Onyx;

namespace Game
{
    [Serializable]
    public class AttackGrapple : AttackMelee
    {
        public const int SaveVersion = 1;

        [Serializable]
        private class PersistentData
        {

        }

        public static readonly Guid TypeID = new Guid("01e1ad7e-aa09-4879-8c95-e462e039e495");

        /// <summary>
        /// The AttackGameData associated with this attack.
        /// </summary>
        public Game.GameData.AttackGrappleGameData AttackGrappleData
        {
            get { return (Game.GameData.AttackGrappleGameData)AttackData; }
        }

        [NonSerialized]
        private AttackBase m_damageAttack;

        /// <summary>
        /// Roll made by CheckHit, waiting to be reused by the next RollToHit. While null, a fresh
        /// roll is made.
        /// </summary>
        private DamageInfo m_cachedHitInfo;

        public AttackBase DamageAttack
        {
            get
            {
                // Allocated lazily, and only when the data names a damage attack. Because it is
                // not saved, it is allocated again on first access after loading.
                if (m_damageAttack == null && !DataObject.IsNullOrEmpty(AttackGrappleData.DamageAttack))
                {
                    m_damageAttack = AttackManager.AllocateAttack(AttackGrappleData.DamageAttack, Owner);
                    if (m_damageAttack != null)
                    {
                        // Origin links the damage attack back to this grapple, and
                        // OverrideTargetCheck is switched on for it.
                        m_damageAttack.Origin = this;
                        m_damageAttack.OverrideTargetCheck = true;
                    }
                }

                return m_damageAttack;
            }
        }

        [NonSerialized]
        private int m_loadVersion;

        public override string GetAnalyticName()
        {
            return "attack_grapple";
        }

        protected override void ImpactImpl()
        {
            // Skips the melee impact path. Effects go straight to the target and the attack ends
            // in the same call.
            ApplyEffects(TargetObject);
            CompleteAttack();
        }

        protected override void CleanUp()
        {
            base.CleanUp();
            // Dropping the cached roll keeps an old result from carrying into the next use of this
            // attack.
            m_cachedHitInfo = null;
        }

        public bool CheckHit()
        {
            if (TargetObject != null)
            {
                // Zero damage, because this info only carries the hit roll.
                DamageInfo attackDamageInfo = new DamageInfo(TargetObject, 0.0f, this);
                RollToHit(TargetObject, attackDamageInfo);
                AIController ownerAi = ComponentUtils.GetComponent<AIController>(Owner);
                // The targetability check comes after the roll. An untargetable target therefore
                // still uses up a roll but is reported as a miss.
                if (ownerAi != null && !ownerAi.IsTargetable(TargetObject, this)) attackDamageInfo.IsForcedMiss = true;
                if (attackDamageInfo.IsMiss)
                {
                    PostAttackMessages(attackDamageInfo, null, true);
                }

                // Cached for hits and misses alike.
                m_cachedHitInfo = attackDamageInfo;
                return !attackDamageInfo.IsMiss;
            }
            return false;
        }

        protected override void RollToHit(GameObject enemy, DamageInfo damage)
        {
            if (m_cachedHitInfo != null)
            {
                // Copying every roll field makes the later damage use exactly the outcome CheckHit
                // reported.
                damage.RememberAccuracy(m_cachedHitInfo.AccuracyRating, m_cachedHitInfo.AccuracyRatingBreakdown);
                damage.RememberDefense(m_cachedHitInfo.DefenseRating, m_cachedHitInfo.DefenseRatingBreakdown);
                damage.RawHitRoll = m_cachedHitInfo.RawHitRoll;
                damage.Immune = m_cachedHitInfo.Immune;
                damage.HitType = m_cachedHitInfo.HitType;
                damage.IsResisted = m_cachedHitInfo.IsResisted;
                damage.IsForcedMiss = m_cachedHitInfo.IsForcedMiss;
                // Cleared so the cached roll is used only once.
                m_cachedHitInfo = null;
            }
            else base.RollToHit(enemy, damage);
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
            // Writes the base version number ahead of the base state; LoadVersion1 reads it back
            // in the same order.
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
            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    // Any version other than 1 throws.
                    throw new Exception("Invalid version number " + version + " passed into AttackGrapple.");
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
