using System.Collections.Generic;
using Game.GameData;

namespace Game.GameData
{
	public class ArenaEncounterManager : Onyx.GameDataObject
	{
		// DataTypeID defined in the model-editor in modeleditor/Data/_Game/game_code.json
		public const string DataTypeID = "c8256a15-2aaf-43ac-8e3f-4463a8382ba0";

		public const string BundleName = "worldmap";

		private static ArenaEncounterManager s_empty;

		/// Access to the empty data object. This object contains the proper data and components, all set
		/// to component defaults. It can be used when expected data asset is not found/loaded.
		public static ArenaEncounterManager Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new ArenaEncounterManager();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}


		private static ArenaEncounterManager s_instance;
		/// Singleton shortcut
		public static ArenaEncounterManager Instance
		{
			get 
			{
				if (s_instance == null)
				{
					s_instance =  ResourceManager.GetFirstGameDataObject<ArenaEncounterManager>();
				}
				return s_instance;
			}
		}
		public ArenaEncounterManagerComponent ArenaEncounterManagerComponent { get; private set; }



		/// A cached list of all data instances of WorldMapEncounter; created at database load as
		/// this is used in a UI/level up screen where GameData.GetAllData is more expensive.
		public List<WorldMapEncounterGameData> ArenaEncounterList
		{
			get
			{
				return ArenaEncounterManagerComponent.ArenaEncounterList;
			} 
		}

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			ArenaEncounterManagerComponent = GetComponent(typeof(ArenaEncounterManagerComponent)) as ArenaEncounterManagerComponent;
			if (ArenaEncounterManagerComponent == null)
			{
				ArenaEncounterManagerComponent = Game.GameData.ArenaEncounterManagerComponent.Empty;
			}
		}

	}
}
