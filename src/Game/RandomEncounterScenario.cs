/*
 * Holds a scenario type and its spawn points, each pairing a waypoint with a spawn type. Reserved
 * is a property, so Unity does not serialize it and it is only runtime state.
 */
using System;
using UnityEngine;


namespace Game
{
    [Serializable]
    public class EncounterSpawnPoint
    {
        public bool Reserved { get; set; }
        
        public Waypoint SpawnPoint;
        public GameData.EncounterSpawnType SpawnType;
    }
    
    public class RandomEncounterScenario : MonoBehaviour
    {
        public GameData.EncounterScenarioType ScenarioType;
        public EncounterSpawnPoint[] EncounterSpawns;
    }
}
