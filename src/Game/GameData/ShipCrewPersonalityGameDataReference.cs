using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class ShipCrewPersonalityGameDataReference : GameDataReference
	{
		public ShipCrewPersonalityGameDataReference()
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
		/// The cached instance of the <see cref="ShipCrewPersonalityGameData"/>. Do not set this directly, instead use the Data property.
		/// </summary>
		private ShipCrewPersonalityGameData m_data;

		/// <summary>
		/// Gets the cached instance of the data object. Use this to access the data in this class.
		/// </summary>
		/// <value>
		/// The cached instance of the <see cref="ShipCrewPersonalityGameData"/>.
		/// </value>
		public ShipCrewPersonalityGameData Data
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

		/// <summary>
		/// Assigns the associated game data object to this reference, if we have an ID for it
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();
			m_data = ResourceManager.GetGameDataObject(ID) as ShipCrewPersonalityGameData;
			if (m_data == null)
			{
				m_data = ShipCrewPersonalityGameData.Empty;
				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}

		public ShipCrewPersonalityComponent ShipCrewPersonalityComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.ShipCrewPersonalityComponent;
				}

				AssignReference();
				return m_data.ShipCrewPersonalityComponent;
			}
		}

		public int DisplayName
		{
			get
			{
				return ShipCrewPersonalityComponent.DisplayName;
			}
		}

		public string GetDisplayName()
		{
			return ShipCrewPersonalityComponent.GetDisplayName();
		}

		public string GetDisplayName(Gender gender)
		{
			return ShipCrewPersonalityComponent.GetDisplayName(gender);
		}

		public string Icon
		{
			get
			{
				return ShipCrewPersonalityComponent.Icon;
			}
		}

		public bool DisqualifyAsSpeaker
		{
			get
			{
				return ShipCrewPersonalityComponent.DisqualifyAsSpeaker;
			}
		}

		private static Guid[] s_dataTypeIDs = new Guid[]{new Guid("4ae4504a-78c7-4fa0-b5b4-c2575cc7c58d")};
	}
}
