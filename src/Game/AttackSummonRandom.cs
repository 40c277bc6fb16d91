/*
 * Subclass of `AttackSummon` that picks a random subset of its summon files instead of summoning
 * every entry. With a limit of 1, one random entry is summoned. With a larger limit, a shuffled
 * copy of the list is walked up to that limit; if none of those summons succeeds, one random entry
 * is tried as a fallback. Spawning, async loading and completion all reuse the base class
 * machinery. Saving wraps the base record in another version layer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;
using AssetBundleRequest = Onyx.AssetBundleRequest;

namespace Game
{
    /// <summary>
    /// Summons a random list of characters from the list.
    /// </summary>
    [Serializable]
    public class AttackSummonRandom : AttackSummon
    {
        /// <summary>
        /// Hides the base type ID, so saved data tells this type apart from the plain summon.
        /// </summary>
        public static new readonly Guid TypeID = new Guid( "66f2580e-cbb7-48f2-9a9c-38f3f6a49297" );

        /// <summary>
        /// Hides the base version; in `Load`, `SaveVersion` refers to this value of 1.
        /// </summary>
        public new const int SaveVersion = 1;

        [NonSerialized]
        private int m_loadVersion;

        public AttackSummonRandomGameData AttackSummonRandomData { get { return AttackData as AttackSummonRandomGameData; } }
        public override String GetAnalyticName() 
        { 
            return "attack_summonRandom"; 
        }

        /// <summary>
        /// Performs the summoning of a single character.
        /// </summary>
        /// <param name="location"></param>
        private void PerformOneSummoning(Vector3 location)
        {
            if (AttackSummonData.SummonFileList.Length > 0)
            {
                // Picks one entry uniformly; an entry with an empty file name makes this a no-op
                // rather than triggering a retry.
                int ind = OEIRandom.Index(AttackSummonData.SummonFileList.Length);
                if (string.IsNullOrEmpty(AttackSummonData.SummonFileList[ind].Filename))
                {
                    return;
                }

                // Strips the extension before the loaded-asset check and the async load, as
                // `PerformSummoning` does below.
                string filePath = Path.GetFileNameWithoutExtension(AttackSummonData.SummonFileList[ind].Filename);

                if (ResourceManager.IsAssetLoaded(filePath))
                {
                    GameObject obj = ResourceManager.LoadAsset(filePath, AssetBundleHint.Characters, false,
                        RootObjectContainer.ContainerType.LocalScene) as GameObject;

                    CharacterStats stats = null;
                    if (obj != null)
                    {
                        stats = obj.GetComponent<CharacterStats>();
                    }

                    if (stats == null)
                    {
                        return;
                    }

                    SummonCreature(stats, location);
                }
                else
                {
                    AssetBundleRequest request = ResourceManager.LoadAssetAsync(filePath, AssetBundleHint.Characters);

                    if (request != null)
                    {
                        SummonAsyncLoadRequest loadRequest = new SummonAsyncLoadRequest(request, filePath, location);

                        m_summonAsyncLoadRequests.Add(loadRequest);
                    }
                }
            }
        }

        /// <inheritdoc />
        protected override void PerformSummoning(Vector3 location)
        {
            // A maximum of 0 or less summons nothing, and skips even the fallback.
            int maxSummons = AttackSummonRandomData.MaxSummons;

            // don't do any summoning below 0
            if (maxSummons <= 0)
            {
                return;
            }

            // if only one summon, do a special "short circuit" of the algorythm to avoid edge cases
            if (maxSummons == 1)
            {
                // With a limit of one, a single random pick is made instead of the
                // shuffle-and-fallback path.
                PerformOneSummoning(location);
                return;
            }

            // otherwise make sure we have something to do in case the random summon count is 0
            int summonsMade = 0;

            if (AttackSummonData.SummonFileList.Length > 0)
            {
                // create a shuffled copy of the list
                IList<SummonPath> summonFileListShuffled = AttackSummonData.SummonFileList.CloneShuffle();

                for (int i = 0; i < summonFileListShuffled.Count && i < maxSummons; i++)
                {
                    if (!string.IsNullOrEmpty(summonFileListShuffled[i].Filename))
                    {
                        string file = Path.GetFileNameWithoutExtension(summonFileListShuffled[i].Filename);

                        // Empty file names are skipped without counting; queued async loads count
                        // as made.
                        if (PerformSummoningHelper(file, location))
                        {
                            summonsMade++;
                        }
                    }
                }
            }

            // if we didn't make any spawn, spawn ~at least one creature.
            if (summonsMade == 0)
            {
                PerformOneSummoning(location);
            }
        }

        /// <inheritdoc />
        public override Guid GetTypeID()
        {
            return TypeID;
        }

        /// <inheritdoc />
        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        /// <inheritdoc />
        public override void Save( BinaryWriter writer )
        {
            // Here `base.GetSaveVersion` resolves to `AttackSummon`'s version, so the record holds
            // that version and then the full `AttackSummon` record.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        /// <inheritdoc />
        public override void SaveJson( StringBuilder writer )
        {
            base.SaveJson( writer );
        }

        /// <inheritdoc />
        public override void Load( BinaryReader reader, int version )
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
                default:
                throw new Exception("Invalid version number " + version + " passed into AttackSummonRandom.");
                case SaveVersion:
                LoadVersion1(reader);
                break;
            }
        }

        /// <inheritdoc />
        public override void LoadJson( JsonTextReader jsonReader )
        {

        }

        void LoadVersion1(BinaryReader reader)
        {
            int abilityVersion = PersistentUtils.ReadInt(reader);
            // Passes the inner version to `AttackSummon.Load`, which reads its own base version
            // and data in turn.
            base.Load(reader, abilityVersion);
        }

        [Serializable]
        private class PersistentData
        {
        }
    }
}
