using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;
using System.Linq;
using Game.UI;

namespace Game
{
	/// <summary>
	/// Defines the shell and settings of a ship.
	/// </summary>
	[Serializable]
	public partial class ShipConfiguration : IPersistentData, IPersistentDataJson, IDisplayName, IIcon, IGameDataInstance, IItemContainer
	{
		#region Types
		[Serializable]
		private class PersistentData
		{
			/// <summary>
			/// The hull's current health.
			/// </summary>
			[NonSerializedAttribute]
			public int m_currentHullHealth;
			/// <summary>
			/// The current sail's health.
			/// </summary>
			[NonSerializedAttribute]
			public int m_currentSailHealth;
			/// <summary>
			/// Information about the crew aboard the ship.
			/// </summary>
			[NonSerializedAttribute]
			public ShipCrewLayout CrewLayout = null;
			/// <summary>
			/// The ship's current name.  Player-specified.
			/// </summary>
			[NonSerializedAttribute]
			public string m_shipName = string.Empty;
			/// <summary>
			/// The ship's static data.  Upgrade slots, mobility characteristics, etc...
			/// </summary>
			[NonSerializedAttribute]
			public ShipGameData ShipData = ShipGameData.Empty;
			/// <summary>
			/// The ship's static captain data.  Attributes, upgrade to parent, persistent levels, name, etc...
			/// </summary>
			[NonSerializedAttribute]
			public ShipCaptainGameData CaptainData = ShipCaptainGameData.Empty;
			/// <summary>
			/// A mapping of all of the ship's upgrade slots to the item (if any) in that slot.
			/// </summary>
			[NonSerializedAttribute]
			public Dictionary<ShipUpgradeSlotKey, ShipUpgradeItem> ActiveUpgrades = new Dictionary<ShipUpgradeSlotKey, ShipUpgradeItem>();
			/// <summary>
			/// The hull's primary color.
			/// </summary>
			[NonSerializedAttribute]
			public Color HullColor = new Color (1, 1, 1, 1);
			/// <summary>
			/// The sail's primary color.
			/// </summary>
			[NonSerializedAttribute]
			public Color SailMajorColor = new Color (1, 1, 1, 1);
			/// <summary>
			/// The sail's secondary color.
			/// </summary>
			[NonSerializedAttribute]
			public Color SailMinorColor = new Color (1, 1, 1, 1);
			/// <summary>
			/// The color of the name on the ship.
			/// </summary>
			[NonSerializedAttribute]
			public Color ShipNameColor = new Color (1, 1, 1, 1);
			/// <summary>
			/// If the ship's name is displayed on the world overlay map.
			/// </summary>
			[NonSerializedAttribute]
			public bool m_displayShipName = true;
		}
		#endregion 
		
		#region Constants
		public static readonly Guid TypeID = new Guid( "169c2796-a20a-488a-af32-a13a84d23d3d" );
		public const int SaveVersion = 6;
		#endregion 
		
		#region Constructors
		public ShipConfiguration()
		{
		}
		
		public ShipConfiguration( ShipGameData shipData, ShipCaptainGameData captainData )
		{
			if ( shipData.IsNullOrEmpty() )
			{
				throw new ArgumentNullOrEmptyException( "shipData" );
			}
			
			ShipData = shipData;
			CaptainData = captainData;
			ShipName = shipData.GetShipName();
			
			// Add placeholders for all slots.
			foreach ( ShipUpgradeSlotDefinition slotDef in shipData.Slots )
			{
				int slotCount = shipData.GetSlotCount( slotDef.UpgradeType );
				for ( int slotIndex = 0; slotIndex < slotCount; slotIndex++ )
				{
					ShipUpgradeGameData defaultUpgrade = slotIndex >= slotDef.DefaultItems.Count ? null : slotDef.DefaultItems[ slotIndex ];
					if ( defaultUpgrade.IsNullOrEmpty() )
					{
						defaultUpgrade = GlobalShipSettingsGameData.Instance.GetPlaceholderItem( slotDef.UpgradeType );
					}
					if ( !defaultUpgrade.IsNullOrEmpty() )
					{
						ShipUpgradeSlotKey key = new ShipUpgradeSlotKey( slotDef.UpgradeType, slotIndex );
						ShipUpgradeItem placeholderItem = ItemManager.Allocate( defaultUpgrade, false ) as ShipUpgradeItem;
						ActiveUpgrades[ key ] = placeholderItem;
						placeholderItem.Location = Item.ItemLocation.Stored;
					}
				}
			}
			
			CrewLayout = new ShipCrewLayout( shipData );
			CrewLayout.InitializeDefaultCrewMembers();
			
			// Initialize colors.
			SetColor( ShipColorType.SailsMajor, ColorUtilities.Color( ShipData.SailsMajorColor ) );
			SetColor( ShipColorType.SailsMinor, ColorUtilities.Color( ShipData.SailsMinorColor ) );
			SetColor( ShipColorType.Hull, ColorUtilities.Color( ShipData.HullColor ) );
			SetColor( ShipColorType.ShipName, ColorUtilities.Color( ShipData.ShipNameColor ) );
			
			// Init all stats to maximum health.
			CurrentHullHealth = GetMaxHullHealth();
			CurrentSailHealth = GetMaxSailHealth();
		}
		#endregion 
		
		#region Properties
		public GameObject CaptainObject
		{
			get
			{
				if ( m_captainObject == null )
				{
					LoadCaptain();
				}
				return m_captainObject;
			}
		}

		/// <summary>
		/// Does this ship need some repairs?
		/// </summary>
		public bool NeedsRepair
		{
			get
			{
				return CurrentHullHealth < GetMaxHullHealth() || CurrentSailHealth < GetMaxSailHealth();
			}
		}

		/// <summary>
		/// Is this ship missing crew members?
		/// </summary>
		public bool IsUnderManned
		{
			get
			{
				return GetActiveCrewCount() < ShipData.MinimumCrewSize;
			}
		}
		#endregion
		
		#region Methods
		/// <summary>
		/// Pushes the current crew layout onto the crew layout stack, which can be popped later to restore old layouts.
		/// Does not modify the crew layout.
		/// </summary>
		public void PushCrewLayout()
		{
			m_crewLayoutStack.Push( CrewLayout.Clone() );
		}		

		/// <summary>
		/// Pops the current crew layout off the stack.  
		/// Set apply == true to also copy the crew layout into the current crew layout.
		/// </summary>
		public void PopCrewLayout( bool apply )
		{
			ShipCrewLayout layout = m_crewLayoutStack.Pop();
			if ( apply == true )
			{
				CrewLayout.Copy( layout );
			}
		}

		/// <summary>
		/// Gets the ship's game data.
		/// </summary>
		public GameDataObject GetGameData()
		{
			return ShipData;
		}
		#endregion

		#region PersistentData
		private int m_currentHullHealth
		{
			get { return m_persistentShipConfiguration.m_currentHullHealth; }
			set { m_persistentShipConfiguration.m_currentHullHealth = value; }
		}
		private int m_currentSailHealth
		{
			get { return m_persistentShipConfiguration.m_currentSailHealth; }
			set { m_persistentShipConfiguration.m_currentSailHealth = value; }
		}
		private string m_shipName
		{
			get { return m_persistentShipConfiguration.m_shipName; }
			set { m_persistentShipConfiguration.m_shipName = value; }
		}
		public ShipGameData ShipData
		{
			get { return m_persistentShipConfiguration.ShipData; }
			set { m_persistentShipConfiguration.ShipData = value; }
		}
		public ShipCaptainGameData CaptainData
		{
			get { return m_persistentShipConfiguration.CaptainData; }
			set { m_persistentShipConfiguration.CaptainData = value; }
		}
		private Dictionary<ShipUpgradeSlotKey, ShipUpgradeItem> ActiveUpgrades
		{
			get { return m_persistentShipConfiguration.ActiveUpgrades; }
			set { m_persistentShipConfiguration.ActiveUpgrades = value; }
		}
		public ShipCrewLayout CrewLayout
		{
			get { return m_persistentShipConfiguration.CrewLayout; }
			set { m_persistentShipConfiguration.CrewLayout = value; }
		}
		public Color HullColor
		{
			get { return m_persistentShipConfiguration.HullColor; }
			set { m_persistentShipConfiguration.HullColor = value; }
		}
		public Color SailMajorColor
		{
			get { return m_persistentShipConfiguration.SailMajorColor; }
			set { m_persistentShipConfiguration.SailMajorColor = value; }
		}
		public Color SailMinorColor
		{
			get { return m_persistentShipConfiguration.SailMinorColor; }
			set { m_persistentShipConfiguration.SailMinorColor = value; }
		}
		public Color ShipNameColor
		{
			get { return m_persistentShipConfiguration.ShipNameColor; }
			set { m_persistentShipConfiguration.ShipNameColor = value; }
		}
		public bool m_displayShipName
		{
			get { return m_persistentShipConfiguration.m_displayShipName; }
			set { m_persistentShipConfiguration.m_displayShipName = value; }
		}

