/*
 * Runs a melee attack with two melee-only rules on top of the base attack. When the redirect check
 * runs, a hostile object target carrying a RedirectMeleeAttacks status has the attack moved to a
 * random creature. That creature comes from a hostiles-in-range query around the owner, within the
 * total attack distance. The ideal attack distance is the base value adjusted by the owner's
 * MeleeAttackDistanceMultiplier status effects. Saving writes only the base state, behind a
 * version number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Game.GameData;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Class for melee type attack.
    /// </summary>
    [Serializable]
    public class AttackMelee : AttackBase
    {
        public const int SaveVersion = 1;

        [Serializable]
        private class PersistentData
        {

        }

        public static readonly Guid TypeID = new Guid("27e1dc32-df92-4770-98d1-c0d211659f17");

        public Game.GameData.AttackMeleeGameData AttackMeleeData
        {
            // Returns null, rather than throwing, when AttackData is some other type.
            get { return AttackData as Game.GameData.AttackMeleeGameData; }
        }

        [NonSerialized]
        private int m_loadVersion;

        protected override void CheckOnEnterRedirect()
        {
            // Only hostile object targets are redirected. Location targets and non-hostile targets
            // keep their target.
            if (CurrentTargetStyle == GameData.TargetStyle.Object
                && IsHostile(TargetObject))
            {
                CharacterStats stats = TargetObject.GetComponent<CharacterStats>();
                if (stats && stats.StatusEffectManager.HasStatusEffectByType(GameData.StatusEffectType.RedirectMeleeAttacks))
                {
                    // Find a new target for this attack.
                    List<GameObject> potentialTargets = new List<GameObject>();
                    // The search is centred on the owner and limited by TotalAttackDistance.
                    // Hostility is judged from the current target's faction.
                    CreaturesInRangeParams param = CreaturesInRangeParams.HostilesInRange(TargetObject.GetComponent<Faction>(), Owner.transform.position, TotalAttackDistance);
                    GameUtilities.GetCreaturesInRange(potentialTargets, param);
                    // The replacement is assigned before the base check runs, so the base logic
                    // sees the new target.
                    TargetObject = OEIRandom.Element(potentialTargets);
                }
            }

            base.CheckOnEnterRedirect();
        }

        public override string GetAnalyticName()
        {
            return "attack_melee";
        }

        protected override void ImpactImpl()
        {
            base.ImpactImpl();
        }

        public override float TotalIdealAttackDistance
        {
            get
            {
                CharacterStats ownerStats = Owner.GetComponent<CharacterStats>();
                // The base float is wrapped as an AdjustedValue so that status effects can adjust
                // it.
                AdjustedValue totalDistance = (AdjustedValue)base.TotalIdealAttackDistance;

                if (ownerStats != null)
                {
                    // If the owner has no CharacterStats, the base distance is used unchanged.
                    totalDistance = ownerStats.StatusEffectManager.CalculateStatValueForAttack(totalDistance, Game.GameData.StatusEffectType.MeleeAttackDistanceMultiplier, this);
                }

                return Mathf.Max(MinIdealAttackDistance, (float)totalDistance);
            }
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
                    throw new Exception("Invalid version number " + version + " passed into AttackMelee.");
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
