/*
 * Lazily resolves a serialized ID to a ShipTrophyGameData and forwards its display name and icon.
 * Reads go through Data or ShipTrophyComponent, and each calls AssignReference while m_data is
 * null; after that call m_data holds either the found trophy or the shared Empty.
 */
using System;
using Onyx;

namespace Game.GameData
{
	[Serializable]
	public class ShipTrophyGameDataReference : GameDataReference
	{
		private ShipTrophyGameData m_data;

		public ShipTrophyGameDataReference()
		{}

		/// <summary>
		/// Must equal ShipTrophyGameData.DataTypeID.
		/// </summary>
		private static Guid[] s_dataTypeIDs = new Guid[]
		{
			new Guid("f24dc32d-4e72-4374-9717-c30f9d5bc503"),
		};
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return this.Data;
		}

		public ShipTrophyGameData Data
		{
			get
			{
				if (null != m_data)
					return m_data;
				this.AssignReference();
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();

			// A missing ID or a mismatched type gives null and leads to the Empty fallback; the ID
			// is cleared too, but only during play.
			m_data = ResourceManager.GetGameDataObject(this.ID) as ShipTrophyGameData;

			if (null == m_data)
			{
				m_data = ShipTrophyGameData.Empty;

				if (UnityEngine.Application.isPlaying)
					this.ID = Guid.Empty;
			}
		}

		public ShipTrophyComponent ShipTrophyComponent
		{
			get
			{
				if (null != m_data)
					return this.m_data.ShipTrophyComponent;
				this.AssignReference();
				return this.m_data.ShipTrophyComponent;
			}
		}
		public int DisplayName
		{
			get
			{
				return this.ShipTrophyComponent.DisplayName;
			}
		}

		public string GetDisplayName()
		{
			return this.ShipTrophyComponent.GetDisplayName();
		}

		public string GetDisplayName(Gender gender)
		{
			return this.ShipTrophyComponent.GetDisplayName(gender);
		}
		public string Icon
		{
			get
			{
				return this.ShipTrophyComponent.Icon;
			}
		}
	}
}
