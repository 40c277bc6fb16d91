/*
 * Records, for one level, an active skill and a passive skill, each stored as a GUID. Parse reads
 * the level and both IDs, and UpdateReferences then resolves each ID to a SkillGameData.
 * InitEmptyComponent and both lookups fall back to SkillGameData.Empty, so neither skill property
 * is null after either method.
 */
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class ProgressionSkillChoice : GameDataStructure
	{
		public ProgressionSkillChoice()
		{
		}
		
		#region Properties
		public int Level
		{
			get; private set;
		}
		public SkillGameData ActiveSkill
		{
			get; private set;
		}
		public Guid ActiveSkillID
		{
			get; private set;
		}
		public SkillGameData PassiveSkill
		{
			get; private set;
		}
		public Guid PassiveSkillID
		{
			get; private set;
		}
		#endregion
		
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			ActiveSkill = gameDataManager.GetGameDataObject(ActiveSkillID) as SkillGameData;
			if(ActiveSkill==null)
			{
				ActiveSkill = SkillGameData.Empty;
			}
			// Resolved independently of ActiveSkill, so a failed active lookup does not stop this
			// one; the two IDs are not compared and may name the same skill.
			PassiveSkill = gameDataManager.GetGameDataObject(PassiveSkillID) as SkillGameData;
			if(PassiveSkill==null)
			{
				PassiveSkill = SkillGameData.Empty;
			}
		}
		protected override void InitEmptyComponent()
		{
			ActiveSkill = SkillGameData.Empty;
			PassiveSkill = SkillGameData.Empty;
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
					else if(propertyName.Equals("ActiveSkillID"))
					{
						ActiveSkillID=new Guid(jsonReader.ReadAsString());
					}
					else if(propertyName.Equals("PassiveSkillID"))
					{
						PassiveSkillID=new Guid(jsonReader.ReadAsString());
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
