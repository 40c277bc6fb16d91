/*
 * Models world-map encounters: a shared base decides validity from the encounter's game data, and
 * subclasses add either a selection weight or a fixed position along the path.
 */
using System;
using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game
{
    [System.Serializable]
	public abstract class MapEncounterData
	{
        public WorldMapEncounterGameDataReference GameData = new WorldMapEncounterGameDataReference();

        public virtual bool	IsValid()
        {
            // Valid only when the validity expression evaluates true and, for a once-only
            // encounter, the world map has not yet recorded this ID as seen.
            return ScriptManager.EvaluateExpression(GameData.Data.ValidityConditions) && (!GameData.Data.OnceOnly || !WorldMapGlobal.Instance.HasSeenEncounter(GameData.ID));
        }
		
		public static bool DebugRandomEncountersDisabled;

        public override string ToString()
		{
			return GameData.Data.DebugName;
		}
	}
	
	[System.Serializable]
	public class RandomEncounterData : MapEncounterData
	{
		[Tooltip("The weight for choosing this encounter.")]
		public float Weight = 1.0f;

        public override bool IsValid()
        {
            // Random encounters also drop out while the static debug switch is set.
            return base.IsValid() && !DebugRandomEncountersDisabled;
        }
	}
	
	[System.Serializable]
	public class AlwaysEncounterData : MapEncounterData
	{
		[Tooltip("If set, the encounter will always appear in a fixed position.")]
		public bool	ForcePosition;
		[Tooltip("The ratio along the path at which this encounter will always appear.")]
		[Range(0.0f, 1.0f)] public float ForcedPosition;
	}
}
