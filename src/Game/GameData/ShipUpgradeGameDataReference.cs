/*
 * Serializable handle that resolves its ID to a ShipUpgradeGameData on first access. It forwards
 * the upgrade's fields, plus the ItemComponent inherited from ItemGameData. All upgrade fields go
 * through ShipUpgradeComponent, which, like Data and ItemComponent, calls AssignReference while
 * m_data is null. The implicit conversion lets a reference be passed where the upgrade data itself
 * is expected, running the same lazy lookup.
 */
using System;
using Onyx;

namespace Game.GameData
{
	[Serializable]
	public class ShipUpgradeGameDataReference : GameDataReference
	{
		private ShipUpgradeGameData m_data;

		public ShipUpgradeGameDataReference()
		{}

		/// <summary>
		/// Must equal ShipUpgradeGameData.DataTypeID for this reference to resolve upgrades.
		/// </summary>
		private static Guid[] s_dataTypeIDs = new Guid[]
		{
			new Guid("0a63dcac-2062-4f67-b342-7bc3a4039bc0"),
		};
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return this.Data;
		}

		public ShipUpgradeGameData Data
		{
			get
			{
				// m_data is null only before the first AssignReference; after it, the found
				// upgrade or the shared Empty is cached.
				if (null != m_data)
					return m_data;
				this.AssignReference();
				return m_data;
			}
		}

		//returns the upgrade "data" portion of this structure
		public static implicit operator ShipUpgradeGameData(ShipUpgradeGameDataReference reference)
		{
			// Converting a null reference throws, since Data is read on it directly.
			return reference.Data;
		}

		public override void AssignReference()
		{
			base.AssignReference();

			// A missing object or one of another type yields null here.
			m_data = ResourceManager.GetGameDataObject(this.ID) as ShipUpgradeGameData;

			if (null == m_data)
			{
				m_data = ShipUpgradeGameData.Empty;

				// The ID is cleared only during play; editor data keeps the stored ID while Empty
				// is used.
				if (UnityEngine.Application.isPlaying)
					this.ID = Guid.Empty;
			}
		}

		public ShipUpgradeComponent ShipUpgradeComponent
		{
			get
			{
				if (null != m_data)
					return this.m_data.ShipUpgradeComponent;
				this.AssignReference();
				return this.m_data.ShipUpgradeComponent;
			}
		}
		public ItemComponent ItemComponent
		{
			get
			{
				// ItemComponent belongs to the ItemGameData base of the upgrade, so it resolves
				// the same way as the upgrade component.
				if (null != m_data)
					return this.m_data.ItemComponent;
				this.AssignReference();
				return this.m_data.ItemComponent;
			}
		}
		public ShipUpgradeType UpgradeType
		{
			get
			{
				return this.ShipUpgradeComponent.UpgradeType;
			}
		}
		public ShipUpgradeVisualData[] VisualData
		{
			get
			{
				return this.ShipUpgradeComponent.VisualData;
			}
		}
		public ShipUpgradeVisualData[] WorldMapVisualData
		{
			get
			{
				return this.ShipUpgradeComponent.WorldMapVisualData;
			}
		}
		public ShipAttributeStat[] StatBonuses
		{
			get
			{
				return this.ShipUpgradeComponent.StatBonuses;
			}
		}
		public string FlagIcon
		{
			get
			{
				return this.ShipUpgradeComponent.FlagIcon;
			}
		}
		public string FlagIconSmall
		{
			get
			{
				return this.ShipUpgradeComponent.FlagIconSmall;
			}
		}
		public string FlagIconCombat
		{
			get
			{
				return this.ShipUpgradeComponent.FlagIconCombat;
			}
		}
		public int UpgradeDisplayName
		{
			get
			{
				return this.ShipUpgradeComponent.UpgradeDisplayName;
			}
		}

		public string GetUpgradeDisplayName()
		{
			return this.ShipUpgradeComponent.GetUpgradeDisplayName();
		}

		public string GetUpgradeDisplayName(Gender gender)
		{
			return this.ShipUpgradeComponent.GetUpgradeDisplayName(gender);
		}
		public int UpgradeDescriptionText
		{
			get
			{
				return this.ShipUpgradeComponent.UpgradeDescriptionText;
			}
		}

		public string GetUpgradeDescriptionText()
		{
			return this.ShipUpgradeComponent.GetUpgradeDescriptionText();
		}

		public string GetUpgradeDescriptionText(Gender gender)
		{
			return this.ShipUpgradeComponent.GetUpgradeDescriptionText(gender);
		}
	}
}
