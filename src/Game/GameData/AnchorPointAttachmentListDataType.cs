using Game.GameData;

namespace Game.GameData
{
	public class AnchorPointAttachmentListDataType : Onyx.GameDataObject
	{
		// DataTypeID defined in the model-editor in modeleditor/Data/_Game/game_code.json
		public const string DataTypeID = "2acdc4f4-3e74-45ac-b3cd-242160ebb17d";

		public const string BundleName = "editor";

		private static AnchorPointAttachmentListDataType s_empty;

		/// Access to the empty data object. This object contains the proper data and components, all set
		/// to component defaults. It can be used when expected data asset is not found/loaded.
		public static AnchorPointAttachmentListDataType Empty
		{
			get
			{
				if(s_empty == null)
				{
					s_empty = new AnchorPointAttachmentListDataType();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}
		public AnchorPointAttachmentListComponent AnchorPointAttachmentListComponent { get; private set; }



		public AnchorPointAttachmentItem[] AnchorPointAttachmentList
		{
			get
			{
				return AnchorPointAttachmentListComponent.AnchorPointAttachmentList;
			} 
		}

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			AnchorPointAttachmentListComponent = GetComponent(typeof(AnchorPointAttachmentListComponent)) as AnchorPointAttachmentListComponent;
			if (AnchorPointAttachmentListComponent == null)
			{
				AnchorPointAttachmentListComponent = Game.GameData.AnchorPointAttachmentListComponent.Empty;
			}
		}

	}
}
