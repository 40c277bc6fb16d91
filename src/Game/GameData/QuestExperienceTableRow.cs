/*
 * One row of a quest experience table: a level, an experience multiplier, and the quests with
 * their experience amounts for that row. Parse reads the two scalars and builds the quest array
 * with GameDataObject.ParseArray. UpdateReferences makes sure the array exists and then forwards
 * the provider to each entry.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class QuestExperienceTableRow : GameDataStructure
	{
		public QuestExperienceTableRow()
		{
		}
		
		#region Properties
		public int Level
		{
			get; private set;
		}
		public float ExperienceMultiplier
		{
			get; private set;
		}
		public QuestExperienceTableStructure[] QuestsAndExperience
		{
			get; set;
		}
		#endregion
		
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			if(QuestsAndExperience==null)
			{
				QuestsAndExperience = new QuestExperienceTableStructure[0];
			}
			for(int i=0; i<QuestsAndExperience.Length; ++i)
			{
				QuestsAndExperience[i].UpdateReferences(gameDataManager);
			}
		}
		protected override void InitEmptyComponent()
		{
			QuestsAndExperience = new QuestExperienceTableStructure[0];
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
					else if(propertyName.Equals("ExperienceMultiplier"))
					{
						// The value is read as a decimal and narrowed to float, so a figure such
						// as 1.1 is stored as the nearest float, 1.10000002.
						ExperienceMultiplier=(float)jsonReader.ReadAsDecimal();
					}
					else if(propertyName.Equals("QuestsAndExperience"))
					{
						QuestsAndExperience = GameDataObject.ParseArray<QuestExperienceTableStructure>(jsonReader);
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
