using System;

namespace Game.GameData
{
	public class PriestSubClassGameData : CharacterSubClassGameData
	{
		// This is used by the test framework to automatically find objects that are abstract,
		// so if you rename this you also need to update the SDTests.
		public const string DataTypeID = "2c30b6bb-e1e0-4e54-a795-dacc32551731";

		// This is the name of the bundle in which the asset will be placed.
		public const string BundleName = "characters";

		private static PriestSubClassGameData s_empty;
		public static PriestSubClassGameData Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new PriestSubClassGameData();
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
		public PriestSubClassComponent PriestSubClassComponent { get; private set; }
		
		// If you define various properties here (that are accessed repeatedly),
		// they will be added to the datareference class so they can be accessed direcly rather than using Data.XXXX.
		public DeityGameData Deity { get { return PriestSubClassComponent.Deity; } }
		public Guid DeityID { get { return PriestSubClassComponent.DeityID; } }

		
		// Override AssignComponentLinks() and manually assign the component references declared above here.
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			PriestSubClassComponent = GetComponent(typeof(PriestSubClassComponent)) as PriestSubClassComponent;
			if ( PriestSubClassComponent == null ) { PriestSubClassComponent = PriestSubClassComponent.Empty; }

		}
	}
}
