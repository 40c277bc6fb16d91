/*
 * Serializable handle that resolves its ID to a ShipTriumphGameData on first access and forwards
 * its name, icon and prefab. The Data and ShipTriumphComponent getters both call AssignReference
 * while m_data is still null. That call caches either the found object or the shared Empty, so
 * these getters run the lookup only once.
 */
using System;
using Onyx;

namespace Game.GameData
{
	[Serializable]
	public class ShipTriumphGameDataReference : GameDataReference
	{
		private ShipTriumphGameData m_data;

		public ShipTriumphGameDataReference()
		{}

		/// <summary>
		/// Same value as ShipTriumphGameData.DataTypeID; the two must stay in step.
		/// </summary>
		private static Guid[] s_dataTypeIDs = new Guid[]
		{
			new Guid("c93af1e3-0aa0-4cde-adf7-fa59583728c1"),
		};
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return this.Data;
		}

		public ShipTriumphGameData Data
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

			// A missing object or one of another type gives null and falls back to
			// ShipTriumphGameData.Empty; in play mode the ID is also cleared, while the editor
			// keeps it.
			m_data = ResourceManager.GetGameDataObject(this.ID) as ShipTriumphGameData;

			if (null == m_data)
			{
				m_data = ShipTriumphGameData.Empty;

				if (UnityEngine.Application.isPlaying)
					this.ID = Guid.Empty;
			}
		}

		public ShipTriumphComponent ShipTriumphComponent
		{
			get
			{
				if (null != m_data)
					return this.m_data.ShipTriumphComponent;
				this.AssignReference();
				return this.m_data.ShipTriumphComponent;
			}
		}
		public int DisplayName
		{
			get
			{
				return this.ShipTriumphComponent.DisplayName;
			}
		}

		public string GetDisplayName()
		{
			return this.ShipTriumphComponent.GetDisplayName();
		}

		public string GetDisplayName(Gender gender)
		{
			return this.ShipTriumphComponent.GetDisplayName(gender);
		}
		public string Icon
		{
			get
			{
				return this.ShipTriumphComponent.Icon;
			}
		}
		public string Prefab
		{
			get
			{
				return this.ShipTriumphComponent.Prefab;
			}
		}
	}
}
