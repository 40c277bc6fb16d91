/*
 * Exposes a display-style component's format string, as an int and as text with an optional gender
 * overload, together with its intrinsic attack-filter strings. The data object links that
 * component in AssignComponentLinks and substitutes the component's Empty when it is absent; every
 * accessor forwards to it. The reference class mirrors the same accessors, but first resolves its
 * ID through ResourceManager on demand, caches the result and falls back to the shared Empty data.
 */
using System;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    public class StatusEffectAttackFilterDisplayGameData : GameDataObject
    {
        public const string DataTypeID = "dda74445-bd8a-4cc6-bf22-43c460a3cbcd";
        public const string BundleName = "statuseffects";

        public StatusEffectAttackFilterDisplayGameData() { }
        
        static StatusEffectAttackFilterDisplayGameData s_empty = null;
        /// <summary>
        /// One placeholder instance is created on first use and shared by every failed reference
        /// lookup in this file.
        /// </summary>
        public static StatusEffectAttackFilterDisplayGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new StatusEffectAttackFilterDisplayGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                
                return s_empty;
            }
        }

        
        public StatusEffectAttackFilterDisplayStyleComponent StatusEffectAttackFilterDisplayStyleComponent { get; private set; }

        /// <summary>
        /// This is an int, while the GetFormatString overloads below return text; both come from
        /// the same component.
        /// </summary>
        public int FormatString { get { return StatusEffectAttackFilterDisplayStyleComponent.FormatString; } }

        public string GetFormatString()
        {
            return StatusEffectAttackFilterDisplayStyleComponent.GetFormatString();
        }

        public string GetFormatString(Gender gender)
        {
            return StatusEffectAttackFilterDisplayStyleComponent.GetFormatString(gender);
        }

        public GuiDatabaseString[] IntrinsicAttackFilters { get { return StatusEffectAttackFilterDisplayStyleComponent.IntrinsicAttackFilters; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            StatusEffectAttackFilterDisplayStyleComponent = GetComponent(typeof(StatusEffectAttackFilterDisplayStyleComponent)) as StatusEffectAttackFilterDisplayStyleComponent;
            // The Empty fallback lets every forwarding member read the component without a null
            // check once this method has run.
            if (StatusEffectAttackFilterDisplayStyleComponent == null)
                StatusEffectAttackFilterDisplayStyleComponent = StatusEffectAttackFilterDisplayStyleComponent.Empty;
        }

    }

    [Serializable]
    public class StatusEffectAttackFilterDisplayGameDataReference : GameDataReference
    {
        StatusEffectAttackFilterDisplayGameData m_data = null;

        public StatusEffectAttackFilterDisplayGameDataReference() { }
        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }
        protected override GameDataObject GetGameDataObject() { return Data; }

        public StatusEffectAttackFilterDisplayGameData Data
        {
            get 
            { 
                if (m_data != null) return m_data; 
                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // A missing object and one of another type both come back null from the as-cast and
            // end up as Empty.
            m_data = ResourceManager.GetGameDataObject(ID) as StatusEffectAttackFilterDisplayGameData;
            if (m_data == null)
            {
                m_data = StatusEffectAttackFilterDisplayGameData.Empty;
                // The ID is cleared only while the application is playing; outside play mode the
                // stored ID is left as it was.
                if (Application.isPlaying)
                    ID = Guid.Empty;
            }
        }
        
        /// <summary>
        /// The forwarding members below go through this property, so whichever is read first
        /// triggers AssignReference if nothing is cached yet.
        /// </summary>
        public StatusEffectAttackFilterDisplayStyleComponent StatusEffectAttackFilterDisplayStyleComponent { get { if (m_data != null) { return m_data.StatusEffectAttackFilterDisplayStyleComponent; } AssignReference(); return m_data.StatusEffectAttackFilterDisplayStyleComponent; } }
        public int FormatString { get { return StatusEffectAttackFilterDisplayStyleComponent.FormatString; } }

        public string GetFormatString()
        {
            return StatusEffectAttackFilterDisplayStyleComponent.GetFormatString();
        }

        public string GetFormatString(Gender gender)
        {
            return StatusEffectAttackFilterDisplayStyleComponent.GetFormatString(gender);
        }

        public GuiDatabaseString[] IntrinsicAttackFilters { get { return StatusEffectAttackFilterDisplayStyleComponent.IntrinsicAttackFilters; } }

        #region Static Members

        static Guid[] s_dataTypeIDs = new Guid[]{ new Guid(StatusEffectAttackFilterDisplayGameData.DataTypeID) };

        #endregion
    }
}
