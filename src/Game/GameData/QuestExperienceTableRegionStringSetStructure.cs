/*
 * Maps a quest region to two display-name string IDs, one looked up in the Gui table and one in
 * the PointsOfInterest table. Parse reads the region name and both IDs from JSON. Each Get method
 * pairs its ID with its fixed table, optionally adds a gender, and asks StringTableManager for the
 * text. The two StringTable properties report those same fixed tables.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class QuestExperienceTableRegionStringSetStructure : GameDataStructure
	{
		public QuestExperienceTableRegionStringSetStructure()
		{
		}
		
		#region Properties
		public RegionEnum QuestRegion
		{
			get; private set;
		}
		
		public int DisplayNameGui
		{
			get; private set;
		}
		public StringTableType DisplayNameGuiStringTable
		{
			get { return StringTableType.Gui; }
		}

		public string GetDisplayNameGui()
		{
			return StringTableManager.GetText(StringTableType.Gui, DisplayNameGui);
		}
		public string GetDisplayNameGui(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Gui, DisplayNameGui, gender);
		}
		public int DisplayNamePointsOfInterest
		{
			get; private set;
		}
		public StringTableType DisplayNamePointsOfInterestStringTable
		{
			get { return StringTableType.PointsOfInterest; }
		}

		public string GetDisplayNamePointsOfInterest()
		{
			return StringTableManager.GetText(StringTableType.PointsOfInterest, DisplayNamePointsOfInterest);
		}
		public string GetDisplayNamePointsOfInterest(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.PointsOfInterest, DisplayNamePointsOfInterest, gender);
		}
		#endregion
		
		protected override void InitEmptyComponent()
		{
			// Both IDs start at -1 rather than 0, so a field that Parse never set asks its table
			// for ID -1.
			DisplayNameGui = -1;
			DisplayNamePointsOfInterest = -1;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType==JsonToken.PropertyName)
				{
					String propertyName=jsonReader.Value as String;
					if(propertyName.Equals("QuestRegion"))
					{
						// Enum.Parse matches the region name case-sensitively and throws
						// ArgumentException if the string names no RegionEnum member.
						QuestRegion=(RegionEnum)Enum.Parse(typeof(RegionEnum), jsonReader.ReadAsString());
					}
					else if(propertyName.Equals("DisplayNameGui"))
					{
						DisplayNameGui=(int)jsonReader.ReadAsInt32();
					}
					else if(propertyName.Equals("DisplayNamePointsOfInterest"))
					{
						DisplayNamePointsOfInterest=(int)jsonReader.ReadAsInt32();
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
