/*
 * Game data for a ship attribute, read through a ShipAttributeComponent that AssignComponentLinks
 * links or replaces with its Empty. It implements IDisplayName and IIcon by forwarding to that
 * component. GetName returns the gender-specific display name. GetSpriteIcon turns the Icon path
 * into a sprite key inside the game-system icon atlas of the UI atlas manager.
 */
using System;
using Onyx;
using Game.UI;
using System.IO;

namespace Game.GameData
{
	public class ShipAttributeGameData : GameDataObject, IDisplayName, IIcon 
	{
		public const string DataTypeID = "df16fe69-dc08-48c5-8007-d2ff6774fb55";
		public const string BundleName = "global";

		private static ShipAttributeGameData s_empty;

		public ShipAttributeGameData() : base() { }

		public static ShipAttributeGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ShipAttributeGameData();
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}

		public ShipAttributeComponent ShipAttributeComponent { get; private set; }
		public ShipAttributeType Type
		{
			get
			{
				return ShipAttributeComponent.Type;
			}
		}
		/// <summary>
		/// An integer held on the component. It is separate from the text that GetDisplayName
		/// returns.
		/// </summary>
		public Int32 DisplayName
		{
			get
			{
				return ShipAttributeComponent.DisplayName;
			}
		}
		public String GetDisplayName()
		{
			return ShipAttributeComponent.GetDisplayName();
		}
		public String GetDisplayName(Gender gender)
		{
			return ShipAttributeComponent.GetDisplayName(gender);
		}
		public String Icon
		{
			get
			{
				return ShipAttributeComponent.Icon;
			}
		}

		/// <summary>
		/// Base linking runs first. A missing component becomes ShipAttributeComponent.Empty, so
		/// the forwarding members can still be called.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.ShipAttributeComponent = GetComponent(typeof(ShipAttributeComponent)) as ShipAttributeComponent;
			if (this.ShipAttributeComponent == null)
			{
				this.ShipAttributeComponent = Game.GameData.ShipAttributeComponent.Empty;
			}

		}
		/// <summary>
		/// Gives the same result as GetDisplayName(gender).
		/// </summary>
		public String GetName(Gender gender)
		{
			return GetDisplayName(gender);
		}
		/// <summary>
		/// Only the file name, without folder or extension, becomes the sprite name; for example,
		/// an Icon of "icons/ships/hull.png" gives "hull". UIAtlasManager.Instance must exist when
		/// this is called.
		/// </summary>
		public SpriteKey GetSpriteIcon()
		{
			return new SpriteKey(UIAtlasManager.Instance.GameSystemIcons, Path.GetFileNameWithoutExtension(Icon));
		}
	}
} // namespace Game.GameData
