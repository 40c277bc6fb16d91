/*
 * Pairs an encounter with the fraction of a road's length where it fires; a null encounter means
 * none, and Trigger passes the encounter to the world map.
 */
using Game.GameData;
using Onyx;

namespace Game.UI
{
    public struct CityMapEncounterEvent
    {
        public readonly WorldMapEncounterGameData Encounter;
        /// <summary>
        /// Compared with the share of the road travelled; a route whose last map point is end B
        /// uses one minus this value.
        /// </summary>
        public readonly float NormalizedPathDistance;

        public CityMapEncounterEvent(WorldMapEncounterGameData encounter, float normalizedPathDistance)
        {
            Encounter = encounter;
            NormalizedPathDistance = normalizedPathDistance;
        }

        public bool IsEmpty
        {
            get
			{
                return Encounter == null;
			}
        }

        public static CityMapEncounterEvent Empty
		{
            get
			{
                // The default value leaves Encounter null, so IsEmpty is true.
                return new CityMapEncounterEvent();
			}
		}

        /// <summary>
        /// Trigger this encounter.
        /// </summary>
        public void Trigger()
        {
            if (!IsEmpty)
            {
                SingletonBehavior<WorldMapGlobal>.Instance.FireEncounter(Encounter);
            }
        }
    }
}
