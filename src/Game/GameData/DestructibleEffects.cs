/*
 * Holds keyword and ability references stored as GUIDs, a spawned object name and a self-destruct
 * timer. Parse reads the GUIDs. UpdateReferences then resolves them into KeywordGameData and
 * GenericAbilityGameData objects, replacing any missing or mistyped result with the shared Empty
 * instances. InitEmptyComponent installs those same Empty instances, so Keyword and Ability are
 * non-null once either method has run.
 */
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;

namespace Game.GameData
{
	public class DestructibleEffects : GameDataStructure
	{
		#region Properties

		public KeywordGameData Keyword { get; private set; }
		public System.Guid KeywordID { get; private set; }
		public GenericAbilityGameData Ability { get; private set; }
		public System.Guid AbilityID { get; private set; }
		public string SpawnedObject { get; private set; }
		public float SelfDestructTimer { get; private set; }

		#endregion

		/// <summary>
		/// This must follow Parse, because it reads KeywordID and AbilityID. The two lookups are
		/// independent, so a missing keyword still lets the ability resolve.
		/// </summary>
		public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
		{
			Keyword = gameDataManager.GetGameDataObject(KeywordID) as KeywordGameData;
			if(Keyword == null)
			{
				Keyword = KeywordGameData.Empty;
			}
			Ability = gameDataManager.GetGameDataObject(AbilityID) as GenericAbilityGameData;
			if(Ability == null)
			{
				Ability = GenericAbilityGameData.Empty;
			}
		}

		#region Init

		protected override void InitEmptyComponent()
		{
			Keyword = KeywordGameData.Empty;
			Ability = GenericAbilityGameData.Empty;
		}

		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("KeywordID"))
					{
						// new Guid throws FormatException on text that is not a GUID and
						// ArgumentNullException on a JSON null. The same applies to AbilityID
						// below.
						KeywordID = new System.Guid(jsonReader.ReadAsString());
					}
					else if(text.Equals("AbilityID"))
					{
						AbilityID = new System.Guid(jsonReader.ReadAsString());
					}
					else if(text.Equals("SpawnedObject"))
					{
						SpawnedObject = jsonReader.ReadAsString();
					}
					else if(text.Equals("SelfDestructTimer"))
					{
						// Read as a decimal and narrowed to float, so 2.5 in the JSON gives 2.5f.
						SelfDestructTimer = (float)jsonReader.ReadAsDecimal().Value;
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
