/*
 * Describes a crew job slot: its job type, how many crew it takes, and which crew members fill it
 * by default. Parse stores the defaults as a GUID list. UpdateReferences turns that list into
 * DefaultCrew with one entry per GUID, in the same order, so indices match between the two lists.
 * InitEmptyComponent leaves an empty crew list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Onyx;
namespace Game.GameData
{
	public class ShipCrewJobCount : GameDataStructure
	{
		public ShipCrewJobType JobType
		{
			get;
			private set;
		}

		public int Count
		{
			get;
			private set;
		}

		public List<ShipCrewMemberData> DefaultCrew
		{
			get;
			private set;
		}

		public List<Guid> DefaultCrewIDs
		{
			get;
			private set;
		}

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			// The list is rebuilt on every call, so repeated calls do not add duplicates; when
			// DefaultCrewIDs is null the list stays empty.
			DefaultCrew = new List<ShipCrewMemberData>();
			if (DefaultCrewIDs != null)
			{
				for (int i = 0; i < DefaultCrewIDs.Count; i++)
				{
					// Empty GUIDs and failed lookups both add ShipCrewMemberData.Empty instead of
					// being skipped, which keeps the counts equal; IDs [a, Empty, b] give [A,
					// Empty, B] when a and b resolve.
					if (DefaultCrewIDs[i] != Guid.Empty)
					{
						ShipCrewMemberData shipCrewMemberData = gameDataManager.GetGameDataObject(DefaultCrewIDs[i]) as ShipCrewMemberData;
						if (shipCrewMemberData != null)
						{
							DefaultCrew.Add(shipCrewMemberData);
						}
						else
						{
							DefaultCrew.Add(ShipCrewMemberData.Empty);
						}
					}
					else
					{
						DefaultCrew.Add(ShipCrewMemberData.Empty);
					}
				}
			}
		}

		protected override void InitEmptyComponent()
		{
			DefaultCrew = new List<ShipCrewMemberData>();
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
						JobType = (ShipCrewJobType)Enum.Parse(typeof(ShipCrewJobType), jsonReader.ReadAsString());
						continue;
					}
					if (value.Equals("Count"))
					{
						Count = jsonReader.ReadAsInt32().Value;
						continue;
					}
					if (value.Equals("DefaultCrewIDs"))
					{
						DefaultCrewIDs = GameDataObject.ParseGuidArray(jsonReader);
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
