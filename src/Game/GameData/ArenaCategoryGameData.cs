using System;
using System.Collections.Generic;
using Game.GameData;

namespace Game.GameData
{
	public class ArenaCategoryGameData : Onyx.GameDataObject, ITreeListContentWithChildren, IComparable<ArenaCategoryGameData>
	{
		// DataTypeID defined in the model-editor in modeleditor/Data/_Game/game_code.json
		public const string DataTypeID = "44b3022c-5bfd-492f-aa71-f48ad2076c3e";

		public const string BundleName = "worldmap";

		private static ArenaCategoryGameData s_empty;

		/// Access to the empty data object. This object contains the proper data and components, all set
		/// to component defaults. It can be used when expected data asset is not found/loaded.
		public static ArenaCategoryGameData Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new ArenaCategoryGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}
		public ArenaCategoryComponent ArenaCategoryComponent { get; private set; }



		/// The GuiStringTable ID for the display name for this category
		public int DisplayName
		{
			get
			{
				return ArenaCategoryComponent.DisplayName;
			} 
		}
		public string GetDisplayName()
		{
			return ArenaCategoryComponent.GetDisplayName();
		}
		public string GetDisplayName(Gender gender)
		{
			return ArenaCategoryComponent.GetDisplayName(gender);
		}

		/// The GuiStringTable ID for the description of this category
		public int Description
		{
			get
			{
				return ArenaCategoryComponent.Description;
			} 
		}
		public string GetDescription()
		{
			return ArenaCategoryComponent.GetDescription();
		}
		public string GetDescription(Gender gender)
		{
			return ArenaCategoryComponent.GetDescription(gender);
		}

		/// Categories are sorted in descending order via this variable
		public int Priority
		{
			get
			{
				return ArenaCategoryComponent.Priority;
			} 
		}

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			ArenaCategoryComponent = GetComponent(typeof(ArenaCategoryComponent)) as ArenaCategoryComponent;
			if (ArenaCategoryComponent == null)
			{
				ArenaCategoryComponent = Game.GameData.ArenaCategoryComponent.Empty;
			}
		}

		public void LoadEncounters(List<WorldMapEncounterGameData> list)
		{
			encounters = list;
		}

		public string GetTreeListDisplayName()
		{
			return GetDisplayName();
		}

		public void LoadTreeListChildren(Game.UI.UITreeListItem intoItem)
		{
			for (int i = 0; i < encounters.Count; i ++)
			{
				intoItem.AddChild(encounters[i]);
			}
		}

		private List<WorldMapEncounterGameData> encounters;

		public int CompareTo(ArenaCategoryGameData other)
		{
			if (ArenaCategoryComponent.Priority == other.ArenaCategoryComponent.Priority)
			{
				return DisplayName.CompareTo(other.DisplayName);
			}
			return other.ArenaCategoryComponent.Priority.CompareTo(ArenaCategoryComponent.Priority);
		}

	}
}
