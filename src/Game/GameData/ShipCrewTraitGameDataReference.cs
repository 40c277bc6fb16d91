using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class ShipCrewTraitGameDataReference : GameDataReference
	{
		public ShipCrewTraitGameDataReference()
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
		/// The cached instance of the <see cref="ShipCrewTraitGameData"/>. Do not set this directly, instead use the Data property.
		/// </summary>
		private ShipCrewTraitGameData m_data;

		/// <summary>
		/// Gets the cached instance of the data object. Use this to access the data in this class.
		/// </summary>
		/// <value>
		/// The cached instance of the <see cref="ShipCrewTraitGameData"/>.
		/// </value>
		public ShipCrewTraitGameData Data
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
			m_data = ResourceManager.GetGameDataObject(ID) as ShipCrewTraitGameData;
			if (m_data == null)
			{
				m_data = ShipCrewTraitGameData.Empty;
				if (Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}

		public ShipCrewTraitComponent ShipCrewTraitComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.ShipCrewTraitComponent;
				}

				AssignReference();
				return m_data.ShipCrewTraitComponent;
			}
		}

		public int TraitName
		{
			get
			{
				return ShipCrewTraitComponent.TraitName;
			}
		}

		public string GetTraitName()
		{
			return ShipCrewTraitComponent.GetTraitName();
		}

		public string GetTraitName(Gender gender)
		{
			return ShipCrewTraitComponent.GetTraitName(gender);
		}

		public int Rank
		{
			get
			{
				return ShipCrewTraitComponent.Rank;
			}
		}

		public float CrewAttributeMultiplier
		{
			get
			{
				return ShipCrewTraitComponent.CrewAttributeMultiplier;
			}
		}

		public int CaptainAdvantageBonus
		{
			get
			{
				return ShipCrewTraitComponent.CaptainAdvantageBonus;
			}
		}

		public int CaptainActions
		{
			get
			{
				return ShipCrewTraitComponent.CaptainActions;
			}
		}

		public float SurgeonHealAmount
		{
			get
			{
				return ShipCrewTraitComponent.SurgeonHealAmount;
			}
		}

		public float SurgeonRecoveryRateMultiplier
		{
			get
			{
				return ShipCrewTraitComponent.SurgeonRecoveryRateMultiplier;
			}
		}

		public float CannoneerEventChance
		{
			get
			{
				return ShipCrewTraitComponent.CannoneerEventChance;
			}
		}

		public float BoatswainEventRateMultiplier
		{
			get
			{
				return ShipCrewTraitComponent.BoatswainEventRateMultiplier;
			}
		}

		public float CookFoodConsumedMultiplier
		{
			get
			{
				return ShipCrewTraitComponent.CookFoodConsumedMultiplier;
			}
		}

		public float NavigatorTravelSpeedMult
		{
			get
			{
				return ShipCrewTraitComponent.NavigatorTravelSpeedMult;
			}
		}

		public string Icon
		{
			get
			{
				return ShipCrewTraitComponent.Icon;
			}
		}

		public string CaptainIcon
		{
			get
			{
				return ShipCrewTraitComponent.CaptainIcon;
			}
		}

		private static Guid[] s_dataTypeIDs = new Guid[]{new Guid("3b9bcda2-5535-4918-bb88-2f347c03f2f7")};
	}
}
