/*
 * Reads one ambient music track entry from JSON: a static track name, the ID of a dynamic track
 * and a condition. UpdateReferences then turns that ID into the dynamic track data, so Parse must
 * run first for the lookup to use the stored ID. After either UpdateReferences or
 * InitEmptyComponent, DynamicTrack holds an object rather than null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using OEIFormats.FlowCharts;
using System;

namespace Game.GameData
{
	public class AmbientMusicTrackItem : GameDataStructure
	{
		public string StaticTrack { get; private set; }
		public DynamicAmbientMusicGameData DynamicTrack { get; private set; }
		public Guid DynamicTrackID { get; private set; }
		public ConditionalExpression TrackCondition { get; private set; }

		public AmbientMusicTrackItem()
		{
		}

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			DynamicTrack = gameDataManager.GetGameDataObject(DynamicTrackID) as DynamicAmbientMusicGameData;

			// A lookup that finds nothing of this type yields null through the as cast, and the
			// Empty instance then stands in so callers need no null check.
			if (DynamicTrack == null)
			{
				DynamicTrack = DynamicAmbientMusicGameData.Empty;
			}
		}

		protected override void InitEmptyComponent()
		{
			DynamicTrack = DynamicAmbientMusicGameData.Empty;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("StaticTrack"))
					{
						StaticTrack = jsonReader.ReadAsString();
					}
					else if (key.Equals("DynamicTrackID"))
					{
						DynamicTrackID = new Guid(jsonReader.ReadAsString());
					}
					else if (key.Equals("TrackCondition"))
					{
						TrackCondition = GameDataObject.ParseConditional(jsonReader);
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