		[HideInInspector]
		private PersistentData m_persistentShipConfiguration = new PersistentData();
		/// <summary>
		/// Loaded captain for this ship
		/// </summary>
		private GameObject m_captainObject;
		/// <summary>
		/// Saved crew layouts that can be restored later.
		/// </summary>
		private Stack<ShipCrewLayout> m_crewLayoutStack = new Stack<ShipCrewLayout>();
		
		[NonSerialized]
		private int m_loadVersion = 0;
		
		public virtual Guid GetTypeID()
		{
			return TypeID;
		}
		
		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}
		
		public virtual void PreSave()
		{
		}
		
		public virtual bool ShouldSave()
		{
			return true;
		}
		
		public virtual void Save( BinaryWriter writer )
		{
			PersistentUtils.WriteInt( writer, m_persistentShipConfiguration.m_currentHullHealth );
			PersistentUtils.WriteInt( writer, m_persistentShipConfiguration.m_currentSailHealth );
			PersistentUtils.WriteString( writer, m_persistentShipConfiguration.m_shipName );
			if (m_persistentShipConfiguration.ShipData != null)
			{
				PersistentUtils.WriteGuid( writer, m_persistentShipConfiguration.ShipData.ID);
			}
			else
			{
				PersistentUtils.WriteGuid(writer, Guid.Empty);
			}
			
			if (m_persistentShipConfiguration.CaptainData != null)
			{
				PersistentUtils.WriteGuid( writer, m_persistentShipConfiguration.CaptainData.ID);
			}
			else
			{
				PersistentUtils.WriteGuid(writer, Guid.Empty);
			}
			PersistentUtils.WriteInt( writer, m_persistentShipConfiguration.ActiveUpgrades.Count );
			foreach ( ShipUpgradeSlotKey key in ActiveUpgrades.Keys )
			{
				PersistentUtils.WriteInt( writer, key.GetSaveVersion() );
				key.PreSave();
				key.Save( writer );
			}
			foreach ( ShipUpgradeItem item in ActiveUpgrades.Values )
			{
				PersistentUtils.WriteInt( writer, item.GetSaveVersion() );
				PersistentUtils.WriteGuid( writer, item.GetTypeID() );
				item.PreSave();
				item.Save( writer );
			}
			if ( m_persistentShipConfiguration.CrewLayout == null )
			{
				PersistentUtils.WriteBool( writer, false );
			}
			else
			{
				PersistentUtils.WriteBool( writer, true );
				PersistentUtils.WriteInt( writer, m_persistentShipConfiguration.CrewLayout.GetSaveVersion() );
				PersistentUtils.WriteGuid( writer, m_persistentShipConfiguration.CrewLayout.GetTypeID() );
				m_persistentShipConfiguration.CrewLayout.PreSave();
				m_persistentShipConfiguration.CrewLayout.Save( writer );
			}
			PersistentUtils.WriteColor( writer, m_persistentShipConfiguration.HullColor );
			PersistentUtils.WriteColor( writer, m_persistentShipConfiguration.SailMajorColor );
			PersistentUtils.WriteColor( writer, m_persistentShipConfiguration.SailMinorColor );
			PersistentUtils.WriteColor( writer, m_persistentShipConfiguration.ShipNameColor );
			PersistentUtils.WriteBool( writer, m_persistentShipConfiguration.m_displayShipName );
		}
		public virtual void SaveJson( StringBuilder writer )
		{
			PersistentUtils.WriteJsonInt( writer, "m_currentHullHealth", m_persistentShipConfiguration.m_currentHullHealth );
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonInt( writer, "m_currentSailHealth", m_persistentShipConfiguration.m_currentSailHealth );
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonString( writer, "m_shipName", m_persistentShipConfiguration.m_shipName );
			PersistentUtils.WriteJsonComma( writer );
			if (m_persistentShipConfiguration.ShipData != null)
			{
				PersistentUtils.WriteJsonGuid( writer, "ShipData", m_persistentShipConfiguration.ShipData.ID );
			}
			else
			{
				PersistentUtils.WriteJsonGuid( writer, "ShipData", Guid.Empty);
			}
			PersistentUtils.WriteJsonComma( writer );
			if (m_persistentShipConfiguration.CaptainData != null)
			{
				PersistentUtils.WriteJsonGuid( writer, "CaptainData", m_persistentShipConfiguration.CaptainData.ID );
			}
			else
			{
				PersistentUtils.WriteJsonGuid( writer, "CaptainData", Guid.Empty);
			}
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonArrayBegin( writer, "ActiveUpgrades" );
			bool isFirstUpgrade = true;
			foreach ( ShipUpgradeSlotKey key in ActiveUpgrades.Keys )
			{
				if ( isFirstUpgrade )
				{
					isFirstUpgrade = false;
				}
				else
				{
					PersistentUtils.WriteJsonComma( writer );
				}
				key.PreSave();
				key.SaveJson( writer );
			}
			PersistentUtils.WriteJsonArrayEnd( writer );
			PersistentUtils.WriteJsonComma( writer );
			if ( m_persistentShipConfiguration.CrewLayout != null )
			{
				PersistentUtils.WriteJsonGuid( writer, "Type", m_persistentShipConfiguration.CrewLayout.GetTypeID() );
				m_persistentShipConfiguration.CrewLayout.PreSave();
				m_persistentShipConfiguration.CrewLayout.SaveJson( writer );
			}
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonColor( writer, "HullColor", m_persistentShipConfiguration.HullColor );
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonColor( writer, "SailMajorColor", m_persistentShipConfiguration.SailMajorColor );
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonColor( writer, "SailMinorColor", m_persistentShipConfiguration.SailMinorColor );
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonColor( writer, "ShipNameColor", m_persistentShipConfiguration.ShipNameColor );
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonBool( writer, "m_displayShipName", m_persistentShipConfiguration.m_displayShipName );
		}
		
