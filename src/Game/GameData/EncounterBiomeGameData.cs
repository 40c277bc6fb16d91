/*
 * Represents an encounter biome record from the "worldmap" bundle whose only forwarded value is
 * its list of maps, read from an attached EncounterBiomeComponent.
 */
using Onyx;
using System.Collections.Generic;

namespace Game.GameData
{
	public class EncounterBiomeGameData : GameDataObject
	{
		public new const string DataTypeID = "3ed9cd92-50d1-4042-897a-712e8ebbbd75";

		public new const string BundleName = "worldmap";

		private static EncounterBiomeGameData s_empty;

		public new static EncounterBiomeGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new EncounterBiomeGameData();
					s_empty.InitEmptyGameDataObject();
				}
				return s_empty;
			}
		}

		public EncounterBiomeComponent EncounterBiomeComponent
		{
			get;
			private set;
		}

		public List<MapGameData> Maps => EncounterBiomeComponent.Maps;

		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			// Until this runs the component is null and Maps would throw; after it runs, a missing
			// component is replaced by EncounterBiomeComponent.Empty.
			EncounterBiomeComponent = (GetComponent(typeof(EncounterBiomeComponent)) as EncounterBiomeComponent);
			if (EncounterBiomeComponent == null)
			{
				EncounterBiomeComponent = Game.GameData.EncounterBiomeComponent.Empty;
			}
		}
	}
}
