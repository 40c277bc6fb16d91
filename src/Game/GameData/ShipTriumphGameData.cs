/*
 * Holds a ship triumph definition whose display name, icon and prefab are read from its
 * ShipTriumphComponent, which AssignComponentLinks sets. The icon is drawn from the Ship atlas,
 * and the type offers no tooltip text.
 */
using Onyx;

using System.IO;

using UnityEngine;

namespace Game.GameData
{
	public class ShipTriumphGameData : GameDataObject, IAbilityTooltipContent, IDisplayName, IIcon
	{
		public const string DataTypeID = "c93af1e3-0aa0-4cde-adf7-fa59583728c1";
		public const string BundleName = "ships";

		private static ShipTriumphGameData s_empty = null;
		public static ShipTriumphGameData Empty
		{
			get
			{
				if (null == s_empty)
				{
					s_empty = new ShipTriumphGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// Null until AssignComponentLinks runs; reading DisplayName, Icon or Prefab before then
		/// throws.
		/// </summary>
		public ShipTriumphComponent ShipTriumphComponent { get; private set; }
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

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.ShipTriumphComponent = this.GetComponent(typeof(ShipTriumphComponent)) as ShipTriumphComponent;
			// When the object has no triumph component, the component type's Empty stands in.
			if (null == this.ShipTriumphComponent)
			{
				this.ShipTriumphComponent = GameData.ShipTriumphComponent.Empty;
			}
		}

		public string GetName(Gender gender)
		{
			return GetDisplayName(gender);
		}

		public SpriteKey GetSpriteIcon()
		{
			// Folder and extension are stripped from Icon to form the sprite name, so
			// "ui/triumph_a.png" gives "triumph_a".
			return new SpriteKey(Game.UI.AtlasType.Ship, Path.GetFileNameWithoutExtension(this.Icon));
		}

		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			// Triumphs supply no tooltip text, whatever the owner or mode.
			return string.Empty;
		}
	}
}
