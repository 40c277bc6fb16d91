/*
 * Runs a pulsed area attack that, on each pulse, resolves a configured child attack either on one
 * randomly picked target inside the area or at a random point within it. ApplyEffectsInArea does
 * the per-pulse work. For object targeting it gathers candidates through FindAoeTargets, which
 * drops any target already hit MaxHitsPerTarget times according to m_hitTargets, then resolves the
 * child on one of them and raises that target's count. ImpactImpl clears those counts before the
 * base impact runs. PulseIntervalRate spreads the configured hits over the duration, and the child
 * attack is allocated on first use and reused for later pulses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    [SerializableAttribute]
    public class AttackRandomAOE : AttackPulsedAOE
    {
        /// <summary>
        /// Child attack cached by RandomAttack; not serialized, so it is rebuilt from the game data
        /// on the first access after a load.
        /// </summary>
        [NonSerialized]
        protected AttackBase m_randomAttack;

        public static readonly Guid TypeID = new Guid("80d7e797-20f1-472d-bb77-064735a52477");

        [Serializable]
        private class PersistentData
        {
        }

        /// <summary>
        /// Counts how many times each target has been hit by this attack
        /// </summary>
        private Dictionary<GameObject, int> m_hitTargets = new Dictionary<GameObject, int>();

        /// <summary>
        /// Typed view of AttackData; null if the data asset is not an AttackRandomAOEGameData.
        /// </summary>
        public AttackRandomAOEGameData AttackRandomAOEData
        {
            get { return AttackData as AttackRandomAOEGameData; }
        }

        /// <summary>
        /// Allocates the child attack on first access and links it to this attack as both Origin
        /// and ParentAttack. If no child is configured it stays null. If allocation returns null,
        /// the next access tries again because the cache is still empty.
        /// </summary>
        public virtual AttackBase RandomAttack
        {
            get
            {
                if (m_randomAttack == null && !AttackRandomAOEData.RandomAttack.IsNullOrEmpty())
                {
                    m_randomAttack = AttackManager.AllocateAttack(AttackRandomAOEData.RandomAttack, Owner);
                    if (m_randomAttack != null)
                    {
                        m_randomAttack.Origin = this;
                        m_randomAttack.ParentAttack = this;
                    }
                }

                return m_randomAttack;
            }
        }

        /// <summary>
        /// Time between pulses. With no positive duration the base rate applies. Otherwise the
        /// duration is split over NumHits. Example: Duration 3 and NumHits 4 gives 3 / 3 = 1.0
        /// outside tactical combat, where the final hit lands when the full duration ends, and 3 /
        /// 4 = 0.75 inside it. A NumHits of 1 or less uses the whole duration as one interval.
        /// </summary>
        public override float PulseIntervalRate
        {
            get
            {
                if (AttackRandomAOEData.Duration <= 0.0f)
                {
                    return base.PulseIntervalRate;
                }
                else
                {
                    if (AttackRandomAOEData.NumHits > 1)
                    {
                        int hitCount = AttackRandomAOEData.NumHits;
                        if (!TacticalModeManager.IsInTacticalCombat(Owner))
                        {
                            // -1 for finishing message hit at time of full elapsed duration
                            hitCount -= 1;
                        }
                        return AttackRandomAOEData.Duration / hitCount;
                    }
                    else
                    {
                        return AttackRandomAOEData.Duration;
                    }
                }
            }
        }

        public override string GetAnalyticName()
        {
            return "attack_randomAOE";
        }

        /// <summary>
        /// Resets per-target hit counts so that MaxHitsPerTarget is counted per impact rather than
        /// over the attack's whole life.
        /// </summary>
        protected override void ImpactImpl()
        {
            m_hitTargets.Clear();

            base.ImpactImpl();
        }

        /// <summary>
        /// Resolves one pulse at position. The cast direction is the flattened caster-to-target
        /// vector, normalized. When the target sits on the caster (length below float.Epsilon), the
        /// caster's forward is used so the direction is never zero.
        /// </summary>
        public override void ApplyEffectsInArea(Vector3 position, GameObject excludedObject)
        {
            GameObject caster = Owner;
            Vector3 castDirection = TargetLocation.Subtract2D(caster.transform.position).ToVector3();
            float distance = castDirection.magnitude;
            if (distance < float.Epsilon)
            {
                castDirection = caster.transform.forward;
            }
            else
            {
                castDirection /= distance;
            }

            AbilityAudioManager.Instance.PlayPulse(AbilityOrigin, position);

            DebugAttacks.LogAttackAOEApplyEffectsInAreaStatic(position, castDirection, this);

            if (AttackRandomAOEData.RandomTargetStyle == TargetStyle.Object)
            {
                m_targetCache.Clear();
                // Goes through this class's FindAoeTargets override, so targets that have reached
                // their hit limit are already excluded from m_targetCache.
                FindAoeTargets(m_targetCache, castDirection, position, false);
                if (m_targetCache.Count > 0)
                {
                    // Picks one candidate uniformly from the cache; an empty cache means nothing
                    // is hit this pulse.
                    int randomTargetIdx = OEIRandom.Range(0, m_targetCache.Count);
                    GameObject randomTarget = m_targetCache[randomTargetIdx];
                    if (RandomAttack != null)
                    {
                        InitChild(RandomAttack);
                        RandomAttack.CloneAndResolveImmediately(randomTarget);
                    }

                    // The hit is counted even when no child attack is configured, so the
                    // per-target limit still limits repeat picks.
                    int hitCount = 0;
                    m_hitTargets.TryGetValue(randomTarget, out hitCount);
                    m_hitTargets[randomTarget] = hitCount + 1;
                }
            }
            else if (RandomAttack != null)
            {
                InitChild(RandomAttack);
                // Location targeting: the child is resolved at a random ground point, shrunk so
                // that an AOE child stays inside this attack's radius.
                RandomAttack.CloneAndResolveImmediately(GetRandomLocation(position, AdjustedBlastRadius, RandomAttack));
            }
        }

        /// <summary>
        /// Runs the base search and then removes targets whose recorded hit count has reached
        /// MaxHitsPerTarget. A value of zero or less disables the limit, and targets with no record
        /// are kept. The filter applies to UI queries (forUi) as well.
        /// </summary>
        public override void FindAoeTargets(List<GameObject> myTargets, Vector3 parentForward, Vector3 hitPosition, bool forUi)
        {
            base.FindAoeTargets(myTargets, parentForward, hitPosition, forUi);

            if (AttackRandomAOEData.MaxHitsPerTarget > 0)
            {
                // Filter the targets based on how many hits each target has had vs. the max hits per target
                for (int index = myTargets.Count - 1; index >= 0; --index)
                {
                    int hitCount = 0;
                    if (m_hitTargets.TryGetValue(myTargets[index], out hitCount))
                    {
                        if (hitCount >= AttackRandomAOEData.MaxHitsPerTarget)
                        {
                            myTargets.RemoveAt(index);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a random point within radius of center on the XZ plane, snapped to the walkable
        /// nav mesh.
        /// </summary>
        Vector3 GetRandomLocation(Vector3 center, float radius, AttackBase randomAttack)
        {
            float newRadius = radius;

            {
                AttackAOE aoeAttack = randomAttack as AttackAOE;
                // Shrinks the radius by the child's blast radius so the child's blast stays inside
                // this one. Example: radius 5 and child blast 2 gives 3. If the child blast is at
                // least the radius, the radius is left unchanged.
                if (aoeAttack != null)
                {
                    if (newRadius > aoeAttack.AdjustedBlastRadius)
                    {
                        newRadius -= aoeAttack.AdjustedBlastRadius;
                    }
                }
            }

            float targetX = 0.0f;
            float targetY = 0.0f;
            float targetZ = 0.0f;

            // The unit-circle point's x maps to world X and its y to world Z; the height is kept
            // from center.
            Vector2 randomPoint = UnityEngine.Random.insideUnitCircle;
            {
                targetX = center.x + randomPoint.x * newRadius;
                targetY = center.y;
                targetZ = center.z + randomPoint.y * newRadius;
            }

            Vector3 target = new Vector3(targetX, targetY, targetZ);

            UnityEngine.AI.NavMeshHit navMeshHit;
            navMeshHit = new UnityEngine.AI.NavMeshHit();

            // Looks for the nearest walkable nav mesh point within 100 units. If none is found,
            // the raw point is used.
            if (NavMeshUtility.SamplePosition(target, out navMeshHit, 100.0f, NavMeshUtility.WalkableAreasMask))
            {
                return navMeshHit.position;
            }
            else
            {
                return target;
            }
        }

        public override Guid GetTypeID() { return TypeID; }
        public override int GetSaveVersion() { return SaveVersion; }
        public const int SaveVersion = 1;
        [NonSerialized]
        private int m_loadVersion;

        /// <summary>
        /// Writes the base class's save version ahead of the base data; LoadVersion1 reads it back
        /// in the same order.
        /// </summary>
        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        /// <summary>
        /// Only save version 1 is accepted; any other value throws.
        /// </summary>
        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
                case 1: LoadVersion1(reader); break;
                default: throw new System.Exception("Invalid version number " + version + " passed into " + "AttackRandomAOE" + ".");
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {

        }

        /// <summary>
        /// Reads the base version written by Save and hands it to the base loader, so the base can
        /// parse its own format.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            int version = PersistentUtils.ReadInt(reader);

            base.Load(reader, version);
        }
    }
}
