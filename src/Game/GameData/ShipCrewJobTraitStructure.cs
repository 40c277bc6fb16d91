/*
 * Pairs a crew job type with a crew trait. Parse reads the job type and the trait GUID.
 * UpdateReferences resolves the GUID to a ShipCrewTraitGameData and falls back to
 * ShipCrewTraitGameData.Empty, so CrewTrait is not null after either UpdateReferences or
 * InitEmptyComponent.
 */
using System;
using Newtonsoft.Json;
using Onyx;
namespace Game.GameData
{
	public class ShipCrewJobTraitStructure : GameDataStructure
	{
		public ShipCrewJobType JobType
		{
			get;
			private set;
		}

		public ShipCrewTraitGameData CrewTrait
		{
			get;
			private set;
		}

		public Guid CrewTraitID
		{
			get;
			private set;
		}

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			CrewTrait = gameDataManager.GetGameDataObject(CrewTraitID) as ShipCrewTraitGameData;
			if (CrewTrait == null)
			{
				CrewTrait = ShipCrewTraitGameData.Empty;
			}
		}

		protected override void InitEmptyComponent()
		{
			CrewTrait = ShipCrewTraitGameData.Empty;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string value = jsonReader.Value as string;
					if (value.Equals("JobType"))
					{
						// Enum.Parse needs the JSON text to name a ShipCrewJobType member and
						// throws on any other text.
						JobType = (ShipCrewJobType)Enum.Parse(typeof(ShipCrewJobType), jsonReader.ReadAsString());
						continue;
					}
					if (value.Equals("CrewTraitID"))
					{
						CrewTraitID = new Guid(jsonReader.ReadAsString());
						continue;
					}
				}
				if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
