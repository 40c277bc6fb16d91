/*
 * Pairs a character class, stored by GUID, with a minimum power level. Parse reads the GUID and
 * the level from JSON. UpdateReferences then uses the parsed ClassID to look the class up through
 * the game data provider.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class ProgressionPowerLevelRequirement : GameDataStructure
	{
		public ProgressionPowerLevelRequirement()
		{
		}
		
		#region Properties
		public CharacterClassGameData Class
		{
			get; private set;
		}
		public Guid ClassID
		{
			get; private set;
		}
		public int MinimumPowerLevel
		{
			get; private set;
		}
		#endregion
		
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			// The as cast yields null both when no object has this ID and when the object is not a
			// CharacterClassGameData; either way Class falls back to CharacterClassGameData.Empty.
			Class = gameDataManager.GetGameDataObject(ClassID) as CharacterClassGameData;
			if(Class==null)
			{
				Class = CharacterClassGameData.Empty;
			}
		}
		protected override void InitEmptyComponent()
		{
			Class = CharacterClassGameData.Empty;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType==JsonToken.PropertyName)
				{
					String propertyName=jsonReader.Value as String;
					if(propertyName.Equals("ClassID"))
					{
						ClassID=new Guid(jsonReader.ReadAsString());
					}
					else if(propertyName.Equals("MinimumPowerLevel"))
					{
						MinimumPowerLevel=(int)jsonReader.ReadAsInt32();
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
