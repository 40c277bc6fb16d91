using System;
using System.Collections.Generic;
using UnityEngine;

using Onyx;

namespace Game
{
    /// <summary>Defines encounters that are made available to multiple zones.</summary>
    public class MultiZoneEncounterManager : MonoBehaviour
    {
        #region Unity Function
        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
            ComponentUtils.NullOutObjectReferences(this);
        }
        #endregion

        /// <summary>Gets the set of encounters that are valid in the specified zone.</summary>
        /// <param name="zone">The zone to find multizone encounters for.</param>
        /// <returns>A list of encounters that are valid in the specified zone.</returns>
        public IEnumerable<RandomEncounterData> GetMultizoneEncountersForZone(WorldMapEncounterTrigger zone)
        {
            for (int i = 0; i < Onyx.ArrayUtils.NullSafeLength(MultizoneEncounters); i++)
            {
                if (MultizoneEncounters[i].Triggers.Contains(zone))
                {
                    for (int j = 0; j < Onyx.ArrayUtils.NullSafeLength(MultizoneEncounters[i].Encounters); j++)
                    {
                        yield return MultizoneEncounters[i].Encounters[j];
                    }
                }
            }
        }

        /// <summary>The currently active instance of the MultizoneEncounterManager.</summary>
        public static MultiZoneEncounterManager Instance { get; private set; }

        /// <summary>List of encounter lists that are made available to multiple zones.</summary>
        [Tooltip("List of encounter lists that are made available to multiple zones.")]
        public MultiZoneEncounterList[] MultizoneEncounters;
        /// <summary>Defines a set of encounters that are valid in multiple zones.</summary>
        [Serializable]
        public class MultiZoneEncounterList
        {
            /// <summary>List of triggers that the specified encounters are valid in.</summary>
            [Tooltip("List of triggers that the specified encounters are valid in.")]
            public WorldMapEncounterTrigger[] Triggers;
            /// <summary>List of encounters that are made available to the listed triggers.</summary>
            [Tooltip("List of encounters that are made available to the listed triggers.")]
            public RandomEncounterData[] Encounters;
            /// <summary>For design notes only. Please put your notes here.</summary>
            public string DesignNote = string.Empty;
        }
    }
}
