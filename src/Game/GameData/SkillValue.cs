/*
 * Pairs a skill with a required value and tests characters against it. Parse reads the skill Guid
 * and the value, and UpdateReferences resolves the Guid to a SkillGameData. The two check methods
 * compare a character's computed skill with Value, so they rely on references having been updated.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class SkillValue : Onyx.GameDataStructure
	{
		#region Members
		public SkillGameData Skill { get { return mSkill; } }
		public Guid SkillID { get { return mSkillID; } }
		public int Value { get { return mValue; } }
		#endregion // Members
		
		#region GameDataStructure
		/// <summary>
		/// After all the objects have been parsed this is called in order to update the references to GameDataManager
		/// </summary>
		/// <param name="gameDataManager">The GameDataManager</param>
		public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
		{
			// Falls back to SkillGameData.Empty when the Guid finds nothing or finds an object of
			// another type.
			mSkill = gameDataManager.GetGameDataObject(mSkillID) as SkillGameData;
			if( mSkill == null )
			{	mSkill = SkillGameData.Empty; }
		}
		
		protected override void InitEmptyComponent()
		{
			mSkill = SkillGameData.Empty;
		}

		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					string curProp = jsonReader.Value as string;
					if (curProp.Equals("SkillID"))
					{	mSkillID = new Guid(jsonReader.ReadAsString()); }
					else if (curProp.Equals("Value"))
					{	mValue = jsonReader.ReadAsInt32().Value; }
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Use Members
		/// <summary>
		/// A null character gives false. Otherwise the test is inclusive, so skill 5 against Value
		/// 5 passes.
		/// </summary>
		public bool IsSkillEnough(CharacterStats character)
		{ return character != null && character.CalculateSkill(Skill) >= Value; }

		/// <summary>
		/// Same inclusive test, but the skill comes from CalculateSkillWithAssists.
		/// </summary>
		public bool IsSkillEnoughWithAssists(CharacterStats character)
		{ return character != null && character.CalculateSkillWithAssists(Skill) >= Value; }
		#endregion // Use Members

		#region Private Members
		private SkillGameData mSkill;
		private Guid mSkillID;
		private int mValue;
		#endregion // Private Members
	}
}
