/*
 * Records where an item was pushed out from: its equipment slot and weapon set index, which
 * default to None and 0. The binary form writes the slot enum and then the index. The JSON form
 * writes the same two values as named fields separated by a comma. Loading accepts only version 1,
 * registers with SaveLoadManager, and reads the fields back in the order they were written.
 */
using System;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
	[Serializable]
	public class PushedItemData : IPersistentData, IPersistentDataJson
	{
		public static readonly Guid TypeID =
			new Guid( "8690d21e-ae4c-4b0d-bf93-746bb433435e" );
		
		public virtual Guid GetTypeID()
		{
			return TypeID;
		}
		
		[NonSerialized]
		private int m_loadVersion = 0;
		public const int SaveVersion = 1;
		
		public virtual int GetSaveVersion()
		{
			return SaveVersion;
		}

		[Serializable]
		private class PersistentData 
		{
			/// <summary>
			/// Slot stays None and WeaponSetIndex stays 0 until they are set or loaded.
			/// </summary>
			[NonSerialized]
			public EquipmentSlot Slot = EquipmentSlot.None;
			[NonSerialized]
			public int WeaponSetIndex = 0;
		}

		/// <summary>
		/// The public properties read and write through this object, so Save and Load see the same
		/// values.
		/// </summary>
		[HideInInspector]
		private PersistentData m_persistentPushedItemData = new PersistentData();
		public EquipmentSlot Slot
		{
			get
			{
				return m_persistentPushedItemData.Slot;
			}
			set
			{
				m_persistentPushedItemData.Slot = value;
			}
		}
		public int WeaponSetIndex
		{
			get
			{
				return m_persistentPushedItemData.WeaponSetIndex;
			}
			set
			{
				m_persistentPushedItemData.WeaponSetIndex = value;
			}
		}
		
		public virtual void PreSave()
		{
		}
		
		public virtual void PostLoad()
		{
		}
		
		public virtual bool ShouldSave()
		{
			return true;
		}
		
		/// <summary>
		/// The slot is written before the index, the same order LoadVersion1 reads them.
		/// </summary>
		public virtual void Save( BinaryWriter writer )
		{
			PersistentUtils.WriteEnum( writer, m_persistentPushedItemData.Slot );
			PersistentUtils.WriteInt( writer, m_persistentPushedItemData.WeaponSetIndex );
		}
		
		/// <summary>
		/// The field names "Slot" and "WeaponSetIndex" are the keys in the JSON output.
		/// </summary>
		public virtual void SaveJson( StringBuilder writer )
		{
			PersistentUtils.WriteJsonEnum( writer, "Slot", m_persistentPushedItemData.Slot );
			PersistentUtils.WriteJsonComma( writer );
			PersistentUtils.WriteJsonInt( writer, "WeaponSetIndex", m_persistentPushedItemData.WeaponSetIndex );
		}
		
		/// <summary>
		/// Registers before reading. Any version other than 1 throws.
		/// </summary>
		public virtual void Load( BinaryReader reader, int version )
		{
			m_loadVersion = version;
			SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, version );
			
			switch( m_loadVersion )
			{
			case 1:
				LoadVersion1( reader );
				break;
			default:
				throw new Exception( "Invalid version number " + version + " passed into PushedItemData." );
			}
		}
		
		/// <summary>
		/// Registers as version 1 and leaves Slot and WeaponSetIndex unchanged, without reading
		/// from jsonReader.
		/// </summary>
		public virtual void LoadJson( JsonTextReader jsonReader )
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, 1 );
		}

		/// <summary>
		/// The enum's type is passed to the reader and the result is cast back to EquipmentSlot.
		/// </summary>
		private void LoadVersion1( BinaryReader reader )
		{
			m_persistentPushedItemData.Slot = (EquipmentSlot)PersistentUtils.ReadEnum( reader, typeof( EquipmentSlot ) );
			m_persistentPushedItemData.WeaponSetIndex = PersistentUtils.ReadInt( reader );
		}
	}
}
