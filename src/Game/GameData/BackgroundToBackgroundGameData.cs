/*
 * Maps a Background enum value to background game data: Parse stores the value and the data's ID,
 * and UpdateReferences later turns the ID into the object. Both UpdateReferences and
 * InitEmptyComponent leave the reference non-null, using the Empty instance where the lookup finds
 * nothing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;

namespace Game.GameData
{
	public class BackgroundToBackgroundGameData : GameDataStructure
	{
		public BackgroundToBackgroundGameData()
		{
		}

		public Background Background { get; private set; }
		public BackgroundGameData BackgroundGameData { get; private set; }
		public Guid BackgroundGameDataID { get; private set; }

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			this.BackgroundGameData = gameDataManager.GetGameDataObject(BackgroundGameDataID) as BackgroundGameData;
			if (this.BackgroundGameData == null)
			{
				this.BackgroundGameData = BackgroundGameData.Empty;
			}
		}

		protected override void InitEmptyComponent()
		{
			this.BackgroundGameData = BackgroundGameData.Empty;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("Background"))
					{
						this.Background = (Background)Enum.Parse(typeof(Background), jsonReader.ReadAsString());
					}
					else if (key.Equals("BackgroundGameDataID"))
					{
						// new Guid throws when the text is null or not a valid GUID.
						BackgroundGameDataID = new Guid(jsonReader.ReadAsString());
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
