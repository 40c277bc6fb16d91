using Game.GameData;

namespace Game.GameData
{
	public class AnimationEventSettingsGameData : Onyx.GameDataObject
	{
		// DataTypeID defined in the model-editor in modeleditor/Data/_Game/game_code.json
		public const string DataTypeID = "81bf031c-2535-4e32-866c-a3f3e6b3ab86";

		public const string BundleName = "editor";

		private static AnimationEventSettingsGameData s_empty;

		/// Access to the empty data object. This object contains the proper data and components, all set
		/// to component defaults. It can be used when expected data asset is not found/loaded.
		public static AnimationEventSettingsGameData Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new AnimationEventSettingsGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}


		private static AnimationEventSettingsGameData s_instance;
		/// Singleton shortcut
		public static AnimationEventSettingsGameData Instance
		{
			get 
			{
				if (s_instance == null)
				{
					s_instance =  ResourceManager.GetFirstGameDataObject<AnimationEventSettingsGameData>();
				}
				return s_instance;
			}
		}
		public AnimationEventSettingsComponent AnimationEventSettingsComponent { get; private set; }



		public AnimationEventProperties[] AnimationEventProperties
		{
			get
			{
				return AnimationEventSettingsComponent.AnimationEventProperties;
			} 
		}

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			AnimationEventSettingsComponent = GetComponent(typeof(AnimationEventSettingsComponent)) as AnimationEventSettingsComponent;
			if (AnimationEventSettingsComponent == null)
			{
				AnimationEventSettingsComponent = Game.GameData.AnimationEventSettingsComponent.Empty;
			}
		}

	}
}
