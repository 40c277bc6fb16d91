/*
 * Holds a disposition record from the "factions" bundle, forwarded from a DispositionComponent:
 * string IDs for the display name and description, a list of rank values, and two icon paths. It
 * turns the icon paths into sprite keys in the game-system icon atlas and supplies no tooltip
 * text. A serializable reference resolves an ID to this data once, caches it, and forwards the
 * same members along with the gendered name and description lookups.
 */
using Onyx;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Game.GameData
{
	public class DispositionGameData : GameDataObject, IDisplayName, IIcon, IAbilityTooltipContent
	{
		public new const string DataTypeID = "29083072-1d46-41ca-bff8-57857846fe81";

		public new const string BundleName = "factions";

		private static DispositionGameData s_empty;

		public new static DispositionGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new DispositionGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public DispositionComponent DispositionComponent
		{
			get;
			private set;
		}

		public int DisplayName => DispositionComponent.DisplayName;

		public int Description => DispositionComponent.Description;

		public List<int> Ranks => DispositionComponent.Ranks;

		public string Icon => DispositionComponent.Icon;

		public string CircularIcon => DispositionComponent.CircularIcon;

		public string GetDisplayName()
		{
			return DispositionComponent.GetDisplayName();
		}

		public string GetDisplayName(Gender gender)
		{
			return DispositionComponent.GetDisplayName(gender);
		}

		public string GetDescription()
		{
			return DispositionComponent.GetDescription();
		}

		public string GetDescription(Gender gender)
		{
			return DispositionComponent.GetDescription(gender);
		}

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			// Falls back to the Empty component so that Icon, Ranks and the text getters have an
			// object to read. Before this call they would throw on the null component.
			DispositionComponent = (GetComponent(typeof(DispositionComponent)) as DispositionComponent);
			if (DispositionComponent == null)
			{
				DispositionComponent = Game.GameData.DispositionComponent.Empty;
			}
		}

		/// <summary>
		/// Returns the same string as GetDisplayName(gender).
		/// </summary>
		public string GetName(Gender gender)
		{
			return GetDisplayName(gender);
		}

		public SpriteKey GetSpriteIcon()
		{
			// The atlas key is the file name without its folder or extension, so an Icon of
			// "Icons/brave.png" becomes "brave". A null Icon gives a null name.
			return new SpriteKey(SingletonBehavior<Game.UI.UIAtlasManager>.Instance.GameSystemIcons, Path.GetFileNameWithoutExtension(Icon));
		}

		/// <summary>
		/// Same lookup as GetSpriteIcon in the same atlas, but built from CircularIcon.
		/// </summary>
		public SpriteKey GetCircularSpriteIcon()
		{
			return new SpriteKey(SingletonBehavior<Game.UI.UIAtlasManager>.Instance.GameSystemIcons, Path.GetFileNameWithoutExtension(CircularIcon));
		}

		public string GetTooltipContent(GameObject owner, bool advancedMode)
		{
			// Returns an empty string whatever the owner or advancedMode, so a disposition adds no
			// tooltip text.
			return string.Empty;
		}
	}
	[Serializable]
	public class DispositionGameDataReference : GameDataReference
	{
		private DispositionGameData m_data = null;

		private static Guid[] s_dataTypeIDs = new Guid[1]
		{
			new Guid("29083072-1d46-41ca-bff8-57857846fe81")
		};

		public DispositionGameData Data
		{
			get
			{
				if (m_data != null)
				{
					return m_data;
				}
				// On a cache miss, AssignReference runs and always leaves m_data non-null, falling
				// back to DispositionGameData.Empty.
				AssignReference();
				return m_data;
			}
		}

		public DispositionComponent DispositionComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.DispositionComponent;
				}
				AssignReference();
				return m_data.DispositionComponent;
			}
		}

		public int DisplayName => DispositionComponent.DisplayName;

		public int Description => DispositionComponent.Description;

		public List<int> Ranks => DispositionComponent.Ranks;

		public string Icon => DispositionComponent.Icon;

		public string CircularIcon => DispositionComponent.CircularIcon;

		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		public override void AssignReference()
		{
			base.AssignReference();
			m_data = (ResourceManager.GetGameDataObject(ID) as DispositionGameData);
			if (m_data == null)
			{
				m_data = DispositionGameData.Empty;
				// In play mode a failed lookup also clears ID to Guid.Empty. Because m_data now
				// holds Empty, later reads reuse it without another lookup.
				if (UnityEngine.Application.isPlaying)
				{
					ID = Guid.Empty;
				}
			}
		}

		public string GetDisplayName()
		{
			return DispositionComponent.GetDisplayName();
		}

		public string GetDisplayName(Gender gender)
		{
			return DispositionComponent.GetDisplayName(gender);
		}

		public string GetDescription()
		{
			return DispositionComponent.GetDescription();
		}

		public string GetDescription(Gender gender)
		{
			return DispositionComponent.GetDescription(gender);
		}
	}
}
