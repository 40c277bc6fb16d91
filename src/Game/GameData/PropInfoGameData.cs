/*
 * Wraps a prop info record that names a primary and a secondary equippable prop, each available
 * both as game data and as a Guid. The data object binds its PropInfoComponent during
 * AssignComponentLinks, and every prop property is read through that component. The serializable
 * reference holds an ID, turns it into the data object on first access and offers the same prop
 * properties. Missing components and unresolved IDs are replaced by shared Empty placeholders
 * rather than left null.
 */
using System;
using System.Xml.Serialization;
using JetBrains.Annotations;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class PropInfoGameData : GameDataObject
    {
        public const string DataTypeID = "c5117d3a-e6f2-4e20-bd36-9880b937efff";
        public const string BundleName = "items";

        public PropInfoGameData()
        {
        }

        /// <summary>
        /// Lazily built placeholder shared by every caller of Empty. It is returned when a
        /// reference cannot be resolved.
        /// </summary>
        static PropInfoGameData s_empty = null;
        public static PropInfoGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new PropInfoGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public PropInfoComponent PropInfoComponent { get; private set; }

        /// <summary>
        /// These forwarders read PropInfoComponent directly. Before AssignComponentLinks has run,
        /// that property is still null and any of them throws NullReferenceException.
        /// </summary>
        public EquippableGameData PrimaryProp { get { return PropInfoComponent.PrimaryProp; } }

        public Guid PrimaryPropID { get { return PropInfoComponent.PrimaryPropID; } }

        public EquippableGameData SecondaryProp { get { return PropInfoComponent.SecondaryProp; } }

        public Guid SecondaryPropID { get { return PropInfoComponent.SecondaryPropID; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // A missing component turns into the shared Empty component. After this call the four
            // prop properties always have a component to read from.
            PropInfoComponent = GetComponent(typeof(PropInfoComponent)) as PropInfoComponent;
            if (PropInfoComponent == null)
            {
                PropInfoComponent = Game.GameData.PropInfoComponent.Empty;
            }
        }
    }

    [Serializable]
    public class PropInfoGameDataReference : GameDataReference
    {
        /// <summary>
        /// Accepted type IDs for this reference, parsed once from DataTypeID.
        /// </summary>
        static private Guid[] s_dataTypeIDs = new[] { new Guid(PropInfoGameData.DataTypeID) };

        PropInfoGameData m_data;

        public PropInfoGameDataReference()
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
        /// The first read triggers AssignReference; afterwards the cached object, possibly Empty,
        /// is returned without another lookup.
        /// </summary>
        public PropInfoGameData Data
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
            // A lookup that finds nothing of this type stores Empty. During play the ID is also
            // reset to Guid.Empty, so later saves or checks see an unset reference.
            m_data = ResourceManager.GetGameDataObject(ID) as PropInfoGameData;
            if (m_data == null)
            {
                m_data = PropInfoGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Repeats the lazy resolution of Data instead of calling it, so either entry point
        /// resolves the ID exactly once and then reuses m_data.
        /// </summary>
        public PropInfoComponent PropInfoComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.PropInfoComponent;
                }

                AssignReference();
                return m_data.PropInfoComponent;
            }
        }

        /// <summary>
        /// Each prop property goes through PropInfoComponent, and so through the lazy resolution
        /// above, on every read.
        /// </summary>
        public EquippableGameData PrimaryProp { get { return PropInfoComponent.PrimaryProp; } }

        public Guid PrimaryPropID { get { return PropInfoComponent.PrimaryPropID; } }

        public EquippableGameData SecondaryProp { get { return PropInfoComponent.SecondaryProp; } }

        public Guid SecondaryPropID { get { return PropInfoComponent.SecondaryPropID; } }

    }
}
