/*
 * Serializable handle that turns an ID into a ShipSupplyGameData when first read, caches it in
 * m_data, and repeats that object's supply fields so callers can read them through the reference.
 * Every forwarding property goes through the ShipSupplyComponent getter, which triggers
 * AssignReference when nothing is cached. After one AssignReference, m_data is never null, because
 * a failed lookup stores ShipSupplyGameData.Empty.
 */
using System;
using Onyx;

namespace Game.GameData
{
	[Serializable]
	public class ShipSupplyGameDataReference : GameDataReference
	{
		private ShipSupplyGameData m_data;

		public ShipSupplyGameDataReference()
		{}

		/// <summary>
		/// Must match ShipSupplyGameData.DataTypeID, the type this reference resolves to.
		/// </summary>
		private static Guid[] s_dataTypeIDs = new Guid[]
		{
			new Guid("acd92535-4402-48a0-b698-801468c4e7cd"),
		};
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return this.Data;
		}

		public ShipSupplyGameData Data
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

			m_data = ResourceManager.GetGameDataObject(this.ID) as ShipSupplyGameData;

			// A missing object or one of another type gives null here and falls back to the shared
			// Empty; the ID is also cleared, but only in play mode.
			if (null == m_data)
			{
				m_data = ShipSupplyGameData.Empty;

				if (UnityEngine.Application.isPlaying)
					this.ID = Guid.Empty;
			}
		}

		public ShipSupplyComponent ShipSupplyComponent
		{
			get
			{
				if (null != m_data)
					return this.m_data.ShipSupplyComponent;
				this.AssignReference();
				return this.m_data.ShipSupplyComponent;
			}
		}
		public ShipSupplyType Type
		{
			get
			{
				return this.ShipSupplyComponent.Type;
			}
		}
		public int DisplayName
		{
			get
			{
				return this.ShipSupplyComponent.DisplayName;
			}
		}

		public string GetDisplayName()
		{
			return this.ShipSupplyComponent.GetDisplayName();
		}

		public string GetDisplayName(Gender gender)
		{
			return this.ShipSupplyComponent.GetDisplayName(gender);
		}
		public string Icon
		{
			get
			{
				return this.ShipSupplyComponent.Icon;
			}
		}
		public GlossaryEntryGameData GlossaryEntry
		{
			get
			{
				return this.ShipSupplyComponent.GlossaryEntry;
			}
		}

		public Guid GlossaryEntryID
		{
			get
			{
				return this.ShipSupplyComponent.GlossaryEntryID;
			}
		}
	}
}
