/*
 * Exposes the faction hostility sets and captain overrides of the ship hostility data, read from a
 * component bound in AssignComponentLinks, with the empty component used when none is attached.
 */
using UnityEngine;
using Onyx;

namespace Game.GameData
{
	public class ShipHostilityManager : GameDataObject
	{
		public const string DataTypeID = "f29b6784-da0b-4337-a8ea-f2ac1522c357";
		public const string BundleName = "factions";

		//Cached Values-----------------------------------------------------------------------------
		private static ShipHostilityManager s_empty;
		public static ShipHostilityManager Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new ShipHostilityManager();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		private static ShipHostilityManager s_instance;
		/// <summary>
		/// The lookup repeats on each access until it returns a non-null object, which is then
		/// cached; Instance does not fall back to Empty.
		/// </summary>
		public static ShipHostilityManager Instance
		{
			get
			{
				if( s_instance == null )
				{
					s_instance = ResourceManager.GetFirstGameDataObject<ShipHostilityManager>();
				}
				return s_instance;
			}
		}
		public ShipHostilityManagerComponent ShipHostilityManagerComponent { get; private set; }
		public ShipHostilityFactionSet[] FactionHostilitySets { get { return ShipHostilityManagerComponent.FactionHostilitySets; } }
		public ShipHostilityCaptainOverride[] CaptainOverrides { get { return ShipHostilityManagerComponent.CaptainOverrides; } }

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			ShipHostilityManagerComponent = GetComponent( typeof( ShipHostilityManagerComponent ) ) as ShipHostilityManagerComponent;
			if( ShipHostilityManagerComponent == null )
			{
				ShipHostilityManagerComponent = Game.GameData.ShipHostilityManagerComponent.Empty;
			}
		}
	}
}
