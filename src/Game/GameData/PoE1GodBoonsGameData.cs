namespace Game.GameData
{
	public class PoE1GodBoonsGameData : Onyx.GameDataObject
	{
		// This is used by the test framework to automatically find objects that are abstract,
		// so if you rename this you also need to update the SDTests.
		public const string DataTypeID = "7bd3d154-90a6-4d97-b71b-8a08bc7b9068";

		// This is the name of the bundle in which the asset will be placed.
		public const string BundleName = "global";

		// Singleton Data Objects ----------------------------------
		// A singleton_data_object should always make sure that only one instance of 
		// this data object is created. That way, there is not a ton of duplicated data
		// object references throughout the game's memory. References to this object are stored by the
		// ResourceManager, and can be accessed by using the static Instance public member.

		private static PoE1GodBoonsGameData s_empty;
		public static PoE1GodBoonsGameData Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new PoE1GodBoonsGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		private static PoE1GodBoonsGameData s_instance;
		public static PoE1GodBoonsGameData Instance
		{
			get
			{
				if( s_instance == null )
				{
					s_instance = ResourceManager.GetFirstGameDataObject<PoE1GodBoonsGameData>();
				}
				return s_instance;
			}
		}
		
		// To add a component to a data object, you only need to expose it here, make sure that
		// this object's type is in a group that is derived from one of the TypeGroups in
		// SDTests.cs, and call GetComponent<>() in this object's AssignComponentLinks() method at
		// the bottom of this class so that the component reference and its proprties are initialized.
		// Additionally, don't forget to call GetDataReferences<>() in the equivalent ReferenceClass
		// so that this component's properties are accessible outside of the object.
		public PoE1GodBoonsComponent PoE1GodBoonsComponent { get; private set; }
		
		// If you define various properties here (that are accessed repeatedly),
		// they will be added to the datareference class so they can be accessed direcly rather than using Data.XXXX.
		public PoE1GodBoonStructure[] Boons { get { return PoE1GodBoonsComponent.Boons; } }

		
		// Override AssignComponentLinks() and manually assign the component references declared above here.
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			PoE1GodBoonsComponent = GetComponent(typeof(PoE1GodBoonsComponent)) as PoE1GodBoonsComponent;
			if ( PoE1GodBoonsComponent == null ) { PoE1GodBoonsComponent = PoE1GodBoonsComponent.Empty; }

		}
	}
}
