/*
 * Holds one array of LegacyHistoryMappingStructure entries, read from a JSON object by the shared
 * array helper. Within this class only Parse assigns DefaultHistories, so if the property is
 * absent it keeps whatever value it already had.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using System;
using Onyx;

namespace Game.GameData
{
	public class LegacyHistoryMappingComponent : GameDataComponent
	{
		private static LegacyHistoryMappingComponent s_empty;
		public static LegacyHistoryMappingComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new LegacyHistoryMappingComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		public LegacyHistoryMappingStructure[] DefaultHistories { get; set; }
		/// <summary>
		/// Returns at the first EndObject token; other property names are passed over.
		/// </summary>
		public override void Parse (JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("DefaultHistories"))
					{
						DefaultHistories = GameDataObject.ParseArray<LegacyHistoryMappingStructure>(jsonReader);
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
