/*
 * One row of experience data, read from JSON: a level, a total experience value and four
 * per-source experience pools. ExperienceTableStructure reads arrays of these rows.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class ExperienceStructure : GameDataStructure
	{
		#region Properties
		
		public int Level { get; private set; }
		public int TotalExperience { get; private set; }
		public int QuestExperiencePool { get; private set; }
		public int CombatExperiencePool { get; private set; }
		public int ExplorationExperiencePool { get; private set; }
		public int TrapLockExperiencePool { get; private set; }

		#endregion Properties

		#region Parsing

		/// <summary>
		/// Each field is read with ReadAsInt32().Value, so a JSON null throws
		/// InvalidOperationException. Fields missing from the JSON keep their prior values. Nothing
		/// here checks that the pools relate to TotalExperience.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("Level"))
					{
						Level = jsonReader.ReadAsInt32().Value;
					}
					else if(text.Equals("TotalExperience"))
					{
						TotalExperience = jsonReader.ReadAsInt32().Value;
					}
					else if(text.Equals("QuestExperiencePool"))
					{
						QuestExperiencePool = jsonReader.ReadAsInt32().Value;
					}
					else if(text.Equals("CombatExperiencePool"))
					{
						CombatExperiencePool = jsonReader.ReadAsInt32().Value;
					}
					else if(text.Equals("ExplorationExperiencePool"))
					{
						ExplorationExperiencePool = jsonReader.ReadAsInt32().Value;
					}
					else if(text.Equals("TrapLockExperiencePool"))
					{
						TrapLockExperiencePool = jsonReader.ReadAsInt32().Value;
					}
				}
				else if(jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

		#endregion

	} //end of class

} //end of namespace
