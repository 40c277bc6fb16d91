/*
 * Defines the vendor rates game data type and a serializable reference that resolves to it by ID.
 * VendorRatesGameData links its VendorRatesComponent in AssignComponentLinks and exposes the sell,
 * buy and inn multipliers from it. VendorRatesGameDataReference loads the object for its ID on
 * first use, caches it in m_data, falls back to the shared Empty object when the lookup fails, and
 * forwards the same three multipliers through the cached object.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class VendorRatesGameData : GameDataObject
    {
        /// <summary>
        /// Read by VendorRatesGameDataReference to build the one type ID it accepts.
        /// </summary>
        public const string DataTypeID = "77a1b88a-71c6-4da0-a136-4aecfbffbd09";
        public const string BundleName = "factions";
        public VendorRatesGameData() { }
        /// <summary>
        /// Lazily created shared instance returned by Empty; it stays null until Empty is first
        /// read.
        /// </summary>
        private static VendorRatesGameData s_empty = null;
        public VendorRatesComponent VendorRatesComponent {get; private set;}
        public static VendorRatesGameData Empty 
        { 
            get
            {
                if( s_empty == null )
                {
                    s_empty = new VendorRatesGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            } 
        }
        /// <summary>
        /// The three multipliers read VendorRatesComponent directly, so AssignComponentLinks must
        /// have run first; after it runs, a missing component still yields values from
        /// VendorRatesComponent.Empty.
        /// </summary>
        public float  SellMultiplier { get { return VendorRatesComponent.SellMultiplier; } }
        public float  BuyMultiplier { get { return VendorRatesComponent.BuyMultiplier; } }
        public float  InnMultiplier { get { return VendorRatesComponent.InnMultiplier; } }
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // The base class links its components first; the component lookup below then fills
            // this object's own link.
            VendorRatesComponent = GetComponent(typeof(VendorRatesComponent)) as VendorRatesComponent;
            if( VendorRatesComponent == null )
            {
                VendorRatesComponent = GameData.VendorRatesComponent.Empty;
            }
        }
    }

    [Serializable]
    public class VendorRatesGameDataReference : GameDataReference
    {
        /// <summary>
        /// Holds the resolved object; only AssignReference writes it, and never with null.
        /// </summary>
        private VendorRatesGameData m_data;
        private static Guid[] s_dataTypeIDs = new Guid[]
        {
           new Guid( VendorRatesGameData.DataTypeID ),
        };
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }
        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        public VendorRatesGameData Data
        {
            get
            {
                if( m_data != null )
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

            // A lookup that finds nothing, or finds an object of another type, leaves null here
            // and is handled by the fallback below.
            m_data = ResourceManager.GetGameDataObject( ID ) as VendorRatesGameData;
            if( m_data == null )
            {
                m_data = VendorRatesGameData.Empty;
                // Clearing the ID during play means later resolutions look up Guid.Empty instead
                // of the ID that failed.
                if( Application.isPlaying )
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// The first read with m_data still null triggers AssignReference before the component is
        /// returned.
        /// </summary>
        public VendorRatesComponent VendorRatesComponent
        {
            get
            {
                if( m_data != null )
                {
                    return m_data.VendorRatesComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.VendorRatesComponent;
                }
            }
        }
        /// <summary>
        /// The multipliers go through the getter above, so the first one read can trigger the
        /// lookup.
        /// </summary>
        public float SellMultiplier { get { return VendorRatesComponent.SellMultiplier; } }
        public float BuyMultiplier { get { return VendorRatesComponent.BuyMultiplier; } }
        public float InnMultiplier { get { return VendorRatesComponent.InnMultiplier; } }
    }
}
