/*
 * A serializable reference that resolves its stored ID into a ShipAttributeGameData on first
 * access and caches it. AssignReference consults ResourceManager and falls back to
 * ShipAttributeGameData.Empty, clearing ID while the application is playing. The type, display
 * name and icon members forward through ShipAttributeComponent. Unlike the data class, this
 * reference offers neither GetName nor GetSpriteIcon.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class ShipAttributeGameDataReference : GameDataReference 
	{
      	public ShipAttributeGameDataReference() : base() { }
      	
		/// <summary>
		/// Matches ShipAttributeGameData.DataTypeID.
		/// </summary>
		private static Guid[] s_dataTypeIDs = new Guid[]{new Guid("df16fe69-dc08-48c5-8007-d2ff6774fb55") };

		public override Guid[] GetDataTypes()
		{ 
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		private ShipAttributeGameData m_data;
		
		/// <summary>
		/// Calls AssignReference only while the cache is null, so callers never receive null.
		/// </summary>
		public ShipAttributeGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}
				else
				{
					AssignReference();
					return m_data;
				}
			}
		}

		/// <summary>
		/// If ID names nothing, or names another data type, m_data becomes the shared Empty. In
		/// play mode ID is then reset to Guid.Empty.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();

			m_data = ResourceManager.GetGameDataObject(ID) as ShipAttributeGameData;
			if (m_data == null)
			{
				m_data = ShipAttributeGameData.Empty;
				if (Application.isPlaying) { ID = Guid.Empty; }
			}
		}
		
		/// <summary>
		/// Same lazy pattern as Data. Every member below goes through this getter.
		/// </summary>
		public ShipAttributeComponent ShipAttributeComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.ShipAttributeComponent;
				}
				else
				{
					AssignReference();
					return m_data.ShipAttributeComponent;
				}
			}
		}

		public ShipAttributeType Type
		{
			get
			{
				return ShipAttributeComponent.Type;
			}
		}

		public Int32 DisplayName
		{
			get
			{
				return ShipAttributeComponent.DisplayName;
			}
		}

		public String GetDisplayName()
		{
			return ShipAttributeComponent.GetDisplayName();
		}

		public String GetDisplayName(Gender gender)
		{
			return ShipAttributeComponent.GetDisplayName(gender);
		}

		public String Icon
		{
			get
			{
				return ShipAttributeComponent.Icon;
			}
		}
 
	}
} // namespace Game.GameData
