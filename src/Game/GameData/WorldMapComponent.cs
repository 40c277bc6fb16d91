/*
 * A world map: the scene that shows it, its total bounds and the area map zoom stages.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class WorldMapComponent : GameDataComponent
	{
		private static WorldMapComponent s_empty;
		public static WorldMapComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new WorldMapComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		/// <summary>
		/// Has no initializer, so it stays null when the JSON omits SceneName.
		/// </summary>
		public string SceneName { get; private set; }
		/// <summary>
		/// Start as an empty rectangle and an empty stage array, so a component without them in its
		/// JSON still returns non-null values.
		/// </summary>
		public RectData TotalBounds { get; private set; } = new RectData();
		public WorldMapSizeStep[] AreaMapStages { get; private set; } = new WorldMapSizeStep[0];

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("SceneName"))
						SceneName = jsonReader.ReadAsString();
					else if (propertyName.Equals("TotalBounds"))
						Parse(jsonReader, TotalBounds);
					else if (propertyName.Equals("AreaMapStages"))
						AreaMapStages = ParseArray<WorldMapSizeStep>(jsonReader);
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
