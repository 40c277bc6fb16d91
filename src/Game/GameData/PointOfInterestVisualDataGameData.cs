using System;

namespace Game.GameData
{
	public class PointOfInterestVisualDataGameData : Onyx.GameDataObject
	{
		// This is used by the test framework to automatically find objects that are abstract,
		// so if you rename this you also need to update the SDTests.
		public const string DataTypeID = "5fa0df95-f06a-4dfc-aaf8-eb23512fd436";

		// This is the name of the bundle in which the asset will be placed.
		public const string BundleName = "gui";

		private static PointOfInterestVisualDataGameData s_empty;
		public static PointOfInterestVisualDataGameData Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new PointOfInterestVisualDataGameData();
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
		public PointOfInterestVisualDataComponent PointOfInterestVisualDataComponent { get; private set; }
		
		// If you define various properties here (that are accessed repeatedly),
		// they will be added to the datareference class so they can be accessed direcly rather than using Data.XXXX.
		public PointOfInterestType Type { get { return PointOfInterestVisualDataComponent.Type; } }
		public string Icon { get { return PointOfInterestVisualDataComponent.Icon; } }
		public string VisitedIcon { get { return PointOfInterestVisualDataComponent.VisitedIcon; } }
		public string XPIcon { get { return PointOfInterestVisualDataComponent.XPIcon; } }
		public string Arrow { get { return PointOfInterestVisualDataComponent.Arrow; } }
		public bool AlwaysShowText { get { return PointOfInterestVisualDataComponent.AlwaysShowText; } }
		public bool UseFriendlyColorForIcon { get { return PointOfInterestVisualDataComponent.UseFriendlyColorForIcon; } }

		
		// Override AssignComponentLinks() and manually assign the component references declared above here.
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			PointOfInterestVisualDataComponent = GetComponent(typeof(PointOfInterestVisualDataComponent)) as PointOfInterestVisualDataComponent;
			if ( PointOfInterestVisualDataComponent == null ) { PointOfInterestVisualDataComponent = PointOfInterestVisualDataComponent.Empty; }

		}
	}
}
