/*
 * Swaps the owner and the victim of the owner's beam hit: whenever the owner's stats raise a beam
 * hit with a victim, threats are broken on both sides and their world positions are exchanged.
 * HookupEvents and DetachEvents subscribe and unsubscribe the handler as a pair, so they must be
 * kept symmetric. Saving writes one int and then the base data, and loading accepts only version
 * 1, which reads that int back as the base version.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game
{
    [System.Serializable]
    public class GenericAbilityWithPositionSwap : GenericAbility
    {
        /// <summary>
        /// Returned unchanged by GetTypeID.
        /// </summary>
        public static readonly System.Guid TypeID = new System.Guid("94939e86-eb53-4ff2-a366-7795d0d3410c");
        public const int SaveVersion = 1;
        [System.NonSerialized]
        private int m_loadVersion = 0;



        [System.Serializable]
        private class PersistentData
        {
        }

        public GenericAbilityWithPositionSwap()
        {
        }

        public override System.Guid GetTypeID()
        {
            return TypeID;
        }

        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        public override void Save(BinaryWriter writer)
        {
            // The int written here is the base class's save version, not SaveVersion; LoadVersion1
            // reads it back and passes it to base.Load, so these two methods must stay in step.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());

            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            // Only version 1 is understood; any other value throws before anything is read.
            switch (m_loadVersion)
            {
                case 1: LoadVersion1(reader); break;
                default:
                    throw new System.Exception("Invalid version number " + version + " passed into GenericAbilityWithPositionSwap.");
            }
        }


        /// <summary>
        /// Reads nothing from jsonReader, so a JSON load leaves this object unchanged.
        /// </summary>
        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(BinaryReader reader)
        {
            int elementSize = PersistentUtils.ReadInt(reader);
            base.Load(reader, elementSize);
        }

        protected override void HookupEvents()
        {
            base.HookupEvents();
            // With no OwnerStats nothing is subscribed, and DetachEvents checks the same
            // condition, so nothing is left half attached.
            if (OwnerStats != null)
            {
                OwnerStats.OnBeamHits += HandleStatsOnBeamHits;
            }
        }

        protected override void DetachEvents()
        {
            base.DetachEvents();
            if (OwnerStats != null)
            {
                OwnerStats.OnBeamHits -= HandleStatsOnBeamHits;
            }
        }

        private void HandleStatsOnBeamHits(GameObject source, CombatEventArgs args)
        {
            if (args.Victim != null)
            {
                // The victim may have no AIController, in which case only the owner's threats are
                // broken; OwnerAI itself is used without a null check.
                AIController enemyAI = ComponentUtils.GetComponent<AIController>(args.Victim);
                if (enemyAI != null)
                {
                    enemyAI.BreakAllThreats(false);
                }
                OwnerAI.BreakAllThreats(false);
                // Swap the players and the enemies position
                Vector3 ownerPosition = Owner.transform.position;  
                // The owner's position was cached in the line above so the victim can receive it
                // after the owner has moved; e.g. owner (0,0,0) and victim (5,0,2) end at (5,0,2)
                // and (0,0,0).
                Owner.transform.position = args.Victim.transform.position;
                args.Victim.transform.position = ownerPosition;
            }
        }
    }
}
