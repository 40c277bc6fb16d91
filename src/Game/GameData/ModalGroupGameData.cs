/*
 * Describes a modal group: a display-name value, string lookups for it with or without a gender,
 * and a MustBeActive flag, all held on a ModalGroupComponent. The data object links that component
 * after the base links and substitutes the component's Empty when it is missing. The reference
 * type resolves the object by ID with ModalGroupGameData.Empty as its fallback.
 */
using System;
using Onyx;

namespace Game.GameData
{
    public class ModalGroupGameData : GameDataObject
    {
        public const string DataTypeID = "cb40fe60-ddf4-44cc-aade-d6e38067ad8a";
        public const string BundleName = "abilities";

        private static ModalGroupGameData s_empty;

        public static ModalGroupGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ModalGroupGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public ModalGroupComponent ModalGroupComponent { get; private set; }

        /// <summary>
        /// This is the int stored on the component, not text; the strings come from the component's
        /// GetDisplayName overloads below.
        /// </summary>
        public int DisplayName => ModalGroupComponent.DisplayName;

        public string GetDisplayName() { return ModalGroupComponent.GetDisplayName(); }
        /// <summary>
        /// The gender argument is passed through unchanged; which text each gender gets is decided
        /// by the component.
        /// </summary>
        public string GetDisplayName(Gender gender) { return ModalGroupComponent.GetDisplayName(gender); }

        public bool MustBeActive => ModalGroupComponent.MustBeActive;

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            ModalGroupComponent = GetComponent(typeof(ModalGroupComponent)) as ModalGroupComponent;
            if (ModalGroupComponent == null)
                ModalGroupComponent = ModalGroupComponent.Empty;
        }
    }

    [Serializable]
    public class ModalGroupGameDataReference : GameDataReference
    {
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(ModalGroupGameData.DataTypeID) };

        private ModalGroupGameData m_data;

        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        protected override GameDataObject GetGameDataObject() { return Data; }

        public ModalGroupGameData Data
        {
            get
            {
                // Returns the cached object, including a cached Empty, so a failed lookup is not
                // retried on later reads.
                if (m_data != null)
                    return m_data;

                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as ModalGroupGameData;
            if (m_data == null)
            {
                m_data = ModalGroupGameData.Empty;
                // Outside play mode the serialized ID is kept, so the editor still holds the ID
                // that failed to resolve.
                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        public ModalGroupComponent ModalGroupComponent => Data.ModalGroupComponent;

        public int DisplayName => ModalGroupComponent.DisplayName;

        public string GetDisplayName() { return ModalGroupComponent.GetDisplayName(); }
        public string GetDisplayName(Gender gender) { return ModalGroupComponent.GetDisplayName(gender); }

        public bool MustBeActive => ModalGroupComponent.MustBeActive;
    }
}
