using System;

namespace Game.GameData
{
	public class ProgressionTableManagerGameData : Onyx.GameDataObject
	{
		// This is used by the test framework to automatically find objects that are abstract,
		// so if you rename this you also need to update the SDTests.
		public const string DataTypeID = "f3032045-03f1-4059-af71-202d511b1e46";

		// This is the name of the bundle in which the asset will be placed.
		public const string BundleName = "global";

		// Singleton Data Objects ----------------------------------
		// A singleton_data_object should always make sure that only one instance of 
		// this data object is created. That way, there is not a ton of duplicated data
		// object references throughout the game's memory. References to this object are stored by the
		// ResourceManager, and can be accessed by using the static Instance public member.

		private static ProgressionTableManagerGameData s_empty;
		public static ProgressionTableManagerGameData Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new ProgressionTableManagerGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		private static ProgressionTableManagerGameData s_instance;
		public static ProgressionTableManagerGameData Instance
		{
			get
			{
				if( s_instance == null )
				{
					s_instance = ResourceManager.GetFirstGameDataObject<ProgressionTableManagerGameData>();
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
		public ProgressionTableManagerComponent ProgressionTableManagerComponent { get; private set; }
		
		// If you define various properties here (that are accessed repeatedly),
		// they will be added to the datareference class so they can be accessed direcly rather than using Data.XXXX.
		public ClassProgressionTableGameData RacialProgressionTable { get { return ProgressionTableManagerComponent.RacialProgressionTable; } }
		public Guid RacialProgressionTableID { get { return ProgressionTableManagerComponent.RacialProgressionTableID; } }
		public ClassProgressionTableGameData ProficienciesProgressionTable { get { return ProgressionTableManagerComponent.ProficienciesProgressionTable; } }
		public Guid ProficienciesProgressionTableID { get { return ProgressionTableManagerComponent.ProficienciesProgressionTableID; } }
		public ClassProgressionTable[] ClassTables { get { return ProgressionTableManagerComponent.ClassTables; } }
		public Int32 CharacterCreationAttributePoints { get { return ProgressionTableManagerComponent.CharacterCreationAttributePoints; } }
		public Int32 CharacterCreationMaxAttributeGulf { get { return ProgressionTableManagerComponent.CharacterCreationMaxAttributeGulf; } }
		public Int32 CharacterCreationAttributeMinimum { get { return ProgressionTableManagerComponent.CharacterCreationAttributeMinimum; } }
		public Int32 CharacterCreationAttributeMaximum { get { return ProgressionTableManagerComponent.CharacterCreationAttributeMaximum; } }
		public Int32 CharacterCreationBaseStat { get { return ProgressionTableManagerComponent.CharacterCreationBaseStat; } }

		
		// Override AssignComponentLinks() and manually assign the component references declared above here.
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			ProgressionTableManagerComponent = GetComponent(typeof(ProgressionTableManagerComponent)) as ProgressionTableManagerComponent;
			if ( ProgressionTableManagerComponent == null ) { ProgressionTableManagerComponent = ProgressionTableManagerComponent.Empty; }

		}

		public ClassProgressionTableGameData GetClassProgressionTable(CharacterClassGameData characterClass)
		{
			foreach ( ClassProgressionTable classTable in ClassTables )
			{
				if ( classTable.CharacterClass == characterClass )
					return classTable.Table;
			}
		
			return ClassProgressionTableGameData.Empty;		
		}
	}
}
