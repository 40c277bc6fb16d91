/*
 * Holds the numeric stat modifiers for one GameDifficulty, split into float multipliers and int
 * bonuses. All of them are filled from one JSON object by property name. Each property is parsed
 * on its own, so the order of properties in the JSON does not matter.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
	public class DifficultyStatAdjustments : GameDataStructure
	{
		#region Properties

		/// <summary>
		/// Parsed by name with case-sensitive Enum.Parse. An unknown name throws ArgumentException.
		/// </summary>
		public GameDifficulty Difficulty { get; private set; }

		/// <summary>
		/// Float fields are read with ReadAsDecimal and then cast. For example, 1.25 becomes
		/// exactly 1.25f, while 1.1 becomes the nearest float.
		/// </summary>
		public float HealthMultiplier { get; private set; }
		/// <summary>
		/// Int fields use ReadAsInt32().Value, so a JSON null in any of them throws
		/// InvalidOperationException.
		/// </summary>
		public int AccuracyBonus { get; private set; }
		public int DefenseBonus { get; private set; }
		public int ArmorBonus { get; private set; }
		public int PenetrationBonus { get; private set; }

		public float LevelMultiplier { get; private set; }
		public float RecoveryTimeMultiplier { get; private set; }
		public int DisengagementAccuracyBonus { get; private set; }
		public float HostileEffectDurationMultiplier { get; private set; }
		
		#endregion

		#region Parsing

		/// <summary>
		/// A property name seen twice keeps its last value. An unrecognised name with a plain value
		/// is skipped, because its value token is neither a PropertyName nor an EndObject.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("Difficulty"))
					{
						Difficulty = (GameDifficulty)Enum.Parse(typeof(GameDifficulty), jsonReader.ReadAsString());
					}
					else if(text.Equals("HealthMultiplier"))
					{
						HealthMultiplier = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(text.Equals("AccuracyBonus"))
					{
						AccuracyBonus = jsonReader.ReadAsInt32().Value;
					}
					else if(text.Equals("DefenseBonus"))
					{
						DefenseBonus = jsonReader.ReadAsInt32().Value;
					}
					else if(text.Equals("ArmorBonus"))
					{
						ArmorBonus = jsonReader.ReadAsInt32().Value;
					}
					else if(text.Equals("PenetrationBonus"))
					{
						PenetrationBonus = jsonReader.ReadAsInt32().Value;
					}
					else if(text.Equals("LevelMultiplier"))
					{
						LevelMultiplier = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(text.Equals("RecoveryTimeMultiplier"))
					{
						RecoveryTimeMultiplier = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if(text.Equals("DisengagementAccuracyBonus"))
					{
						DisengagementAccuracyBonus = jsonReader.ReadAsInt32().Value;
					}
					else if(text.Equals("HostileEffectDurationMultiplier"))
					{
						HostileEffectDurationMultiplier = (float)jsonReader.ReadAsDecimal().Value;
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
