using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;
using System.Collections.Generic;
using System.IO;

namespace Game.GameData
{
	public class ShipCrewTraitGameData : Onyx.GameDataObject, IIcon, IDisplayName, IComparable<ShipCrewTraitGameData>
	{
		#region IGameDataObject Implementation
		public const string DataTypeID = "3b9bcda2-5535-4918-bb88-2f347c03f2f7";

		public const string BundleName = "ships";

		/// <summary>
		/// Static instance of an 'empty' version of the associated data class.
		/// </summary>
		private static ShipCrewTraitGameData s_empty;

		private static List<ShipCrewTraitGameData> s_traitGameData;

		/// <summary>
		/// Gets or sets the cached property for when there is no data type or subtype found.
		/// </summary>
		/// <value>
		/// The cached instance of an empty version of this data class.
		/// </value>
		public static ShipCrewTraitGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ShipCrewTraitGameData();
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}
		#endregion

		#region Data Properties
		/// <summary>
		/// Gets or sets the ShipCrewTraitComponent component for this data type.
		/// </summary>
		public ShipCrewTraitComponent ShipCrewTraitComponent { get; private set; }

		/// <summary>
		/// Gets the traitName property for the <see cref="ShipCrewTraitComponent"/> component.
		/// </summary>
		public int TraitName
		{
			get
			{
				return ShipCrewTraitComponent.TraitName;
			}
		}

		/// <summary>
		/// Gets the trait name for the current language.
		/// </summary>
		public string GetTraitName()
		{
			return ShipCrewTraitComponent.GetTraitName();
		}

		/// <summary>
		/// Gets the trait name for the current language and gender.
		/// </summary>
		/// <param name="gender">The gender.</param>
		public string GetTraitName(Gender gender)
		{
			return ShipCrewTraitComponent.GetTraitName(gender);
		}

		/// <summary>
		/// Gets the rank property for the <see cref="ShipCrewTraitComponent"/> component.
		/// </summary>
		public int Rank
		{
			get
			{
				return ShipCrewTraitComponent.Rank;
			}
		}

		/// <summary>
		/// Gets the crewAttributeMultiplier property for the <see cref="ShipCrewTraitComponent"/> component.
		/// </summary>
		public float CrewAttributeMultiplier
		{
			get
			{
				return ShipCrewTraitComponent.CrewAttributeMultiplier;
			}
		}

		/// <summary>
		/// Gets the captainAdvantageBonus property for the <see cref="ShipCrewTraitComponent"/> component.
		/// </summary>
		public int CaptainAdvantageBonus
		{
			get
			{
				return ShipCrewTraitComponent.CaptainAdvantageBonus;
			}
		}

		/// <summary>
		/// Gets the captainActions property for the <see cref="ShipCrewTraitComponent"/> component.
		/// </summary>
		public int CaptainActions
		{
			get
			{
				return ShipCrewTraitComponent.CaptainActions;
			}
		}

		/// <summary>
		/// Gets the surgeonHealAmount property for the <see cref="ShipCrewTraitComponent"/> component.
		/// </summary>
		public float SurgeonHealAmount
		{
			get
			{
				return ShipCrewTraitComponent.SurgeonHealAmount;
			}
		}

		/// <summary>
		/// Gets the surgeonRecoveryRateMultiplier property for the <see cref="ShipCrewTraitComponent"/> component.
		/// </summary>
		public float SurgeonRecoveryRateMultiplier
		{
			get
			{
				return ShipCrewTraitComponent.SurgeonRecoveryRateMultiplier;
			}
		}

		/// <summary>
		/// Gets the cannoneerEventChance property for the <see cref="ShipCrewTraitComponent"/> component.
		/// </summary>
		public float CannoneerEventChance
		{
			get
			{
				return ShipCrewTraitComponent.CannoneerEventChance;
			}
		}

