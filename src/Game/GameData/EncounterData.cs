/*
 * One character's settings in an Encounter: how it emerges (its emerge animation index, the point it
 * emerges at, whether it skips the occlusion effect and scanning while lurking, which it shares with
 * its EmergeController) and where its animal companion appears.
 */
using System;
using UnityEngine;

namespace Game.GameData
{
    [Serializable]
    public class EncounterData
    {
        public int EmergeIndex;
        public Transform EmergePoint;
        public bool NoOcclusionEmerge;
        public bool NoScanDuringLurk;

        [Tooltip("If set, the character's animal companion appears here, apart from the encounter.")]
        public Transform AnimalCompanionSpawnPoint;
    }
}
