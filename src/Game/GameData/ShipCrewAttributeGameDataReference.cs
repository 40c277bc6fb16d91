/*
 * A serializable reference that resolves its stored ID into a ShipCrewAttributeGameData on first
 * access and caches the result. AssignReference uses ResourceManager and falls back to
 * ShipCrewAttributeGameData.Empty, clearing ID only in play mode. The type and display-name
 * members forward through ShipCrewAttributeComponent, so reading any of them resolves the
 * reference if needed.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class ShipCrewAttributeGameDataReference : GameDataReference 
	{
      	public ShipCrewAttributeGameDataReference() : base() { }
      	
		/// <summary>
		/// Matches ShipCrewAttributeGameData.DataTypeID.
		/// </summary>
		private static Guid[] s_dataTypeIDs = new Guid[]{new Guid("b91e8346-1401-4b81-a421-372f57dad1aa") };

		public override Guid[] GetDataTypes()
		{ 
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		private ShipCrewAttributeGameData m_data;
		
		/// <summary>
		/// Resolves on the first read. Because of the Empty fallback it never returns null.
		/// </summary>
		public ShipCrewAttributeGameData Data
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
		/// If ID names nothing, or names an object of another type, the as-cast gives null and the
		/// shared Empty is used. ID is reset to Guid.Empty only while playing.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();

			m_data = ResourceManager.GetGameDataObject(ID) as ShipCrewAttributeGameData;
			if (m_data == null)
			{
				m_data = ShipCrewAttributeGameData.Empty;
				if (Application.isPlaying) { ID = Guid.Empty; }
			}
		}
		
		/// <summary>
		/// Same lazy pattern as Data. Every member below reads through it.
		/// </summary>
		public ShipCrewAttributeComponent ShipCrewAttributeComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.ShipCrewAttributeComponent;
				}
				else
				{
					AssignReference();
					return m_data.ShipCrewAttributeComponent;
				}
			}
		}

		public ShipCrewAttribute Type
		{
			get
			{
				return ShipCrewAttributeComponent.Type;
			}
		}

		public Int32 DisplayName
		{
			get
			{
				return ShipCrewAttributeComponent.DisplayName;
			}
		}

		public String GetDisplayName()
		{
			return ShipCrewAttributeComponent.GetDisplayName();
		}

		public String GetDisplayName(Gender gender)
		{
			return ShipCrewAttributeComponent.GetDisplayName(gender);
		}
	}
} // namespace Game.GameData
