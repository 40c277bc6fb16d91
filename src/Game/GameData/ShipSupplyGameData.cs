/*
 * Wraps a ship supply data object whose name, type, icon and glossary fields all come from its
 * ShipSupplyComponent. AssignComponentLinks must run before those properties are read, because it
 * is what sets the component; when the object has none, the component type's Empty is used
 * instead. The icon, name and tooltip interface methods build on the same properties, and tooltips
 * come from the glossary entry.
 */
using System;
using Onyx;

using System.IO;

using UnityEngine;

namespace Game.GameData
{
	public class ShipSupplyGameData : GameDataObject, IIcon, IDisplayName, IAbilityTooltipContent, IHasGlossaryEntry
	{
		public const string DataTypeID = "acd92535-4402-48a0-b698-801468c4e7cd";
		public const string BundleName = "ships";

		/// <summary>
		/// Created on first access to Empty and then shared by every caller, including references
		/// whose lookup fails.
		/// </summary>
		private static ShipSupplyGameData s_empty = null;
		public static ShipSupplyGameData Empty
		{
			get
			{
				if (null == s_empty)
				{
					s_empty = new ShipSupplyGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public ShipSupplyComponent ShipSupplyComponent { get; private set; }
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

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			this.ShipSupplyComponent = this.GetComponent(typeof(ShipSupplyComponent)) as ShipSupplyComponent;
			// The forwarding properties dereference the component without checks, so a missing
			// component is replaced rather than left null.
			if (null == this.ShipSupplyComponent)
			{
				this.ShipSupplyComponent = GameData.ShipSupplyComponent.Empty;
			}
		}

		public GlossaryEntryGameData GetGlossaryEntry()
		{
			return GlossaryEntry;
		}

		public string GetName(Gender gender)
		{
			return this.GetDisplayName(gender);
		}

		public SpriteKey GetSpriteIcon()
		{
			// Only the file name without folder or extension is used as the sprite key, so an Icon
			// of "Icons/water.png" becomes "water" in the game system icon atlas.
			return new SpriteKey(Game.UI.UIAtlasManager.Instance.GameSystemIcons, Path.GetFileNameWithoutExtension(this.Icon));
		}

		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			// Tooltip text is whatever the linked glossary entry produces for this owner and mode.
			return GlossaryEntry.GetTooltipContent(owner, advancedMode);
		}
	}
}
