/*
 * Serializable handle that lazily resolves its ID to a ChantGameData through ResourceManager and
 * caches it, exposing the data and the component accessors ChantGameData offers. A failed lookup
 * is replaced with ChantGameData.Empty, and during play the ID is also reset to Guid.Empty. Each
 * data and component accessor resolves on first use, so callers need not call AssignReference
 * first.
 */
namespace Game.GameData
{
    using Onyx;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [Serializable]
    public class ChantGameDataReference : GameDataReference
    {
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(ChantGameData.DataTypeID) };
        private ChantGameData m_data;

        public ChantGameDataReference()
        {
        }

        public override Guid[] GetDataTypes() => 
            s_dataTypeIDs;

        protected override GameDataObject GetGameDataObject() => 
            this.Data;

        public ChantGameData Data
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data;
                }
                this.AssignReference();
                return this.m_data;
            }
        }

        /// <summary>
        /// Lets a reference be used wherever a ChantGameData is expected; the conversion reads
        /// Data, so it triggers the lookup if none has happened yet.
        /// </summary>
        public static implicit operator ChantGameData(ChantGameDataReference reference) => 
            reference.Data;

        public override void AssignReference()
        {
            base.AssignReference();
            this.m_data = ResourceManager.GetGameDataObject(base.ID) as ChantGameData;
            // Null covers both an unknown ID and an object of another type; using Empty keeps the
            // component accessors below from dereferencing null.
            if (this.m_data == null)
            {
                this.m_data = ChantGameData.Empty;
                // The ID is cleared only while playing, which leaves the stored ID untouched in
                // the editor.
                if (Application.isPlaying)
                {
                    base.ID = Guid.Empty;
                }
            }
        }

        public GenericAbilityComponent GenericAbilityComponent
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data.GenericAbilityComponent;
                }
                this.AssignReference();
                return this.m_data.GenericAbilityComponent;
            }
        }

        public ChantComponent ChantComponent
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data.ChantComponent;
                }
                this.AssignReference();
                return this.m_data.ChantComponent;
            }
        }

        public ProgressionUnlockableComponent ProgressionUnlockableComponent
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data.ProgressionUnlockableComponent;
                }
                this.AssignReference();
                return this.m_data.ProgressionUnlockableComponent;
            }
        }

        public List<PhraseGameData> StartingPhrases =>
            this.ChantComponent.StartingPhrases;
    }
}
