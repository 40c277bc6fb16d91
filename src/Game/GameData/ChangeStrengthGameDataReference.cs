/*
 * Serializable handle that resolves a stored ID to a ChangeStrengthGameData through
 * ResourceManager the first time its data or component is read, then keeps the result.
 * GetDataTypes reports a single type ID, held in s_dataTypeIDs. When the lookup fails, the shared
 * ChangeStrengthGameData.Empty is used instead, and during play the ID is also reset to
 * Guid.Empty. The int, string and gender-specific members all pass through
 * ChangeStrengthComponent, so reading any of them can trigger the first lookup.
 */
namespace Game.GameData
{
    using Onyx;
    using System;
    using UnityEngine;

    [Serializable]
    public class ChangeStrengthGameDataReference : GameDataReference
    {
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid("32e5c672-85db-423f-b363-71c8a08674fc") };
        private ChangeStrengthGameData m_data;

        public ChangeStrengthGameDataReference()
        {
        }

        public override Guid[] GetDataTypes() => 
            s_dataTypeIDs;

        protected override GameDataObject GetGameDataObject() => 
            this.Data;

        public ChangeStrengthGameData Data
        {
            get
            {
                // m_data is null only before the first AssignReference; afterwards it holds either
                // the loaded object or Empty, so the lookup runs once.
                if (this.m_data != null)
                {
                    return this.m_data;
                }
                this.AssignReference();
                return this.m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            this.m_data = ResourceManager.GetGameDataObject(base.ID) as ChangeStrengthGameData;
            // The as cast yields null both for an unknown ID and for an object of another type;
            // falling back to Empty keeps every pass-through member below from dereferencing null.
            if (this.m_data == null)
            {
                this.m_data = ChangeStrengthGameData.Empty;
                // The ID is cleared only at play time, so in the editor the stored ID is kept even
                // when it does not resolve.
                if (Application.isPlaying)
                {
                    base.ID = Guid.Empty;
                }
            }
        }

        public ChangeStrengthComponent ChangeStrengthComponent
        {
            get
            {
                if (this.m_data != null)
                {
                    return this.m_data.ChangeStrengthComponent;
                }
                this.AssignReference();
                return this.m_data.ChangeStrengthComponent;
            }
        }

        public int ReputationValue =>
            this.ChangeStrengthComponent.ReputationValue;

        public int DispositionValue =>
            this.ChangeStrengthComponent.DispositionValue;

        public int RelationshipValue =>
            this.ChangeStrengthComponent.RelationshipValue;

        public int DisplayName =>
            this.ChangeStrengthComponent.DisplayName;

        public string GetDisplayName() => 
            this.ChangeStrengthComponent.GetDisplayName();

        public string GetDisplayName(Gender gender) => 
            this.ChangeStrengthComponent.GetDisplayName(gender);

        public int FormatString =>
            this.ChangeStrengthComponent.FormatString;

        public string GetFormatString() => 
            this.ChangeStrengthComponent.GetFormatString();

        public string GetFormatString(Gender gender) => 
            this.ChangeStrengthComponent.GetFormatString(gender);
    }
}
