using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OEIFormats.FlowCharts;
using Onyx;
using System.IO;
using UnityEngine;

namespace Game.GameData
{
	public class ShipDuelAmmoTypeGameData : Onyx.GameDataObject, IAbilityTooltipContent, IDisplayName, IIcon
	{
		#region IGameDataObject Implementation
		public const string DataTypeID = "ff33f09a-0d8c-42d4-a16d-facbcb890088";

		public const string BundleName = "ships";

		/// <summary>
		/// Static instance of an 'empty' version of the associated data class.
		/// </summary>
		private static ShipDuelAmmoTypeGameData s_empty;

		/// <summary>
		/// Gets or sets the cached property for when there is no data type or subtype found.
		/// </summary>
		/// <value>
		/// The cached instance of an empty version of this data class.
		/// </value>
		public static ShipDuelAmmoTypeGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ShipDuelAmmoTypeGameData();
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}
		#endregion

		#region Data Properties
		/// <summary>
		/// Gets or sets the ShipDuelAmmoTypeComponent component for this data type.
		/// </summary>
		public ShipDuelAmmoTypeComponent ShipDuelAmmoTypeComponent { get; private set; }

		/// <summary>
		/// Gets the displayName property for the <see cref="ShipDuelAmmoTypeComponent"/> component.
		/// </summary>
		public int DisplayName
		{
			get
			{
				return ShipDuelAmmoTypeComponent.DisplayName;
			}
		}

		/// <summary>
		/// Gets the display name for the current language.
		/// </summary>
		public string GetDisplayName()
		{
			return ShipDuelAmmoTypeComponent.GetDisplayName();
		}

		/// <summary>
		/// Gets the display name for the current language and gender.
		/// </summary>
		/// <param name="gender">The gender.</param>
		public string GetDisplayName(Gender gender)
		{
			return ShipDuelAmmoTypeComponent.GetDisplayName(gender);
		}

		/// <summary>
		/// Gets the description property for the <see cref="ShipDuelAmmoTypeComponent"/> component.
		/// </summary>
		public int Description
		{
			get
			{
				return ShipDuelAmmoTypeComponent.Description;
			}
		}

		/// <summary>
		/// Gets the description for the current language.
		/// </summary>
		public string GetDescription()
		{
			return ShipDuelAmmoTypeComponent.GetDescription();
		}

		/// <summary>
		/// Gets the description for the current language and gender.
		/// </summary>
		/// <param name="gender">The gender.</param>
		public string GetDescription(Gender gender)
		{
			return ShipDuelAmmoTypeComponent.GetDescription(gender);
		}

		/// <summary>
		/// Gets the icon property for the <see cref="ShipDuelAmmoTypeComponent"/> component.
		/// </summary>
		public string Icon
		{
			get
			{
				return ShipDuelAmmoTypeComponent.Icon;
			}
		}

		/// <summary>
		/// Gets the isStandard property for the <see cref="ShipDuelAmmoTypeComponent"/> component.
		/// </summary>
		public bool IsStandard
		{
			get
			{
				return ShipDuelAmmoTypeComponent.IsStandard;
			}
		}

		/// <summary>
		/// Gets the uiOrder property for the <see cref="ShipDuelAmmoTypeComponent"/> component.
		/// </summary>
		public int UIOrder
		{
			get
			{
				return ShipDuelAmmoTypeComponent.UIOrder;
			}
		}

		/// <summary>
		/// Gets the damageTypes property for the <see cref="ShipDuelAmmoTypeComponent"/> component.
		/// </summary>
		public ShipDuelDamageTypeWeight[] DamageTypes
		{
			get
			{
				return ShipDuelAmmoTypeComponent.DamageTypes;
			}
		}

		/// <summary>
		/// Assigns the component links for this data object.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			ShipDuelAmmoTypeComponent = GetComponent(typeof(ShipDuelAmmoTypeComponent)) as ShipDuelAmmoTypeComponent;
			if (ShipDuelAmmoTypeComponent == null)
			{
				ShipDuelAmmoTypeComponent = Game.GameData.ShipDuelAmmoTypeComponent.Empty;
			}
		}
		#endregion

		#region IDisplayName
		public string GetName(Gender gender)
		{
			return GetDisplayName(gender);
		}
		#endregion

		/// <summary>
		/// Picks a random damage type for the ammo's dice roll using a weighted list.
		/// </summary>
		public ShipDuelDamageType GetRandomDamageType(ShipState targetShip)
		{
			return ShipDamageData.GetRandomDamageType(this.DamageTypes, targetShip);
		}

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
		#endregion

		#region IAbilityTooltipContent
		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			return GetDescription();
		}
		#endregion
	}
}
