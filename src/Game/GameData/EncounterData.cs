/*
 * How one character of an encounter appears: the character, where its animal companion spawns,
 * and how it emerges (from which point, with which animation, whether it scans while lurking).
 */
using System;
using UnityEngine;

namespace Game.GameData
{
    [Serializable]
    public class EncounterData
    {
        public GameObject Character;
        public Transform AnimalCompanionSpawnPoint;
        public Transform EmergePoint;
        public int EmergeIndex = 1;
        public bool NoOcclusionEmerge = true;
        public bool NoScanDuringLurk;
    }
}
