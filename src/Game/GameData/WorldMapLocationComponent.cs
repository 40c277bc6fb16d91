/*
 * A location on the world map: its name (maps string table) and whether it starts hidden, seen or known.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class WorldMapLocationComponent : GameDataComponent
	{
		private static WorldMapLocationComponent s_empty;
		/// <summary>
		/// Built on first read and kept in s_empty, so every caller gets the same instance, whose
		/// DisplayName is -1 and whose StartingVisibility is the enum's zero value.
		/// </summary>
		public static WorldMapLocationComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new WorldMapLocationComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		public int DisplayName { get; private set; }
		public StringTableType DisplayNameStringTable { get { return StringTableType.Maps; } }
		/// <summary>
		/// Both overloads look up DisplayName in the Maps table, the same table
		/// DisplayNameStringTable reports.
		/// </summary>
		public string GetDisplayName() { return StringTableManager.GetText(StringTableType.Maps, DisplayName); }
		public string GetDisplayName(Gender gender) { return StringTableManager.GetText(StringTableType.Maps, DisplayName, gender); }

		public MapVisibilityType StartingVisibility { get; private set; }

		protected override void InitEmptyComponent()
		{
			DisplayName = -1;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			// Reads tokens until the EndObject that closes this component. StartingVisibility must
			// be an exact name of a MapVisibilityType member, because Enum.Parse is case-sensitive
			// in this form and throws on a name it does not know.
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = jsonReader.Value as string;
					if (propertyName.Equals("DisplayName"))
						DisplayName = jsonReader.ReadAsInt32().Value;
					else if (propertyName.Equals("StartingVisibility"))
						StartingVisibility = (MapVisibilityType)Enum.Parse(typeof(MapVisibilityType), jsonReader.ReadAsString());
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
