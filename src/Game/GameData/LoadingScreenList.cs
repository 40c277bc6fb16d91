/*
 * Holds two arrays read from one JSON object: the loading screen groups and the loading screen
 * images. The shared array helper parses each one, and neither is resolved any further here. Empty
 * is a lazily created shared instance.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using System;
using Onyx;

namespace Game.GameData
{
	public class LoadingScreenList : GameDataComponent
	{
		private static LoadingScreenList s_empty;
		public static LoadingScreenList Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new LoadingScreenList();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		public LoadingScreensGroup[] LoadingScreenGroups { get; set; }
		public LoadingScreenImage[] LoadingScreenImages { get; set; }
		/// <summary>
		/// The two properties may appear in either order. Parsing ends at the first EndObject
		/// token, and an array that is absent keeps its prior value.
		/// </summary>
		public override void Parse (JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("LoadingScreenGroups"))
					{
						LoadingScreenGroups = GameDataObject.ParseArray<LoadingScreensGroup>(jsonReader);
					}
					else if (propertyName.Equals("LoadingScreenImages"))
					{
						LoadingScreenImages = GameDataObject.ParseArray<LoadingScreenImage>(jsonReader);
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
