/*
 * Singleton holding encounter lists that several city map roads share.
 * GetMultipathEncountersForPath lazily yields, in list order, every encounter from each list whose
 * triggers include the given road. A road listed in several lists gets each list's encounters, so
 * duplicates are possible, and lists with null Triggers are skipped.
 */
namespace Game.UI
{
    using System.Collections.Generic;
    using Onyx;
    using UnityEngine;

    public class UICityMapEncounterManager : SingletonBehavior<UICityMapEncounterManager>
    {
        [Tooltip("List of encounter lists that are made available to multiple paths.")]
        public MultiPathEncounterList[] MultipathEncounters;

        public IEnumerable<RandomEncounterData> GetMultipathEncountersForPath(UICityMapRoad path)
        {
            for (int i = 0; i < MultipathEncounters.NullSafeLength(); ++i)
            {
                if (MultipathEncounters[i].Triggers != null && MultipathEncounters[i].Triggers.Contains(path))
                {
                    for (int j = 0; j < MultipathEncounters[i].Encounters.NullSafeLength(); ++j)
                    {
                        yield return MultipathEncounters[i].Encounters[j];
                    }
                }
            }
        }

        [System.Serializable]
        public class MultiPathEncounterList
        {
            [Tooltip("List of triggers that the specified encounters are valid in.")]
            public UICityMapRoad[] Triggers;
            [Tooltip("List of encounters that are made available to the listed triggers.")]
            public RandomEncounterData[] Encounters;

            /// <summary>
            /// DesignNote is a free-form string that the shown code never reads.
            /// </summary>
            public string DesignNote = string.Empty;
        }
    }
}
