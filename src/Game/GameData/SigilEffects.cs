/*
 * Holds what a sigil does: an ability referenced by Guid, the name of an object to spawn, and a
 * flag for checking a ward item. Parse reads the Guid, the string and the flag. UpdateReferences
 * then turns the Guid into a GenericAbilityGameData, so Ability is resolved only after both have
 * run.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class SigilEffects : Onyx.GameDataStructure
	{
		#region Members
		public GenericAbilityGameData Ability { get { return ability; } }
		public Guid AbilityID { get { return abilityID; } }
		public string SpawnedObject { get { return this.spawnedObject; } }
		public bool CheckForWardItem { get { return checkForWardItem; } }
		#endregion // Members
		
		#region GameDataStructure
		/// <summary>
		/// After all the objects have been parsed this is called in order to update the references to GameDataManager
		/// </summary>
		/// <param name="gameDataManager">The GameDataManager</param>
		public override void UpdateReferences( Onyx.IGameDataProvider gameDataManager )
		{
			// A missing or wrongly typed object makes the as-cast null, and
			// GenericAbilityGameData.Empty takes its place.
			ability = gameDataManager.GetGameDataObject(abilityID) as GenericAbilityGameData;
			if( ability == null )
			{	ability = GenericAbilityGameData.Empty; }
		}
		
		protected override void InitEmptyComponent()
		{
			// Uses the same Empty fallback as a failed lookup in UpdateReferences.
			ability = GenericAbilityGameData.Empty;
		}
		
		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					// CheckForWardItem goes through bool.Parse, which throws on text other than
					// True or False.
					string curProp = jsonReader.Value as string;
					if (curProp.Equals("AbilityID"))	// Guid
					{	this.abilityID = new Guid(jsonReader.ReadAsString()); }
					else if (curProp.Equals("SpawnedObject"))
					{	this.spawnedObject = jsonReader.ReadAsString(); }
					else if (curProp.Equals("CheckForWardItem"))
					{	this.checkForWardItem = bool.Parse(jsonReader.ReadAsString()); }
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Private Members
		private GenericAbilityGameData ability;
		private Guid abilityID;
		private string spawnedObject;
		private bool checkForWardItem;
		#endregion // Private Members
	}
}