		/// <summary>
		/// Gets the boatswainEventRateMultiplier property for the <see cref="ShipCrewTraitComponent"/> component.
		/// </summary>
		public float BoatswainEventRateMultiplier
		{
			get
			{
				return ShipCrewTraitComponent.BoatswainEventRateMultiplier;
			}
		}

		/// <summary>
		/// Gets the cookFoodConsumedMultiplier property for the <see cref="ShipCrewTraitComponent"/> component.
		/// </summary>
		public float CookFoodConsumedMultiplier
		{
			get
			{
				return ShipCrewTraitComponent.CookFoodConsumedMultiplier;
			}
		}

		/// <summary>
		/// Gets the navigatorTravelSpeedMult property for the <see cref="ShipCrewTraitComponent"/> component.
		/// </summary>
		public float NavigatorTravelSpeedMult
		{
			get
			{
				return ShipCrewTraitComponent.NavigatorTravelSpeedMult;
			}
		}

		/// <summary>
		/// Gets the icon property for the <see cref="ShipCrewTraitComponent"/> component.
		/// </summary>
		public string Icon
		{
			get
			{
				return ShipCrewTraitComponent.Icon;
			}
		}

		/// <summary>
		/// Gets the captainIcon property for the <see cref="ShipCrewTraitComponent"/> component.
		/// </summary>
		public string CaptainIcon
		{
			get
			{
				return ShipCrewTraitComponent.CaptainIcon;
			}
		}

		/// <summary>
		/// Assigns the component links for this data object.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			ShipCrewTraitComponent = GetComponent(typeof(ShipCrewTraitComponent)) as ShipCrewTraitComponent;
			if (ShipCrewTraitComponent == null)
			{
				ShipCrewTraitComponent = Game.GameData.ShipCrewTraitComponent.Empty;
			}
		}

		public static ShipCrewTraitGameData GetRankByIndex(int index)
		{
			if (s_traitGameData == null)
			{
				s_traitGameData = new List<ShipCrewTraitGameData>();
				ResourceManager.GetGameDataObjects(s_traitGameData);
			}

			for (int i = 0; i < s_traitGameData.Count; ++i)
			{
				if (s_traitGameData[i].Rank == index)
				{
					return s_traitGameData[i];
				}
			}

			throw new ArgumentOutOfRangeException("index", index, string.Empty);
		}
		#endregion

		#region Comparison Operators
		public int CompareTo(ShipCrewTraitGameData other)
		{
			return this.Rank.CompareTo(other.Rank);
		}

		public static bool operator >(ShipCrewTraitGameData a, ShipCrewTraitGameData b)
		{
			return a.Rank > b.Rank;
		}

		public static bool operator <(ShipCrewTraitGameData a, ShipCrewTraitGameData b)
		{
			return a.Rank < b.Rank;
		}

		public static bool operator >=(ShipCrewTraitGameData a, ShipCrewTraitGameData b)
		{
			return a.Rank >= b.Rank;
		}

		public static bool operator <=(ShipCrewTraitGameData a, ShipCrewTraitGameData b)
		{
			return a.Rank <= b.Rank;
		}
		#endregion

		#region IDisplayName
		public string GetName(Gender gender)
		{
			return GetTraitName(gender);
		}
		#endregion

		#region IIcon
		/// <summary>
		/// Gets the sprite for this object's icon.
		/// </summary>
		/// <returns>The sprite for this icon.</returns>
		public Game.SpriteKey GetSpriteIcon()
		{
			return new Game.SpriteKey(Game.UI.UIAtlasManager.Instance.GameSystemIcons,
				Path.GetFileNameWithoutExtension(this.Icon));
		}

		/// <summary>
		/// Gets the sprite for this object's captain icon.
		/// </summary>
		public Game.SpriteKey GetCaptainSpriteIcon()
		{
			return new Game.SpriteKey(Game.UI.UIAtlasManager.Instance.GameSystemIcons,
				Path.GetFileNameWithoutExtension(this.CaptainIcon));
		}
		#endregion
	}
}
