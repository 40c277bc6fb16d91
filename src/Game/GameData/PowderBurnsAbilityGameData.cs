using System;

namespace Game.GameData
{
	public class PowderBurnsAbilityGameData : GenericAbilityGameData
	{
		// This is used by the test framework to automatically find objects that are abstract,
		// so if you rename this you also need to update the SDTests.
		public const string DataTypeID = "768dd8bc-5ed4-401a-8123-293b3ef8bbb6";

		// This is the name of the bundle in which the asset will be placed.
		public const string BundleName = "abilities";

		private static PowderBurnsAbilityGameData s_empty;
		public static PowderBurnsAbilityGameData Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new PowderBurnsAbilityGameData();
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
		public PowderBurnsAbilityComponent PowderBurnsAbilityComponent { get; private set; }
		
		// If you define various properties here (that are accessed repeatedly),
		// they will be added to the datareference class so they can be accessed direcly rather than using Data.XXXX.
		public AttackBaseGameData AttackPistol { get { return PowderBurnsAbilityComponent.AttackPistol; } }
		public Guid AttackPistolID { get { return PowderBurnsAbilityComponent.AttackPistolID; } }
		public AttackBaseGameData AttackArquebus { get { return PowderBurnsAbilityComponent.AttackArquebus; } }
		public Guid AttackArquebusID { get { return PowderBurnsAbilityComponent.AttackArquebusID; } }
		public AttackBaseGameData AttackBlunderbuss { get { return PowderBurnsAbilityComponent.AttackBlunderbuss; } }
		public Guid AttackBlunderbussID { get { return PowderBurnsAbilityComponent.AttackBlunderbussID; } }
		public float PistolEffectDuration { get { return PowderBurnsAbilityComponent.PistolEffectDuration; } }
		public float ArquebusEffectDuration { get { return PowderBurnsAbilityComponent.ArquebusEffectDuration; } }
		public float BlunderbussEffectDuration { get { return PowderBurnsAbilityComponent.BlunderbussEffectDuration; } }

		
		// Override AssignComponentLinks() and manually assign the component references declared above here.
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			PowderBurnsAbilityComponent = GetComponent(typeof(PowderBurnsAbilityComponent)) as PowderBurnsAbilityComponent;
			if ( PowderBurnsAbilityComponent == null ) { PowderBurnsAbilityComponent = PowderBurnsAbilityComponent.Empty; }

		}
	}
}
