/*
 * Gives serialized fields a typed handle to a bestiary entry. On first use the ID is resolved
 * through the resource manager to a BestiaryEntryGameData object, which is then cached. When the
 * lookup does not find an object of that type, the reference uses BestiaryEntryGameData.Empty
 * instead and, while the game is playing, clears its ID. Every other property and both
 * GetDescription overloads go through BestiaryEntryComponent, so reading any of them performs the
 * same lazy load.
 */
using Game.GameData;
using Newtonsoft.Json;
using System;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    [System.Serializable]
    public class BestiaryEntryGameDataReference : GameDataReference
    {
        /// <summary>
        /// The accepted data type is written inline here rather than taken from a constant, and
        /// GetDataTypes returns this shared array.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid("fc1cbcae-4d42-44bd-a8a0-cae9fb2cc9ce") };

        private BestiaryEntryGameData m_data = null;

        public BestiaryEntryGameDataReference()
        {
        }


        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        // This class is special and assumes that a dataset must always be set unless ID == Empty
        public BestiaryEntryGameData Data
        {
            get
            {
                // Once m_data holds an object, later reads skip the lookup.
                if (m_data != null)
                {
                    // We have been assigned, we are good to go
                    return m_data;
                }

                AssignReference();

                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();

            // A null from the as cast covers both a missing ID and an object of a different type.
            m_data = ResourceManager.GetGameDataObject(ID) as BestiaryEntryGameData;
            if (m_data == null)
            {
                m_data = BestiaryEntryGameData.Empty;
                // The ID is cleared only at runtime; outside play mode the stored ID is left as it
                // was.
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        public BestiaryEntryComponent BestiaryEntryComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.BestiaryEntryComponent;
                }

                // When nothing is cached, the entry is loaded first, and the component is then
                // read from whatever AssignReference stored.
                AssignReference();

                return m_data.BestiaryEntryComponent;
            }
        }

        public CharacterStatsGameData CharacterStats
        {
            get { return this.BestiaryEntryComponent.CharacterStats; }
        }

        public Guid CharacterStatsID
        {
            get { return this.BestiaryEntryComponent.CharacterStatsID; }
        }

        public int KillsToMaster
        {
            get { return this.BestiaryEntryComponent.KillsToMaster; }
        }

        public float ExperienceMultiplier
        {
            get { return this.BestiaryEntryComponent.ExperienceMultiplier; }
        }

        public BestiaryEntryGameData ParentObject
        {
            get { return this.BestiaryEntryComponent.ParentObject; }
        }

        public Guid ParentObjectID
        {
            get { return this.BestiaryEntryComponent.ParentObjectID; }
        }

        public string PicturePath
        {
            get { return this.BestiaryEntryComponent.PicturePath; }
        }

        public int Description
        {
            get { return this.BestiaryEntryComponent.Description; }
        }

        public string GetDescription()
        {
            return this.BestiaryEntryComponent.GetDescription();
        }

        public string GetDescription(Gender gender)
        {
            return this.BestiaryEntryComponent.GetDescription(gender);
        }

        public bool OverrideDamage
        {
            get { return this.BestiaryEntryComponent.OverrideDamage; }
        }

        public DamageData PrimaryDamage
        {
            get { return this.BestiaryEntryComponent.PrimaryDamage; }
        }

        public DamageData SecondaryDamage
        {
            get { return this.BestiaryEntryComponent.SecondaryDamage; }
        }

        public BestiaryRevealPointOverride[] OverrideRevealPoints
        {
            get { return this.BestiaryEntryComponent.OverrideRevealPoints; }
        }
    }
}
