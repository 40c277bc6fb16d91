using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class ShipCrewMemberDataReference : GameDataReference
	{
		public ShipCrewMemberDataReference()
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
		/// The cached instance of the <see cref="ShipCrewMemberData"/>. Do not set this directly, instead use the Data property.
		/// </summary>
		private ShipCrewMemberData m_data;

		/// <summary>
		/// Gets the cached instance of the data object. Use this to access the data in this class.
		/// </summary>
		/// <value>
		/// The cached instance of the <see cref="ShipCrewMemberData"/>.
		/// </value>
		public ShipCrewMemberData Data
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

		public static implicit operator ShipCrewMemberData(ShipCrewMemberDataReference reference)
		{
			return reference.Data;
		}

		/// <summary>
		/// Assigns the associated game data object to this reference, if we have an ID for it
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();
			m_data = ResourceManager.GetGameDataObject(ID) as ShipCrewMemberData;
			if (m_data == null)
			{
				m_data = ShipCrewMemberData.Empty;
				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}

		public ShipCrewMemberDataComponent ShipCrewMemberDataComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.ShipCrewMemberDataComponent;
				}

				AssignReference();
				return m_data.ShipCrewMemberDataComponent;
			}
		}

		public ItemComponent ItemComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.ItemComponent;
				}

				AssignReference();
				return m_data.ItemComponent;
			}
		}

		public string CrewPrefab
		{
			get
			{
				return ShipCrewMemberDataComponent.CrewPrefab;
			}
		}

		public CharacterStatsGameData CharacterStats
		{
			get
			{
				return ShipCrewMemberDataComponent.CharacterStats;
			}
		}

		public System.Guid CharacterStatsID
		{
			get
			{
				return ShipCrewMemberDataComponent.CharacterStatsID;
			}
		}

		public Game.GameData.PrerequisiteData VisibilityConditions
		{
			get
			{
				return ShipCrewMemberDataComponent.VisibilityConditions;
			}
		}

		public int HireCost
		{
			get
			{
				return ShipCrewMemberDataComponent.HireCost;
			}
		}

		public int BaseWage
		{
			get
			{
				return ShipCrewMemberDataComponent.BaseWage;
			}
		}

		public int BaseFood
		{
			get
			{
				return ShipCrewMemberDataComponent.BaseFood;
			}
		}

		public int BaseDrink
		{
			get
			{
				return ShipCrewMemberDataComponent.BaseDrink;
			}
		}

		public int OverrideSailorTales
		{
			get
			{
				return ShipCrewMemberDataComponent.OverrideSailorTales;
			}
		}

		public ShipCrewJobTraitStructure[] DefaultTraits
		{
			get
			{
				return ShipCrewMemberDataComponent.DefaultTraits;
			}
		}

		public System.Collections.Generic.List<Game.GameData.ShipCrewPersonalityGameData> Personality
		{
			get
			{
				return ShipCrewMemberDataComponent.Personality;
			}
		}

		public string Portrait
		{
			get
			{
				return ShipCrewMemberDataComponent.Portrait;
			}
		}

		private static Guid[] s_dataTypeIDs = new Guid[]{new Guid("f79da832-1b78-4847-8fea-f83c43c2f206")};
	}
}
