/*
 * Defines the vendor game data type and a serializable reference that resolves to it by ID.
 * VendorGameData gets its VendorComponent in AssignComponentLinks and forwards each vendor field
 * to it: name, localized name by gender, icon and portrait paths, starting faction, conditional
 * rates and the locked description. VendorGameDataReference caches the object found for its ID,
 * falls back to the shared VendorGameData.Empty when the lookup fails, and mirrors the same
 * members by reading through that cached object. Because a failed lookup never leaves null behind,
 * callers can read any forwarded member from either class without checking first.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class VendorGameData : GameDataObject
    {
        /// <summary>
        /// Parsed with new Guid in VendorGameDataReference.s_dataTypeIDs when that class is first
        /// used, so this string must stay in a GUID format.
        /// </summary>
        public const string DataTypeID = "39600d34-1ae6-48f3-813d-a3cb6037754a";
        public const string BundleName = "factions";
        public VendorGameData() { }
        private static VendorGameData s_empty = null;
        public VendorComponent VendorComponent {get; private set;}
        /// <summary>
        /// Built on first access and shared afterwards; InitEmptyGameDataObject runs once for it,
        /// and every reference whose lookup fails ends up holding this same instance.
        /// </summary>
        public static VendorGameData Empty 
        { 
            get
            {
                if( s_empty == null )
                {
                    s_empty = new VendorGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            } 
        }
        /// <summary>
        /// Each member from here on forwards to VendorComponent, which is null until
        /// AssignComponentLinks has run, so that call must come before any of these reads.
        /// </summary>
        public int                  VendorName                  { get { return VendorComponent.VendorName; } }
        public string               GetVendorName()             { return VendorComponent.GetVendorName(); }
        /// <summary>
        /// The gender overloads pass the gender straight to the component, which picks the text;
        /// this class adds no logic of its own.
        /// </summary>
        public string               GetVendorName( Gender gender )   { return VendorComponent.GetVendorName( gender ); }
        public String               StoreIconPath               { get { return VendorComponent.StoreIconPath; } }
        public String               PortraitPath                { get { return VendorComponent.PortraitPath;  } }
        public FactionGameData      StartingFaction             { get { return VendorComponent.StartingFaction;  } }
        public Guid                 StartingFactionID           { get { return VendorComponent.StartingFactionID;  } }
        public ConditionalizedVendorRates[]     ConditionalRates    { get { return VendorComponent.ConditionalRates;  } }
        public int                  LockedDescriptionString     { get { return VendorComponent.LockedDescriptionString; } }
        public string               GetLockedDescriptionString()            { return VendorComponent.GetLockedDescriptionString(); }
        public string               GetLockedDescriptionString(Gender gender) { return VendorComponent.GetLockedDescriptionString(gender); }
        /// <summary>
        /// The base links are assigned first, then VendorComponent is looked up among this object's
        /// components; when none is attached, VendorComponent.Empty is used so the forwarding
        /// members never meet null.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            VendorComponent = GetComponent(typeof(VendorComponent)) as VendorComponent;
            if( VendorComponent == null )
            {
                // The namespace qualifier makes this name the VendorComponent type and its static
                // Empty, not the property of the same name.
                VendorComponent = GameData.VendorComponent.Empty;
            }
        }
    }

    [Serializable]
    public class VendorGameDataReference : GameDataReference
    {
        /// <summary>
        /// Cached lookup result: null until the first AssignReference call, and non-null
        /// afterwards.
        /// </summary>
        private VendorGameData m_data;
        private static Guid[] s_dataTypeIDs = new Guid[]
        {
           new Guid( VendorGameData.DataTypeID ),
        };
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }
        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        public VendorGameData Data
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

        /// <summary>
        /// For example, an ID that names a VendorRatesGameData object casts to null below, so
        /// m_data becomes VendorGameData.Empty and, during play, ID is reset to Guid.Empty.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject( ID ) as VendorGameData;
            if( m_data == null )
            {
                m_data = VendorGameData.Empty;
                if( Application.isPlaying )
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Same lazy pattern as Data: the first read with m_data still null resolves the reference
        /// before the component is returned.
        /// </summary>
        public VendorComponent VendorComponent
        {
            get
            {
                if( m_data != null )
                {
                    return m_data.VendorComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.VendorComponent;
                }
            }
        }
        /// <summary>
        /// These mirror VendorGameData's members one for one and go through the VendorComponent
        /// getter, so any of them can trigger the first resolution.
        /// </summary>
        public int VendorName { get { return VendorComponent.VendorName; } }
        public string GetVendorName() { return VendorComponent.GetVendorName(); }
        public string GetVendorName( Gender gender ) { return VendorComponent.GetVendorName( gender ); }
        public String StoreIconPath { get { return VendorComponent.StoreIconPath; } }
        public String PortraitPath { get { return VendorComponent.PortraitPath; } }
        public FactionGameData StartingFaction { get { return VendorComponent.StartingFaction; } }
        public Guid StartingFactionID { get { return VendorComponent.StartingFactionID; } }
        public ConditionalizedVendorRates[] ConditionalRates { get { return VendorComponent.ConditionalRates; } }
        public int LockedDescriptionString { get { return VendorComponent.LockedDescriptionString; } }
        public string GetLockedDescriptionString() { return VendorComponent.GetLockedDescriptionString(); }
        public string GetLockedDescriptionString( Gender gender ) { return VendorComponent.GetLockedDescriptionString( gender ); }
    }
}
