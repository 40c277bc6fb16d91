using Game.GameData;

namespace Game.GameData
{
	public class AnimationStanceGameData : Onyx.GameDataObject
	{
		// DataTypeID defined in the model-editor in modeleditor/Data/_Game/game_code.json
		public const string DataTypeID = "d213c055-47e1-4388-96d1-0abb744afbb1";

		public const string BundleName = "items";

		private static AnimationStanceGameData s_empty;

		/// Access to the empty data object. This object contains the proper data and components, all set
		/// to component defaults. It can be used when expected data asset is not found/loaded.
		public static AnimationStanceGameData Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new AnimationStanceGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}
		public AnimationStanceComponent AnimationStanceComponent { get; private set; }



		/// Stores the AnimationIndexGenericID for this Stance
		public int Value
		{
			get
			{
				return AnimationStanceComponent.Value;
			} 
		}

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			AnimationStanceComponent = GetComponent(typeof(AnimationStanceComponent)) as AnimationStanceComponent;
			if (AnimationStanceComponent == null)
			{
				AnimationStanceComponent = Game.GameData.AnimationStanceComponent.Empty;
			}
		}

	}
}
