/*
 * Holds a ship trophy definition whose display name and icon come from its ShipTrophyComponent.
 * AssignComponentLinks sets that component and uses the component type's Empty when it is absent.
 * The icon is taken from the Ship atlas using just the file name, and no tooltip text is supplied.
 */
using Onyx;

using System.IO;

using UnityEngine;

namespace Game.GameData
{
	public class ShipTrophyGameData : GameDataObject, IAbilityTooltipContent, IDisplayName, IIcon
	{
		public const string DataTypeID = "f24dc32d-4e72-4374-9717-c30f9d5bc503";
		public const string BundleName = "ships";

		private static ShipTrophyGameData s_empty = null;
		public static ShipTrophyGameData Empty
		{
			get
			{
				if (null == s_empty)
				{
					s_empty = new ShipTrophyGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// Null until AssignComponentLinks runs, so the forwarding properties throw if read
		/// earlier.
		/// </summary>
		public ShipTrophyComponent ShipTrophyComponent { get; private set; }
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

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.ShipTrophyComponent = this.GetComponent(typeof(ShipTrophyComponent)) as ShipTrophyComponent;
			if (null == this.ShipTrophyComponent)
			{
				this.ShipTrophyComponent = GameData.ShipTrophyComponent.Empty;
			}
		}

		public string GetName(Gender gender)
		{
			return GetDisplayName(gender);
		}

		public SpriteKey GetSpriteIcon()
		{
			// For an Icon of "art/trophy_b.png" the sprite name is "trophy_b".
			return new SpriteKey(Game.UI.AtlasType.Ship, Path.GetFileNameWithoutExtension(this.Icon));
		}

		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			// Trophies have no tooltip content for any owner or mode.
			return string.Empty;
		}
	}
}
