/*
 * Holds one progression point unlock entry read from game data JSON: a level, two category flag
 * values, a point count and a Gui string-table ID for its description. Parse fills the properties
 * from the reader's current object. The GetUnlockDescription overloads turn the stored ID into
 * text through StringTableManager, always from the Gui table.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class ProgressionPointUnlock : GameDataStructure
	{
		public ProgressionPointUnlock()
		{
		}
		
		#region Properties
		public int Level
		{
			get; private set;
		}
		
		public ProgressionCategoryFlag CategoryObsolete
		{
			get; private set;
		}

		public ProgressionCategoryFlag Categories
		{
			get; private set;
		}
		
		public int Points
		{
			get; private set;
		}
		public int UnlockDescription
		{
			get; private set;
		}
		public StringTableType UnlockDescriptionStringTable
		{
			get { return StringTableType.Gui; }
		}

		public string GetUnlockDescription()
		{
			return StringTableManager.GetText(StringTableType.Gui, UnlockDescription);
		}
		public string GetUnlockDescription(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Gui, UnlockDescription, gender);
		}
		#endregion
		
		protected override void InitEmptyComponent()
		{
			// Starts the description ID at -1 instead of the int default 0, so until Parse sets
			// it, GetUnlockDescription asks the Gui table for ID -1.
			UnlockDescription = -1;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType==JsonToken.PropertyName)
				{
					String propertyName=jsonReader.Value as String;
					if(propertyName.Equals("Level"))
					{
						Level=(int)jsonReader.ReadAsInt32();
					}
					else if(propertyName.Equals("CategoryObsolete"))
					{
						// Enum.Parse takes the flag names as a string, so two names separated by a
						// comma combine both flags by bitwise OR; an unknown name throws
						// ArgumentException.
						CategoryObsolete=(ProgressionCategoryFlag)Enum.Parse(typeof(ProgressionCategoryFlag), jsonReader.ReadAsString());
					}
					else if(propertyName.Equals("Categories"))
					{
						Categories=(ProgressionCategoryFlag)Enum.Parse(typeof(ProgressionCategoryFlag), jsonReader.ReadAsString());
					}
					else if(propertyName.Equals("Points"))
					{
						Points=(int)jsonReader.ReadAsInt32();
					}
					else if(propertyName.Equals("UnlockDescription"))
					{
						UnlockDescription=(int)jsonReader.ReadAsInt32();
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
