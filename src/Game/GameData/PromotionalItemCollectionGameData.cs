/*
 * Wraps a promotional item collection record in two classes. The data object finds its
 * PromotionalItemCollectionComponent when component links are assigned and exposes the collection
 * structure through that component. The serializable reference class stores only an ID and
 * resolves it to the data object the first time it is used. Both classes fall back to shared Empty
 * placeholders when a component or an object is missing. AssignComponentLinks must run on the data
 * object before its forwarding property is read, because until then the component property is
 * still null.
 */
using System;
using System.Xml.Serialization;
using JetBrains.Annotations;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class PromotionalItemCollectionGameData : GameDataObject
    {
        public const string DataTypeID = "1e33448a-76e3-429d-b3f1-dfe6d42a1bfc";
        public const string BundleName = "items";

        public PromotionalItemCollectionGameData()
        {
        }

        /// <summary>
        /// Shared placeholder, created on the first read of Empty and reused afterwards.
        /// InitEmptyGameDataObject runs on it once, before it is handed out.
        /// </summary>
        static PromotionalItemCollectionGameData s_empty = null;
        public static PromotionalItemCollectionGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new PromotionalItemCollectionGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public PromotionalItemCollectionComponent PromotionalItemCollectionComponent { get; private set; }

        public PromotionalItemCollectionStructure PromotionalItemCollections { get { return PromotionalItemCollectionComponent.PromotionalItemCollections; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // When the object carries no component of this type, the as-cast yields null and the
            // shared Empty component is stored instead, so PromotionalItemCollections still has a
            // component to forward to.
            PromotionalItemCollectionComponent = GetComponent(typeof(PromotionalItemCollectionComponent)) as PromotionalItemCollectionComponent;
            if (PromotionalItemCollectionComponent == null)
            {
                PromotionalItemCollectionComponent = Game.GameData.PromotionalItemCollectionComponent.Empty;
            }
        }
    }

    [Serializable]
    public class PromotionalItemCollectionGameDataReference : GameDataReference
    {
        /// <summary>
        /// Single-entry list of accepted type IDs. It is parsed once from DataTypeID, and
        /// GetDataTypes returns this same array for every instance.
        /// </summary>
        static private Guid[] s_dataTypeIDs = new[] { new Guid(PromotionalItemCollectionGameData.DataTypeID) };

        PromotionalItemCollectionGameData m_data;

        public PromotionalItemCollectionGameDataReference()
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

        /// <summary>
        /// Resolves lazily: the first read calls AssignReference, and later reads return the cached
        /// object. After resolution m_data is never null, because a failed lookup stores Empty.
        /// </summary>
        public PromotionalItemCollectionGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // The as-cast turns a missing object, or one of another type, into null. While the
            // game is running, that case also clears ID to Guid.Empty, so the reference reads as
            // unset from then on. In the editor outside play mode, the stored ID is kept.
            m_data = ResourceManager.GetGameDataObject(ID) as PromotionalItemCollectionGameData;
            if (m_data == null)
            {
                m_data = PromotionalItemCollectionGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        public PromotionalItemCollectionComponent PromotionalItemCollectionComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.PromotionalItemCollectionComponent;
                }

                AssignReference();
                return m_data.PromotionalItemCollectionComponent;
            }
        }

        public PromotionalItemCollectionStructure PromotionalItemCollections { get { return PromotionalItemCollectionComponent.PromotionalItemCollections; } }

    }
}