		public virtual void Load( BinaryReader reader, int version )
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, version );

			switch( m_loadVersion )
			{
				case 6: LoadVersion6( reader ); break;
				case 5: LoadVersion5( reader ); break;
				case 4: LoadVersion4( reader ); break;
				case 3: LoadVersion3( reader ); break;
				case 2: LoadVersion2( reader ); break;
				case 1: LoadVersion1( reader ); break;

				default:
					throw new Exception( "Invalid version number " + version.ToString() + " passed into ShipConfiguration." );
			}
		}
		
		public virtual void LoadJson( JsonTextReader jsonReader )
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, 1 );
		}

		/// <summary>
		/// Load version 6 data.
		/// </summary>
		private void LoadVersion6( BinaryReader reader )
		{
			m_persistentShipConfiguration.m_currentHullHealth = PersistentUtils.ReadInt( reader );
			m_persistentShipConfiguration.m_currentSailHealth = PersistentUtils.ReadInt( reader );
			m_persistentShipConfiguration.m_shipName = PersistentUtils.ReadString( reader );
			m_persistentShipConfiguration.ShipData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ShipGameData;
			if ( m_persistentShipConfiguration.ShipData == null )
			{
				m_persistentShipConfiguration.ShipData = ShipGameData.Empty;
			}
			m_persistentShipConfiguration.CaptainData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ShipCaptainGameData;
			if ( m_persistentShipConfiguration.CaptainData == null )
			{
				m_persistentShipConfiguration.CaptainData = ShipCaptainGameData.Empty;
			}

			ActiveUpgrades.Clear();
			int count = PersistentUtils.ReadInt( reader );
			List<ShipUpgradeSlotKey> keys = new List<ShipUpgradeSlotKey>();
			for ( int i = 0; i < count; i++ )
			{
				int keyVersion = PersistentUtils.ReadInt( reader );
				ShipUpgradeSlotKey key = new ShipUpgradeSlotKey();
				key.Load( reader, keyVersion );
				keys.Add( key );
			}
			List<ShipUpgradeItem> items = new List<ShipUpgradeItem>();
			for ( int i = 0; i < count; i++ )
			{
				int itemVersion = PersistentUtils.ReadInt( reader );
				Type itemType = SaveLoadManager.GetObjectTypeForIPersistentGuid( PersistentUtils.ReadGuid( reader ) );
				ShipUpgradeItem item = Activator.CreateInstance( itemType ) as ShipUpgradeItem;
				item.Load( reader, itemVersion );
				items.Add( item );
			}
			for ( int i = 0; i < count; i++ )
			{
				ActiveUpgrades.Add( keys[ i ], items[ i ] );
			}

			bool hasCrewLayout = PersistentUtils.ReadBool( reader );
			if ( hasCrewLayout )
			{
				int layoutVersion = PersistentUtils.ReadInt( reader );
				Guid typeID = PersistentUtils.ReadGuid( reader );
				Type layoutType = SaveLoadManager.GetObjectTypeForIPersistentGuid( typeID );
				m_persistentShipConfiguration.CrewLayout = Activator.CreateInstance( layoutType ) as ShipCrewLayout;
				m_persistentShipConfiguration.CrewLayout.Load( reader, layoutVersion );
			}
			m_persistentShipConfiguration.HullColor = PersistentUtils.ReadColor( reader );
			m_persistentShipConfiguration.SailMajorColor = PersistentUtils.ReadColor( reader );
			m_persistentShipConfiguration.SailMinorColor = PersistentUtils.ReadColor( reader );
			m_persistentShipConfiguration.ShipNameColor = PersistentUtils.ReadColor( reader );
			m_persistentShipConfiguration.m_displayShipName = PersistentUtils.ReadBool( reader );
		}

		/// <summary>
		/// Load version 5 data.
		/// </summary>
		private void LoadVersion5( BinaryReader reader )
		{
			m_persistentShipConfiguration.m_currentHullHealth = PersistentUtils.ReadInt( reader );
			m_persistentShipConfiguration.m_currentSailHealth = PersistentUtils.ReadInt( reader );
			m_persistentShipConfiguration.m_shipName = PersistentUtils.ReadString( reader );
			m_persistentShipConfiguration.ShipData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ShipGameData;
			if ( m_persistentShipConfiguration.ShipData == null )
			{
				m_persistentShipConfiguration.ShipData = ShipGameData.Empty;
			}
			m_persistentShipConfiguration.CaptainData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ShipCaptainGameData;
			if ( m_persistentShipConfiguration.CaptainData == null )
			{
				m_persistentShipConfiguration.CaptainData = ShipCaptainGameData.Empty;
			}

			ActiveUpgrades.Clear();
			int count = PersistentUtils.ReadInt( reader );
			List<ShipUpgradeSlotKey> keys = new List<ShipUpgradeSlotKey>();
			for ( int i = 0; i < count; i++ )
			{
				int keyVersion = PersistentUtils.ReadInt( reader );
				ShipUpgradeSlotKey key = new ShipUpgradeSlotKey();
				key.Load( reader, keyVersion );
				keys.Add( key );
			}
			List<ShipUpgradeItem> items = new List<ShipUpgradeItem>();
			for ( int i = 0; i < count; i++ )
			{
				int itemVersion = PersistentUtils.ReadInt( reader );
				Type itemType = SaveLoadManager.GetObjectTypeForIPersistentGuid( PersistentUtils.ReadGuid( reader ) );
				ShipUpgradeItem item = Activator.CreateInstance( itemType ) as ShipUpgradeItem;
				item.Load( reader, itemVersion );
				items.Add( item );
			}
			for ( int i = 0; i < count; i++ )
			{
				ActiveUpgrades.Add( keys[ i ], items[ i ] );
			}

			bool hasCrewLayout = PersistentUtils.ReadBool( reader );
			if ( hasCrewLayout )
			{
				int layoutVersion = PersistentUtils.ReadInt( reader );
				Guid typeID = PersistentUtils.ReadGuid( reader );
				Type layoutType = SaveLoadManager.GetObjectTypeForIPersistentGuid( typeID );
				m_persistentShipConfiguration.CrewLayout = Activator.CreateInstance( layoutType ) as ShipCrewLayout;
				m_persistentShipConfiguration.CrewLayout.Load( reader, layoutVersion );
			}
			m_persistentShipConfiguration.HullColor = PersistentUtils.ReadColor( reader );
			m_persistentShipConfiguration.SailMajorColor = PersistentUtils.ReadColor( reader );
			m_persistentShipConfiguration.SailMinorColor = PersistentUtils.ReadColor( reader );
		}

		/// <summary>
		/// Load version 4 data.
		/// </summary>
		private void LoadVersion4( BinaryReader reader )
		{
			m_persistentShipConfiguration.m_currentHullHealth = PersistentUtils.ReadInt( reader );
			m_persistentShipConfiguration.m_currentSailHealth = PersistentUtils.ReadInt( reader );
			m_persistentShipConfiguration.m_shipName = PersistentUtils.ReadString( reader );
			m_persistentShipConfiguration.ShipData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ShipGameData;
			if ( m_persistentShipConfiguration.ShipData == null )
			{
				m_persistentShipConfiguration.ShipData = ShipGameData.Empty;
			}
			m_persistentShipConfiguration.CaptainData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ShipCaptainGameData;
			if ( m_persistentShipConfiguration.CaptainData == null )
			{
				m_persistentShipConfiguration.CaptainData = ShipCaptainGameData.Empty;
			}

			ActiveUpgrades.Clear();
			int count = PersistentUtils.ReadInt( reader );
			List<ShipUpgradeSlotKey> keys = new List<ShipUpgradeSlotKey>();
			for ( int i = 0; i < count; i++ )
			{
				int keyVersion = PersistentUtils.ReadInt( reader );
				ShipUpgradeSlotKey key = new ShipUpgradeSlotKey();
				key.Load( reader, keyVersion );
				keys.Add( key );
			}
			List<ShipUpgradeItem> items = new List<ShipUpgradeItem>();
			for ( int i = 0; i < count; i++ )
			{
				int itemVersion = PersistentUtils.ReadInt( reader );
				Type itemType = SaveLoadManager.GetObjectTypeForIPersistentGuid( PersistentUtils.ReadGuid( reader ) );
				ShipUpgradeItem item = Activator.CreateInstance( itemType ) as ShipUpgradeItem;
				item.Load( reader, itemVersion );
				items.Add( item );
			}
			for ( int i = 0; i < count; i++ )
			{
				ActiveUpgrades.Add( keys[ i ], items[ i ] );
			}

			bool hasCrewLayout = PersistentUtils.ReadBool( reader );
			if ( hasCrewLayout )
			{
				int layoutVersion = PersistentUtils.ReadInt( reader );
				Guid typeID = PersistentUtils.ReadGuid( reader );
				Type layoutType = SaveLoadManager.GetObjectTypeForIPersistentGuid( typeID );
				m_persistentShipConfiguration.CrewLayout = Activator.CreateInstance( layoutType ) as ShipCrewLayout;
				m_persistentShipConfiguration.CrewLayout.Load( reader, layoutVersion );
			}
			m_persistentShipConfiguration.HullColor = PersistentUtils.ReadColor( reader );
			m_persistentShipConfiguration.SailMajorColor = PersistentUtils.ReadColor( reader );
			m_persistentShipConfiguration.SailMinorColor = PersistentUtils.ReadColor( reader );
		}

		/// <summary>
		/// Load version 3 data.
		/// </summary>
		private void LoadVersion3( BinaryReader reader )
		{
			m_persistentShipConfiguration.m_currentHullHealth = PersistentUtils.ReadInt( reader );
			m_persistentShipConfiguration.m_currentSailHealth = PersistentUtils.ReadInt( reader );
			m_persistentShipConfiguration.m_shipName = PersistentUtils.ReadString( reader );
			m_persistentShipConfiguration.ShipData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ShipGameData;
			if ( m_persistentShipConfiguration.ShipData == null )
			{
				m_persistentShipConfiguration.ShipData = ShipGameData.Empty;
			}
			m_persistentShipConfiguration.CaptainData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ShipCaptainGameData;
			if ( m_persistentShipConfiguration.CaptainData == null )
			{
				m_persistentShipConfiguration.CaptainData = ShipCaptainGameData.Empty;
			}

			ActiveUpgrades.Clear();
			int count = PersistentUtils.ReadInt( reader );
			List<ShipUpgradeSlotKey> keys = new List<ShipUpgradeSlotKey>();
			for ( int i = 0; i < count; i++ )
			{
				int keyVersion = PersistentUtils.ReadInt( reader );
				ShipUpgradeSlotKey key = new ShipUpgradeSlotKey();
				key.Load( reader, keyVersion );
				keys.Add( key );
			}
			List<ShipUpgradeItem> items = new List<ShipUpgradeItem>();
			for ( int i = 0; i < count; i++ )
			{
				int itemVersion = PersistentUtils.ReadInt( reader );
				Type itemType = SaveLoadManager.GetObjectTypeForIPersistentGuid( PersistentUtils.ReadGuid( reader ) );
				ShipUpgradeItem item = Activator.CreateInstance( itemType ) as ShipUpgradeItem;
				item.Load( reader, itemVersion );
				items.Add( item );
			}
			for ( int i = 0; i < count; i++ )
			{
				ActiveUpgrades.Add( keys[ i ], items[ i ] );
			}

			bool hasCrewLayout = PersistentUtils.ReadBool( reader );
			if ( hasCrewLayout )
			{
				int layoutVersion = PersistentUtils.ReadInt( reader );
				Guid typeID = PersistentUtils.ReadGuid( reader );
				Type layoutType = SaveLoadManager.GetObjectTypeForIPersistentGuid( typeID );
				m_persistentShipConfiguration.CrewLayout = Activator.CreateInstance( layoutType ) as ShipCrewLayout;
				m_persistentShipConfiguration.CrewLayout.Load( reader, layoutVersion );
			}
			m_persistentShipConfiguration.HullColor = PersistentUtils.ReadColor( reader );
			PersistentUtils.ReadColor( reader );
			m_persistentShipConfiguration.SailMajorColor = PersistentUtils.ReadColor( reader );
			m_persistentShipConfiguration.SailMinorColor = PersistentUtils.ReadColor( reader );
		}

		/// <summary>
		/// Load version 2 data.
		/// </summary>
		private void LoadVersion2( BinaryReader reader )
		{
			m_persistentShipConfiguration.m_currentHullHealth = PersistentUtils.ReadInt( reader );
			m_persistentShipConfiguration.m_currentSailHealth = PersistentUtils.ReadInt( reader );
			m_persistentShipConfiguration.m_shipName = PersistentUtils.ReadString( reader );
			m_persistentShipConfiguration.ShipData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ShipGameData;
			if ( m_persistentShipConfiguration.ShipData == null )
			{
				m_persistentShipConfiguration.ShipData = ShipGameData.Empty;
			}
			m_persistentShipConfiguration.CaptainData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ShipCaptainGameData;
			if ( m_persistentShipConfiguration.CaptainData == null )
			{
				m_persistentShipConfiguration.CaptainData = ShipCaptainGameData.Empty;
			}

			ActiveUpgrades.Clear();
			int count = PersistentUtils.ReadInt( reader );
			List<ShipUpgradeSlotKey> keys = new List<ShipUpgradeSlotKey>();
			for ( int i = 0; i < count; i++ )
			{
				int keyVersion = PersistentUtils.ReadInt( reader );
				ShipUpgradeSlotKey key = new ShipUpgradeSlotKey();
				key.Load( reader, keyVersion );
				keys.Add( key );
			}
			List<ShipUpgradeItem> items = new List<ShipUpgradeItem>();
			for ( int i = 0; i < count; i++ )
			{
				int itemVersion = PersistentUtils.ReadInt( reader );
				Type itemType = SaveLoadManager.GetObjectTypeForIPersistentGuid( PersistentUtils.ReadGuid( reader ) );
				ShipUpgradeItem item = Activator.CreateInstance( itemType ) as ShipUpgradeItem;
				item.Load( reader, itemVersion );
				items.Add( item );
			}
			for ( int i = 0; i < count; i++ )
			{
				ActiveUpgrades.Add( keys[ i ], items[ i ] );
			}
			int crewMemberCount = PersistentUtils.ReadInt( reader );
			for ( int i = 0; i < crewMemberCount; i++ )
			{
				int crewMemberKeyVersion = PersistentUtils.ReadInt( reader );
				ShipCrewSlotKey crewMemberKey = new ShipCrewSlotKey();
				crewMemberKey.Load( reader, crewMemberKeyVersion );
			}
			for ( int i = 0; i < crewMemberCount; i++ )
			{
				int crewMemberVersion = PersistentUtils.ReadInt( reader );
				Type itemType = SaveLoadManager.GetObjectTypeForIPersistentGuid( PersistentUtils.ReadGuid( reader ) );
				ShipCrewMember crewMember = Activator.CreateInstance( itemType ) as ShipCrewMember;
				crewMember.Load( reader, crewMemberVersion );
			}
			m_persistentShipConfiguration.HullColor = PersistentUtils.ReadColor( reader );
			PersistentUtils.ReadColor( reader );
			m_persistentShipConfiguration.SailMajorColor = PersistentUtils.ReadColor( reader );
			m_persistentShipConfiguration.SailMinorColor = PersistentUtils.ReadColor( reader );
		}

		/// <summary>
		/// Load version 1 data.
		/// </summary>
		private void LoadVersion1( BinaryReader reader )
		{
			m_persistentShipConfiguration.m_currentHullHealth = PersistentUtils.ReadInt( reader );
			m_persistentShipConfiguration.m_currentSailHealth = PersistentUtils.ReadInt( reader );
			m_persistentShipConfiguration.m_shipName = PersistentUtils.ReadString( reader );
			m_persistentShipConfiguration.ShipData = ResourceManager.GetGameDataObject( PersistentUtils.ReadGuid( reader ) ) as ShipGameData;
			if ( m_persistentShipConfiguration.ShipData == null )
			{
				m_persistentShipConfiguration.ShipData = ShipGameData.Empty;
			}

			ActiveUpgrades.Clear();
			int count = PersistentUtils.ReadInt( reader );
			List<ShipUpgradeSlotKey> keys = new List<ShipUpgradeSlotKey>();
			for ( int i = 0; i < count; i++ )
			{
				int keyVersion = PersistentUtils.ReadInt( reader );
				ShipUpgradeSlotKey key = new ShipUpgradeSlotKey();
				key.Load( reader, keyVersion );
				keys.Add( key );
			}
			List<ShipUpgradeItem> items = new List<ShipUpgradeItem>();
			for ( int i = 0; i < count; i++ )
			{
				int itemVersion = PersistentUtils.ReadInt( reader );
				Type itemType = SaveLoadManager.GetObjectTypeForIPersistentGuid( PersistentUtils.ReadGuid( reader ) );
				ShipUpgradeItem item = Activator.CreateInstance( itemType ) as ShipUpgradeItem;
				item.Load( reader, itemVersion );
				items.Add( item );
			}
			for ( int i = 0; i < count; i++ )
			{
				ActiveUpgrades.Add( keys[ i ], items[ i ] );
			}
			int crewMemberCount = PersistentUtils.ReadInt( reader );
			for ( int i = 0; i < crewMemberCount; i++ )
			{
				int crewMemberKeyVersion = PersistentUtils.ReadInt( reader );
				ShipCrewSlotKey crewMemberKey = new ShipCrewSlotKey();
				crewMemberKey.Load( reader, crewMemberKeyVersion );
			}
			for ( int i = 0; i < crewMemberCount; i++ )
			{
				int crewMemberVersion = PersistentUtils.ReadInt( reader );
				Type itemType = SaveLoadManager.GetObjectTypeForIPersistentGuid( PersistentUtils.ReadGuid( reader ) );
				ShipCrewMember crewMember = Activator.CreateInstance( itemType ) as ShipCrewMember;
				crewMember.Load( reader, crewMemberVersion );
			}
			m_persistentShipConfiguration.HullColor = PersistentUtils.ReadColor( reader );
			PersistentUtils.ReadColor( reader );
			m_persistentShipConfiguration.SailMajorColor = PersistentUtils.ReadColor( reader );
			m_persistentShipConfiguration.SailMinorColor = PersistentUtils.ReadColor( reader );
		}

		public void PostLoad()
		{
			foreach ( KeyValuePair<ShipUpgradeSlotKey,ShipUpgradeItem> upgrade in ActiveUpgrades )
			{
				upgrade.Value.Location = Item.ItemLocation.Equipped;
				upgrade.Value.StoredInventory = this;
			}

			// Update the captain data based on our loaded version.
			if ( m_loadVersion <= 5 )
			{
				// Older ship configurations used the player captain.
				if ( ShipManager.Instance.GetPlayerShip( ShipData ) == this )
				{
					CaptainData = GlobalShipSettingsGameData.Instance.PlayerCaptain;
				}
			}
		}
		#endregion 
		
		#region Public Interface
		/// <summary>
		/// The display name of the ship.  Player-specified.
		/// </summary>
		public string ShipName
		{
			get { return m_shipName; }
			set
			{
				if( m_shipName != value )
				{
					m_shipName = value;
					OnShipNameChanged.Trigger( m_shipName );
				}
			}
		}
		
		/// <summary>
		/// Is the ship's name being displayed on the world map?
		/// </summary>
		public bool DisplayShipName
		{
			get { return m_displayShipName; }
			set
			{
				if ( m_displayShipName != value )
				{
					m_displayShipName = value;
					OnDisplayShipNameChanged.Trigger( m_displayShipName );
				}
			}
		}
		
		/// <summary>
		/// The base value of an attribute (before any upgrade bonuses are applied).
		/// </summary>
		public int GetBaseAttribute( ShipAttributeType attribute, StatBreakdown breakdown = null )
		{
			return StatBreakdown.SetBaseValue( breakdown, ShipData.BaseStats[ (int)attribute ].StatValue );
		}
		
		/// <summary>
		/// The current health of the ship's hull.
		/// </summary>
		public int CurrentHullHealth
		{
			get { return m_currentHullHealth; }
			set
			{
				m_currentHullHealth = Mathf.Clamp( value, 0, GetMaxHullHealth() );
				float hullDamagePercentage = Mathf.Clamp01( (float)m_currentHullHealth / GetMaxHullHealth() );
				if ( IsPlayerShip == true )
				{
					if ( ShipManager.Instance.IsShipActive( ShipData ) )
					{
						GlobalAudioManager.Instance.SetParameter( "ship_duel_hull_health_player", hullDamagePercentage );
					}
				}
				else
				{
					GlobalAudioManager.Instance.SetParameter( "ship_duel_hull_health_opponent", hullDamagePercentage );
				}
			}
		}
		
		/// <summary>
		/// The current health of the ship's sail.
		/// </summary>
		public int CurrentSailHealth
		{
			get { return m_currentSailHealth; }
			set
			{
				m_currentSailHealth = Mathf.Clamp( value, 0, GetMaxSailHealth() );
				float sailDamagePercentage = Mathf.Clamp01( (float)m_currentSailHealth / GetMaxSailHealth() );
				if ( IsPlayerShip == true )
				{
					if ( ShipManager.Instance.IsShipActive( ShipData ) )
					{
						GlobalAudioManager.Instance.SetParameter( "ship_duel_sail_health_player", sailDamagePercentage );
					}
				}
				else
				{
					GlobalAudioManager.Instance.SetParameter( "ship_duel_sail_health_opponent", sailDamagePercentage );
				}
			}
		}
		
		/// <summary>
		/// The maximum health of the ship's hull.
		/// </summary>
		public int GetMaxHullHealth()
		{
			return GetAttribute( ShipAttributeType.HullHealth );
		}
		
		/// <summary>
		/// The maximum health of the ship's sail.
		/// </summary>
		public int GetMaxSailHealth()
		{
			return GetAttribute( ShipAttributeType.SailHealth );
		}
		
		/// <summary>
		/// Inflict damage on the ship.
		/// </summary>
		public void DealDamage( ShipDuelDamageType damageType, int amount )
		{
			if ( damageType == ShipDuelDamageType.Hull )
			{
				CurrentHullHealth -= amount;
				Console.AddMessage( GuiStringTable.FormatWithLinks( 3227, GetName( Gender.Female ), IntUtils.ToStringObfuscate( amount ) ), null, Scripts.ConsoleNotifyColor, ConsoleState.Both );
			}
			else if ( damageType == ShipDuelDamageType.Sail )
			{
				CurrentSailHealth -= amount;
				Console.AddMessage( GuiStringTable.FormatWithLinks( 3228, GetName( Gender.Female ), IntUtils.ToStringObfuscate( amount ) ), null, Scripts.ConsoleNotifyColor, ConsoleState.Both );
			}
			else
			{
				throw new NotImplementedException();
			}
		}
		
		/// <summary>
		/// The additive bonuses on the ship from upgrades.
		/// </summary>
		public int GetUpgradesAttributeAdditiveBonus( ShipAttributeType attribute, StatBreakdown breakdown = null )
		{
			int bonus = 0;
			foreach ( KeyValuePair<ShipUpgradeSlotKey, ShipUpgradeItem> kvPair in ActiveUpgrades )
			{
				ShipUpgradeItem item = kvPair.Value;
				if ( item != null )
				{
					if ( item.ShipUpgradeData.UpgradeType == ShipUpgradeType.Sails && CurrentSailHealth <= 0 )
					{
						continue;
					}

					bonus += StatBreakdown.AddAdditiveBonus( breakdown, item.ShipUpgradeData.StatBonuses[ ( int )attribute ].StatValue, item );
				}
			}
			return bonus;
		}
		
		/// <summary>
		/// The multiplicative bonus on the ship from upgrades.
		/// </summary>
		public AdjustedValue GetUpgradesAttributeMultiplicativeBonus( ShipAttributeType attribute, StatBreakdown breakdown = null )
		{
			AdjustedValue bonus = 1f;
			foreach ( KeyValuePair<ShipUpgradeSlotKey, ShipUpgradeItem> kvPair in ActiveUpgrades )
			{
				ShipUpgradeItem item = kvPair.Value;
				if ( item != null )
				{
					if ( item.ShipUpgradeData.UpgradeType == ShipUpgradeType.Sails && CurrentSailHealth <= 0 )
					{
						continue;
					}

					bonus.Multiply( StatBreakdown.AddMultiplicativeBonus( breakdown, 1f + item.ShipUpgradeData.StatBonuses[ ( int )attribute ].StatValue / 100f, item ) );
				}
			}
			return bonus;
		}
		
		/// <summary>
		/// An attribute with all bonuses applied.
		/// </summary>
		public int GetAttribute( ShipAttributeType attribute, StatBreakdown breakdown = null )
		{
			int totalValue = GetBaseAttribute( attribute, breakdown );
			totalValue += GetUpgradesAttributeAdditiveBonus( attribute, breakdown );
			if ( attribute == ShipAttributeType.HullHealth || attribute == ShipAttributeType.SailHealth )
			{
				// Add difficulty buffs for enemy ships in a ship duel.
				
				if ( IsPlayerShip == false )
				{
					totalValue = Mathf.CeilToInt( totalValue * StatBreakdown.AddMultiplicativeBonus( breakdown,
					                              ShipDuelSettingsGameData.Instance.GetDifficultySettings( GameState.Option.Difficulty ).EnemyHealthMultiplier,
					                              GuiStringTable.GetDifficultyDatabaseString( GameState.Option.Difficulty ) ) );
				}
			}
			return totalValue;
		}
		
		/// <summary>
		/// Calculates the ship's speed on the overland map.
		/// </summary>
		public AdjustedValue GetOverlandMapSpeed( StatBreakdown breakdown = null )
		{
			AdjustedValue speed = StatBreakdown.SetBaseValue( breakdown, GlobalGameSettingsGameData.Instance.BaseSailSpeed );
			speed.Multiply( StatBreakdown.AddMultiplicativeBonus( breakdown, 1f + GetBaseAttribute( ShipAttributeType.TravelSpeed ) / 100f, ShipData ) );
			speed.MergeFrom( GetUpgradesAttributeMultiplicativeBonus( ShipAttributeType.TravelSpeed, breakdown ) );
			foreach ( ShipCrewMember navigator in GetCrewMembers( ShipCrewJobType.Navigator ) )
			{
				speed.Multiply( StatBreakdown.AddMultiplicativeBonus( breakdown, navigator.GetJobLevel( ShipCrewJobType.Navigator ).NavigatorTravelSpeedMult, navigator ) );
			}
			if ( IsUnderManned )
			{
				speed.Multiply( StatBreakdown.AddMultiplicativeBonus( breakdown, GlobalShipSettingsGameData.Instance.NotEnoughCrewTravelSpeedMult, GuiStringTable.GetText( 4394 ) ) );
			}
			return speed;
		}
		
		/// <summary>
		/// Gets the number of cannons on the ship.
		/// </summary>
		public int GetCannonCount()
		{
			return GetUpgradesOfType( ShipUpgradeType.Cannons ).Count();			
		}
		
		/// <summary>
		/// Is this ship the player's primary ship?
		/// </summary>
		public bool IsPlayerShip
		{
			get { return CaptainData == GlobalShipSettingsGameData.Instance.PlayerCaptain; }
		}
		
		/// <summary>
		/// Gets the color for a specific part of the ship.
		/// </summary>
		public Color GetColor( ShipColorType type )
		{
			switch ( type )
			{
				case ShipColorType.SailsMajor: return SailMajorColor;
				case ShipColorType.SailsMinor: return SailMinorColor;
				case ShipColorType.Hull: return HullColor;
				case ShipColorType.ShipName: return ShipNameColor;
				default: throw new NotImplementedException();
			}
		}
		
		/// <summary>
		/// Sets the color for a specific part of the ship.
		/// </summary>
		public void SetColor( ShipColorType type, Color color )
		{
			switch ( type )
			{
				case ShipColorType.SailsMajor: SailMajorColor = color; break;
				case ShipColorType.SailsMinor: SailMinorColor = color; break;
				case ShipColorType.Hull: HullColor = color; break;
				case ShipColorType.ShipName: ShipNameColor = color; break;
				default: throw new NotImplementedException();
			}
			OnColorChanged.Trigger( type, color );
		}
		
		/// <summary>
		/// Loads the ship's captain, if it is not already loaded.  Only loads crew characters.
		/// </summary>
		public void LoadCaptain()
		{
			if ( m_captainObject != null )
			{
				return;
			}
			
			if ( IsPlayerShip == false )
			{
				m_captainObject = ResourceManager.LoadAsset( CaptainData.CaptainPrefab, AssetBundleHint.Characters,
				                   true, RootObjectContainer.ContainerType.LocalScene ) as GameObject;
				m_captainObject.SetActive( false );
			}
			else
			{
				m_captainObject = GameState.PlayerCharacter.gameObject;
			}
		}
		
		/// <summary>
		/// Unloads the ship's captain, if it is loaded.  Only unloads crew characters.
		/// </summary>
		public void UnloadCaptain()
		{
			if ( GameState.PlayerCharacter.gameObject != m_captainObject && m_captainObject != null )
			{
				ResourceManager.DestroyGameObject( m_captainObject );
				m_captainObject = null;
			}
		}

		/// <summary>
		/// Gets the ship's captain's name.
		/// </summary>
		public string GetCaptainName()
		{
			return CaptainObject.Name();
		}

		/// <summary>
		/// Gets the ship's captain's stats.
		/// </summary>
		public CharacterStats GetCaptainStats()
		{
			return ComponentUtils.GetComponent<CharacterStats>( CaptainObject );
		}
		
		/// <summary>
		/// Can the specified upgrade be placed into the specified slot?
		/// </summary>
		public bool CanEquipUpgrade( ShipUpgradeSlotKey slot, ShipUpgradeItem item )
		{
			if ( slot.IsInvalid )
			{
				return false;
			}
			
			if ( item.ShipUpgradeData.UpgradeType == ShipUpgradeType.Misc )
			{
				foreach ( ShipUpgradeItem upgrade in GetUpgradesOfType( ShipUpgradeType.Misc ) )
				{
					if ( upgrade.InstanceOf( item.ShipUpgradeData ) )
					{
						return false;
					}
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Equip a new upgrade to the specified slot, returning the equipped upgrade if there was one.  Equipping over an empty slot will return a null upgrade.
		/// </summary>
		public ShipUpgradeItem EquipUpgrade( ShipUpgradeSlotKey slot, ShipUpgradeItem item )
		{
			if ( !CanEquipUpgrade( slot, item ) )
			{
				return item;
			}
			
			// Store values to be updated below.
			int oldHullMax = GetMaxHullHealth();
			int oldSailMax = GetMaxSailHealth();
			
			// Swap upgrades.
			ShipUpgradeItem currentItem;
			ActiveUpgrades.TryGetValue( slot, out currentItem );
			ActiveUpgrades[ slot ] = item;
			item.Location = Item.ItemLocation.Equipped;
			item.StoredInventory = this;
			OnUpgradeChanged.Trigger( slot );
			
			// Update the hull and sail.
			CurrentHullHealth = Mathf.Max( 1, CurrentHullHealth + GetMaxHullHealth() - oldHullMax );
			CurrentSailHealth = Mathf.Max( 1, CurrentSailHealth + GetMaxSailHealth() - oldSailMax );

			if ( Onyx.SingletonBehavior<AchievementTracker>.Instance /* null check, achievements may not be set up */ && IsPlayerShip )
			{
				int numUpgrades = 0;
				foreach ( var pair in ActiveUpgrades )
				{
					if ( pair.Value != null && pair.Value.IsPlaceholder == false )
						numUpgrades++;
				}
				
				int maxNumSlots = 0;
				foreach ( var slotDefinition in ShipData.Slots )
				{
					int slotCount = ShipData.GetSlotCount( slotDefinition.UpgradeType );
					maxNumSlots += slotCount;
				}
					
				Onyx.SingletonBehavior<AchievementTracker>.Instance.ForceSetTrackedStatIfLarger( TrackedAchievementStat.NumBaseGameShipUpgrades, numUpgrades );					
				
				if ( numUpgrades >= maxNumSlots )
					Onyx.SingletonBehavior<AchievementTracker>.Instance.ForceSetTrackedStat( TrackedAchievementStat.BuiltEachTypeOfUpgradeOnAShip, 1 );					
			}

			// Return the old item which should be destroyed.
			if ( currentItem != null && currentItem.IsPlaceholder )
			{
				currentItem.Destroy();
				return null;
			}
			return currentItem;
		}
		
		/// <summary>
		/// Destroys the upgrade in the specified slot, replacing it with a placeholder item.
		/// </summary>
		public void DestroyUpgrade( ShipUpgradeSlotKey slot )
		{
			ShipUpgradeItem upgrade = UnequipUpgrade( slot );
			if ( upgrade != null )
			{
				upgrade.Destroy();
			}
		}
		
		/// <summary>
		/// Remove the upgrade in the specified slot, replacing it with a placeholder item.  Cannot fail, will return null.
		/// </summary>
		public ShipUpgradeItem UnequipUpgrade( ShipUpgradeSlotKey slot )
		{
			ShipUpgradeItem item;
			
			// Store values to be updated below.
			int oldHullMax = GetMaxHullHealth();
			int oldSailMax = GetMaxSailHealth();
			
			if ( ActiveUpgrades.TryGetValue( slot, out item ) && ActiveUpgrades.Remove( slot ) )
			{
				// Add a placeholder item for the missing slot.
				ShipUpgradeGameData placeholder = GlobalShipSettingsGameData.Instance.GetPlaceholderItem( slot.Type );
				if ( !placeholder.IsNullOrEmpty() )
				{
					ActiveUpgrades[ slot ] = ItemManager.Allocate( placeholder, false ) as ShipUpgradeItem;
				}
				OnUpgradeChanged.Trigger( slot );
				
				// Update the hull and sail.
				CurrentHullHealth = Mathf.Max( 1, CurrentHullHealth + GetMaxHullHealth() - oldHullMax );
				CurrentSailHealth = Mathf.Max( 1, CurrentSailHealth + GetMaxSailHealth() - oldSailMax );
				
				// Destroy the placeholder item.
				if ( item != null && item.IsPlaceholder )
				{
					item.Destroy();
					return null;
				}
				return item;
			}
			return null;
		}
		
		/// <summary>
		/// Remove the upgrade, replacing it with a placeholder item.  Cannot fail, will return null.
		/// </summary>
		public ShipUpgradeItem UnequipUpgrade( ShipUpgradeItem item )
		{
			return UnequipUpgrade( GetSlotForUpgrade( item ) );
		}

		/// <summary>
		/// Unequips all upgrades from this ship. Placeholders are automatically removed.
		/// </summary>
		/// <param name="inventory">Inventory to place all unequiped upgrades.</param>
		public void UnequipAllUpgrades( BaseInventory inventory )
		{
			if ( inventory == null )
			{
				throw new ArgumentNullException( "inventory" );
			}

			List<ShipUpgradeSlotKey> keys = new List<ShipUpgradeSlotKey>();
			keys.AddRange( ActiveUpgrades.Keys );
			foreach ( var key in keys )
			{
				ShipUpgradeItem item = UnequipUpgrade( key );
				if ( item != null )
				{
					inventory.AddItem( item );
				}
			}
		}
		
		/// <summary>
		/// Finds the slot for the specified upgrade.  Returns invalid if not found.
		/// </summary>
		public ShipUpgradeSlotKey GetSlotForUpgrade( ShipUpgradeItem item )
		{
			foreach ( KeyValuePair<ShipUpgradeSlotKey, ShipUpgradeItem> kvPair in ActiveUpgrades )
			{
				if ( kvPair.Value == item )
				{
					return kvPair.Key;
				}
			}
			return ShipUpgradeSlotKey.Invalid;
		}
		
		/// <summary>
		/// Gets the first free slot index for the specified upgrade type.  Returns invalid if none found.
		/// </summary>
		public ShipUpgradeSlotKey GetFirstFreeSlot( ShipUpgradeType upgradeType )
		{
			switch ( upgradeType )
			{
				case ShipUpgradeType.Cannons:
					ShipUpgradeSlotKey key = GetFirstFreeSlot( ShipUpgradeSlotType.CannonsPort );
					if ( key.IsValid ) return key;
					key = GetFirstFreeSlot( ShipUpgradeSlotType.CannonsFore );
					if ( key.IsValid ) return key;
					key = GetFirstFreeSlot( ShipUpgradeSlotType.CannonsStarboard );
					if ( key.IsValid ) return key;
					key = GetFirstFreeSlot( ShipUpgradeSlotType.CannonsAft );
					if ( key.IsValid ) return key;
					return ShipUpgradeSlotKey.Invalid;
				case ShipUpgradeType.Flag:		return GetFirstFreeSlot( ShipUpgradeSlotType.Flag );
				case ShipUpgradeType.Hull:		return GetFirstFreeSlot( ShipUpgradeSlotType.Hull );
				case ShipUpgradeType.Misc:		return GetFirstFreeSlot( ShipUpgradeSlotType.Misc );
				case ShipUpgradeType.Wheel:		return GetFirstFreeSlot( ShipUpgradeSlotType.Wheel );
				case ShipUpgradeType.Lantern:	return GetFirstFreeSlot( ShipUpgradeSlotType.Lantern );
				case ShipUpgradeType.Anchors:	return GetFirstFreeSlot( ShipUpgradeSlotType.Anchors );
				case ShipUpgradeType.Sails:		return GetFirstFreeSlot( ShipUpgradeSlotType.Sails );
			}
			return ShipUpgradeSlotKey.Invalid;
		}
		
		/// <summary>
		/// Gets the first free slot index for the specified type.  Returns invalid if none found.
		/// </summary>
		public ShipUpgradeSlotKey GetFirstFreeSlot( ShipUpgradeSlotType slotType )
		{
			bool[] takenSlots = new bool[ ShipData.GetSlotCount( slotType ) ];
			foreach ( KeyValuePair<ShipUpgradeSlotKey, ShipUpgradeItem> kvPair in ActiveUpgrades )
			{
				if ( kvPair.Key.Type == slotType && kvPair.Value != null )
				{
					if ( kvPair.Key.Index >= takenSlots.Length )
					{
						if ( slotType != ShipUpgradeSlotType.Misc )
						{
							throw new IndexOutOfRangeException();
						}
					}
					else
					{
						takenSlots[ kvPair.Key.Index ] = true;
					}
				}
			}
			
			for ( int slotIndex = 0; slotIndex < takenSlots.Length; slotIndex++ )
			{
				if ( !takenSlots[ slotIndex ] )
				{
					return new ShipUpgradeSlotKey( slotType, slotIndex );
				}
			}
			if ( slotType == ShipUpgradeSlotType.Misc )
			{
				return new ShipUpgradeSlotKey( slotType, takenSlots.Length );
			}
			return ShipUpgradeSlotKey.Invalid;
		}
		
		/// <summary>
		/// Enumerates all upgrade slots in the specified slot type.
		/// </summary>
		public IEnumerable<ShipUpgradeItem> GetUpgradesInSlot( ShipUpgradeSlotType slot )
		{
			foreach ( KeyValuePair<ShipUpgradeSlotKey, ShipUpgradeItem> kvPair in ActiveUpgrades )
			{
				if ( kvPair.Key.Type == slot )
				{
					yield return kvPair.Value;
				}
			}
		}
		
		/// <summary>
		/// Enumerates all upgrade slots of the specified upgrade type.
		/// </summary>
		public IEnumerable<ShipUpgradeItem> GetUpgradesOfType( ShipUpgradeType upgradeType )
		{
			foreach ( KeyValuePair<ShipUpgradeSlotKey, ShipUpgradeItem> kvPair in ActiveUpgrades )
			{
				if ( kvPair.Value != null && kvPair.Value.ShipUpgradeData.UpgradeType == upgradeType )
				{
					yield return kvPair.Value;
				}
			}
		}
		
		/// <summary>
		/// Finds the upgrade at the specified slot index.  If none found, returns null.
		/// </summary>
		public ShipUpgradeItem GetUpgradeInSlot( ShipUpgradeSlotType slotType, int slotIndex )
		{
			return GetUpgradeInSlot( new ShipUpgradeSlotKey( slotType, slotIndex ) );
		}
		
		/// <summary>
		/// Finds the upgrade at the specified slot index.  If none found, returns null.
		/// </summary>
		public ShipUpgradeItem GetUpgradeInSlot( ShipUpgradeSlotKey slot )
		{
			ShipUpgradeItem item;
			ActiveUpgrades.TryGetValue( slot, out item );
			return item;
		}
		
		/// <summary>
		/// Gets the upgrade slot count of the specified type.
		/// </summary>
		public int GetSlotCount( ShipUpgradeSlotType slotType )
		{
			return ShipData.GetSlotCount( slotType );
		}

		/// <summary>
		/// Gets the crew layout from the given state or the local one if no state is given.
		/// </summary>
		private ShipCrewLayout GetCrewLayout( ShipState shipState )
		{
			return shipState == null ? CrewLayout : shipState.CrewLayout;
		}

		private bool IsCrewMemberActive( ShipCrewMember crewMember, ShipState shipState = null )
		{
			if ( shipState == null )
			{
				shipState = ShipDuelManager.Instance.CurrentState == null ? null : ShipDuelManager.Instance.CurrentState.GetShip( this );
			}

			return
				crewMember != null &&
				GetCrewLayout( shipState ).GetSlotForCrew( crewMember ).IsValid &&
				( shipState == null || shipState.IsCrewMemberActive( crewMember ) );
		}

		/// <summary>
		/// Enumerates all crew members.
		/// </summary>
		public IEnumerable<ShipCrewMember> GetCrewMembers( ShipState shipState = null )
		{
			foreach ( ShipCrewMember crewMember in GetCrewLayout( shipState ).GetAllCrewMembers() )
			{
				if ( IsCrewMemberActive( crewMember, shipState ) )
				{
					yield return crewMember;
				}
			}
		}
		
		/// <summary>
		/// Enumerates all crew members of the specified job type.
		/// </summary>
		public IEnumerable<ShipCrewMember> GetCrewMembers( ShipCrewJobType job, ShipState shipState = null )
		{
			foreach ( ShipCrewMember crewMember in GetCrewLayout( shipState ).GetCrewInJob( job ) )
			{
				if ( IsCrewMemberActive( crewMember, shipState ) )
				{
					yield return crewMember;
				}
			}
		}
		
		/// <summary>
		/// Enumerates all crew members of the specified location type.
		/// </summary>
		public IEnumerable<ShipCrewMember> GetCrewMembers( ShipLocation location )
		{
			return CrewLayout.GetCrewInLocation( location );
		}

		/// <summary>
		/// Gets the number of currently active crew members.
		/// </summary>
		public int GetActiveCrewCount( ShipState shipState = null )
		{
			int count = 0;
			foreach ( ShipCrewMember crewMember in GetCrewLayout( shipState ).GetAllCrewMembers() )
			{
				if ( IsCrewMemberActive( crewMember, shipState ) )
				{
					++count;
				}
			}
			return count;
		}
		
		/// <summary>
		/// Gets the number of currently active crew members of the specified job type.
		/// </summary>
		public int GetActiveCrewCount( ShipCrewJobType job, ShipState shipState = null )
		{
			int count = 0;
			foreach ( ShipCrewMember crewMember in GetCrewLayout( shipState ).GetCrewInJob( job ) )
			{
				if ( IsCrewMemberActive( crewMember, shipState ) )
				{
					++count;
				}
			}
			return count;
		}
		
		/// <summary>
		/// Gets the number of currently active crew members of the specified location type.
		/// </summary>
		public int GetActiveCrewCount( ShipLocation location, ShipState shipState = null )
		{
			int count = 0;
			foreach ( ShipCrewMember crewMember in GetCrewLayout( shipState ).GetCrewInLocation( location ) )
			{
				if ( IsCrewMemberActive( crewMember, shipState ) )
				{
					++count;
				}
			}
			return count;
		}
		
		/// <summary>
		/// Gets the maximum number of crew members that can be aboard the ship.
		/// </summary>
		public int GetMaxCrewCount()
		{
			return ShipData.GetMaxActiveCrewCount();
		}

		public void CreateCrewObjects( ShipState shipState = null )
		{
			RootObjectContainer.CreateShipCrewRootObjectContainerInstance();
			foreach ( ShipCrewMember crew in GetCrewMembers( shipState ) )
			{
				ShipCrewManager.Instance.CreateCrewMemberGameObject( crew );
			}
		}

		/// <summary>
		/// Gets the count of the specified crew slot type.
		/// </summary>
		public int GetSlotCount( ShipCrewJobType slotType )
		{
			return ShipData.GetSlotCount( slotType );
		}
		
		/// <summary>
		/// Determines if this ship has the specified slot.
		/// </summary>
		public bool HasSlot( ShipCrewSlotKey key )
		{
			return key.Index < ShipData.GetSlotCount( key.Type );
		}
		
		/// <summary>
		/// Determines if this ship has an active crewmember of the specified gamedata.
		/// </summary>
		public bool HasActiveCrewmember( ShipCrewMemberData crewMemberData )
		{
			foreach ( ShipCrewMember crew in GetCrewMembers() )
			{
				if ( crew.InstanceOf( crewMemberData ) )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Calculate the amount of extra health a ship's crew will heal in a repair without the purchasing skill tree upgrades.
		/// If shipState is null, this will default to the Player's ship in their current duel.
		/// </summary>
		public float GetTotalSurgeonHealAmount( ShipState shipState = null )
		{
			float total = 0;
			foreach ( ShipCrewMember surgeon in GetCrewMembers( ShipCrewJobType.Surgeon, shipState ) )
			{
				total += surgeon.GetJobLevel( ShipCrewJobType.Surgeon ).SurgeonHealAmount;
			}
			return total;
		}

		/// <summary>
		/// Calculate the surgeon recovery rate multiplier.
		/// </summary>
		public float GetSurgeonHealRateMultiplier()
		{
			AdjustedValue healRate = 1.0f;
			foreach ( ShipCrewMember surgeon in GetCrewMembers( ShipCrewJobType.Surgeon ) )
			{
				healRate.Multiply( surgeon.GetJobLevel( ShipCrewJobType.Surgeon ).SurgeonRecoveryRateMultiplier );
			}
			return healRate;
		}

		/// <summary>
		/// Calculate the total ranks in a specific job from all crew on a ship.
		/// </summary>
		public int GetTotalJobRanks( ShipCrewJobType jobType, ShipState shipState = null )
		{
			ShipCrewMember[] crew = GetCrewLayout( shipState ).GetCrewInJob( jobType );
			int totalRank = 0;
			if ( crew != null )
			{
				for ( int i = 0, iMax = crew.Length; i < iMax; ++i )
				{
					if ( crew[ i ] != null && IsCrewMemberActive( crew[ i ], shipState ) )
					{
						totalRank += crew[ i ].GetJobLevel( jobType ).Rank;
					}
				}
			}
			return totalRank;
		}

		/// <summary>
		/// Gets a captain's trait.
		/// </summary>
		public ShipCrewTraitGameData GetCaptainTrait()
		{
			if ( IsPlayerShip )
			{
				return ShipCrewTraitGameData.GetRankByIndex( GlobalShipSettingsGameData.Instance.GetCrewTraitLevel( GameState.PlayerCharacter.SailorTales ) );
			}
			return ShipCrewTraitGameData.GetRankByIndex( CaptainData.Trait.Rank + GameData.GodChallengeGameData.GetShipRankModifier() );
		}

		/// <summary>
		/// Does the captain have a certain personality?
		/// </summary>
		public bool CaptainHasPersonality( ShipCrewPersonalityGameData personality )
		{
			if ( CaptainData.IsNullOrEmpty() == false )
			{
				for ( int i = 0; i < CaptainData.Personalities.Count; ++i )
				{
					if ( CaptainData.Personalities[ i ] == personality )
					{
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Gets faction of this ship.
		/// </summary>
		public FactionGameData GetFaction()
		{
			if ( CaptainData.IsNullOrEmpty() )
			{
				return null;
			}
			else
			{
				return CaptainData.Faction;
			}
		}
		
		/// <summary>
		/// Respond to a completed duel by giving XP to all of the member's skills.
		/// </summary>
		public void AddExperienceToCrew( int experience )
		{
			foreach ( ShipCrewMember member in GetCrewMembers() )
			{
				member.AddExperience( experience );
			}
		}
		
		/// <summary>
		/// Gets a ship's daily resource usage for the ship duel or overland trip.
		/// </summary>
		public int GetDailyUsage( DailyResourceType resourceType, StatBreakdown breakdown = null )
		{
			if ( resourceType == DailyResourceType.Repair )
			{
				return ShipCrewManager.Instance.GetDailyRepairUsage();
			}
			else
			{
				AdjustedValue usage = 0;
				
				foreach ( ShipCrewMember member in GetCrewMembers() )
				{
					usage.Add( StatBreakdown.AddAdditiveBonus( breakdown, member.GetDailyUsage( resourceType ), member ) );
				}
				usage.Multiply( ShipCrewManager.Instance.GetModifierForSupplyRate( resourceType ), StatBreakdown.MultiplyStage.MultiplyPostAdd );
				
				if ( resourceType == DailyResourceType.Food )
				{
					foreach ( ShipCrewMember cook in GetCrewMembers( ShipCrewJobType.Cook ) )
					{
						usage.Multiply( StatBreakdown.AddMultiplicativeBonus( breakdown,
						                                                      cook.GetJobLevel( ShipCrewJobType.Cook ).CookFoodConsumedMultiplier,
						                                                      CustomGameDataLookup.GetShipCrewJobDataObject( ShipCrewJobType.Cook ) ), StatBreakdown.MultiplyStage.MultiplyPostAdd );
					}
				}
				
				return Mathf.CeilToInt( usage );
			}
		}
		
		/// <summary>
		/// Updates the ship's crew's survival stats, such as hunger and thirst, and kills any already-dead crew members.
		/// </summary>
		public void UpdateCrewSurvival()
		{
			List<ShipCrewMember> crewMembersToKill = new List<ShipCrewMember>();
			foreach ( ShipCrewMember crewMember in GetCrewMembers() )
			{
				crewMember.UpdateSurvivalStats();
				
				ShipCrewSurvivalState hungerState = ShipCrewManager.GetCrewMemberHungerState( crewMember );
				if ( hungerState != null )
				{
					if ( ShipCrewManager.CheckCrewDeath( crewMember, hungerState, crewMember.DaysWithoutFood ) )
					{
						crewMembersToKill.Add( crewMember );
						continue;
					}
				}
				
				ShipCrewSurvivalState thirstState = ShipCrewManager.GetCrewMemberThirstIndex( crewMember );
				if ( thirstState != null )
				{
					if ( ShipCrewManager.CheckCrewDeath( crewMember, thirstState, crewMember.DaysWithoutDrink ) )
					{
						crewMembersToKill.Add( crewMember );
						continue;
					}
				}
			}
			
			foreach ( ShipCrewMember crewMember in crewMembersToKill )
			{
				ShipCrewManager.Instance.KillCrewMember( crewMember );
			}
		}
		
		/// <summary>
		/// Enumerate all active upgrades that are not null.
		/// </summary>
		public IEnumerable<ShipUpgradeItem> GetActiveUpgrades()
		{
			foreach ( KeyValuePair<ShipUpgradeSlotKey,ShipUpgradeItem> mapping in ActiveUpgrades )
			{
				if ( mapping.Value != null )
				{
					yield return mapping.Value;
				}
			}
		}

		/// <summary>
		/// Determines if the ship has a certain upgrade.
		/// </summary>
		public bool HasActiveUpgrade( ShipUpgradeGameData upgrade )
		{
			foreach ( KeyValuePair<ShipUpgradeSlotKey,ShipUpgradeItem> kvPair in ActiveUpgrades )
			{
				if ( kvPair.Value != null )
				{
					if ( kvPair.Value.InstanceOf( upgrade ) )
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Determines if the ship has a certain upgrade.
		/// </summary>
		public bool HasActiveUpgrade( Item upgrade )
		{
			foreach ( KeyValuePair<ShipUpgradeSlotKey,ShipUpgradeItem> kvPair in ActiveUpgrades )
			{
				if ( kvPair.Value != null )
				{
					if ( kvPair.Value == upgrade )
					{
						return true;
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Determines if the ship has a certain upgrade slot type.
		/// </summary>
		public bool HasSlot( ShipUpgradeSlotKey slot )
		{
			return ShipData.HasSlot( slot );
		}

		/// <summary>
		/// Determines if the ship has the given flags set.
		/// </summary>
		public bool GetFlag( ShipUpgradeFlags flags )
		{
			return ( GetFlags() & flags ) == flags;
		}

		/// <summary>
		/// Gets the complete flags set for this ship.
		/// </summary>
		public ShipUpgradeFlags GetFlags()
		{
			ShipUpgradeFlags flags = 0;
			foreach ( KeyValuePair<ShipUpgradeSlotKey,ShipUpgradeItem> kvPair in ActiveUpgrades )
			{
				if ( kvPair.Value != null )
				{
					flags |= kvPair.Value.ShipUpgradeData.ShipUpgradeComponent.Flags;
				}
			}
			return flags;
		}
		
		/// <summary>
		/// Gets the ship's sprite icon.
		/// </summary>
		public SpriteKey GetSpriteIcon()
		{
			return new SpriteKey( UIAtlasManager.Instance.Ship, Path.GetFileNameWithoutExtension( ShipData.ShipTypeIconMetal ) );
		}
		
		/// <summary>
		/// Gets the ship's display name.
		/// </summary>
		public string GetName( Gender gender )
		{
			return ShipName;
		}
		
		/// <summary>
		/// Returns the debug name of the ship's data.
		/// </summary>
		public override string ToString()
		{
			return ShipData.DebugName;
		}
		#endregion

		#region OnyxEvents
		/// <summary>
		/// Fired when an upgrade in the ship has been updated.
		/// </summary>
		public OnyxEvent<ShipUpgradeSlotKey> OnUpgradeChanged = new OnyxEvent<ShipUpgradeSlotKey>();
		
		/// <summary>
		/// Fired when a color of the ship has changed.
		/// </summary>
		public OnyxEvent<ShipColorType, Color> OnColorChanged = new OnyxEvent<ShipColorType, Color>();
		
		/// <summary>
		/// Fired when the ship's name has changed.
		/// </summary>
		public OnyxEvent<string> OnShipNameChanged = new OnyxEvent<string>();
		
		/// <summary>
		/// Fired when the ship's display name state has changed.
		/// </summary>
		public OnyxEvent<bool> OnDisplayShipNameChanged = new OnyxEvent<bool>();
		#endregion 
		
		#region IItemContainer Interface
		/// <summary>
		/// Destroys an item that is being contained.
		/// </summary>
		/// <param name="item">Item to destroy.</param>
		public void DestroyItem( Item item )
		{
			foreach ( KeyValuePair<ShipUpgradeSlotKey, ShipUpgradeItem> kvPair in ActiveUpgrades )
			{
				if ( kvPair.Value == item )
				{
					ActiveUpgrades.Remove( kvPair.Key );
					kvPair.Value.Destroy();
					return;
				}
			}
		}
		
		/// <summary>
		/// Replaced an item that is being contained.
		/// </summary>
		/// <param name="currentItem">Item currently being contained.</param>
		/// <param name="newItem">New item to be contained.</param>
		/// <returns>The replaced item, or newItem if currentItem is not contained.</returns>
		public Item ReplaceItem( Item currentItem, Item newItem )
		{
			foreach ( KeyValuePair<ShipUpgradeSlotKey, ShipUpgradeItem> kvPair in ActiveUpgrades )
			{
				if ( kvPair.Value == currentItem )
				{
					ActiveUpgrades[ kvPair.Key ] = newItem as ShipUpgradeItem;
					return currentItem;
				}
			}
			return newItem;
		}
		
		/// <summary>
		/// Gets an enumerator to a container's items, as an untyped object.
		/// </summary>
		/// <returns>Enumerator for items in container.</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return ActiveUpgrades.Values.GetEnumerator();
		}

		/// <summary>
		/// Gets the GameObject in the scene for this item container, if any.
		/// </summary>
		public GameObject GetGameObject()
		{
			return null;
		}
		#endregion
	}
}
