namespace Game.GameData
{
	public class ProgressionUnlockableGameData : Onyx.GameDataObject
	{
		// This is used by the test framework to automatically find objects that are abstract,
		// so if you rename this you also need to update the SDTests.
		public const string DataTypeID = "bf97c0f4-15e6-4e2d-bdd8-cf1e213f2d00";

		// This is the name of the bundle in which the asset will be placed.
		public const string BundleName = "abilities";

		private static ProgressionUnlockableGameData s_empty;
		public static ProgressionUnlockableGameData Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new ProgressionUnlockableGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}
		
		// To add a component to a data object, you only need to expose it here, make sure that
		// this object's type is in a group that is derived from one of the TypeGroups in
		// SDTests.cs, and call GetComponent<>() in this object's AssignComponentLinks() method at
		// the bottom of this class so that the component reference and its proprties are initialized.
		// Additionally, don't forget to call GetDataReferences<>() in the equivalent ReferenceClass
		// so that this component's properties are accessible outside of the object.
		public ProgressionUnlockableComponent ProgressionUnlockableComponent { get; private set; }

		
		// Override AssignComponentLinks() and manually assign the component references declared above here.
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			ProgressionUnlockableComponent = GetComponent(typeof(ProgressionUnlockableComponent)) as ProgressionUnlockableComponent;
			if ( ProgressionUnlockableComponent == null ) { ProgressionUnlockableComponent = ProgressionUnlockableComponent.Empty; }

		}
	}
}
