/*
 * Reads one companion's definition from a JSON object and then links it to other game data. Parse
 * stores strings, nested arrays and GUIDs. UpdateReferences then resolves the speaker and
 * progression tables, replaces any missing array with an empty one, and forwards UpdateReferences
 * to every topic, reaction and relationship entry. Empty returns a shared instance with the same
 * non-null defaults and no parsing.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class CompanionComponent : GameDataComponent
	{
		/// <summary>
		/// Stays null until Empty is first read; after that the same instance is returned every
		/// time.
		/// </summary>
		private static CompanionComponent s_empty;
		public static CompanionComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new CompanionComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		public CompanionComponent()
		{
		}

		/// <summary> New unique saving and prefab name. </summary>
		public string CompanionGuidString{get;private set;}
		public string ScriptName {get;private set;}
		public string Prefab{get;private set;}

		public SpeakerGameData Speaker { get; private set; }
		public System.Guid SpeakerID { get; private set; }

		public CompanionTopic[] Topics { get; set; }
		public CompanionTopicReaction[] TopicReactions { get; set; }

		public ThresholdInfo[] PlayerRelationship { get; set; }
		public CompanionThresholdInfo[] CompanionRelationships { get; set; }

		public List<CharacterProgressionTableGameData> ProgressionTables {get;private set;}

		public List<System.Guid> ProgressionTablesIDs {get;private set;}

		/// <summary>
		/// Parse reads this as a string and converts it with bool.Parse, which accepts only true or
		/// false (ignoring case) and throws otherwise. It stays false when the key is absent.
		/// </summary>
		public bool IsSidekick { get; private set; }
		//!< ----------------------------------------------------------------------
		// Inherited messages
		//!< ----------------------------------------------------------------------

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			// Falls back to SpeakerGameData.Empty when the lookup gives null or an object of
			// another type.
			this.Speaker = gameDataManager.GetGameDataObject(this.SpeakerID) as SpeakerGameData;
			if (this.Speaker == null)
				this.Speaker = SpeakerGameData.Empty;

			// Null arrays become empty before each loop, so later readers can iterate without null
			// checks. Parsed arrays keep their elements, each updated in place.
			if (this.Topics == null)
				this.Topics = new CompanionTopic[0];
			for (int j = 0; j < this.Topics.Length; j++)
				this.Topics[j].UpdateReferences(gameDataManager);

			if (this.TopicReactions == null)
				this.TopicReactions = new CompanionTopicReaction[0];
			for (int j = 0; j < this.TopicReactions.Length; j++)
				this.TopicReactions[j].UpdateReferences(gameDataManager);

			if (this.PlayerRelationship == null)
				this.PlayerRelationship = new ThresholdInfo[0];
			for (int j = 0; j < this.PlayerRelationship.Length; j++)
				this.PlayerRelationship[j].UpdateReferences(gameDataManager);

			if (this.CompanionRelationships == null)
				this.CompanionRelationships = new CompanionThresholdInfo[0];
			for (int j = 0; j < this.CompanionRelationships.Length; j++)
				this.CompanionRelationships[j].UpdateReferences(gameDataManager);

			// Rebuilt on each call with one entry per ID, in order. Guid.Empty or an unresolved ID
			// adds the Empty placeholder, so indexes stay aligned with ProgressionTablesIDs; for
			// example, [A, Empty] gives [a, Empty].
			this.ProgressionTables = new List<CharacterProgressionTableGameData>();
			if (this.ProgressionTablesIDs != null)
			{
				for(int i = 0; i < this.ProgressionTablesIDs.Count; ++i)
				{
					if(this.ProgressionTablesIDs[i] != Guid.Empty)
					{
						CharacterProgressionTableGameData progressionTable = gameDataManager.GetGameDataObject(this.ProgressionTablesIDs[i]) as CharacterProgressionTableGameData;
						if(progressionTable != null)
						{
							this.ProgressionTables.Add(progressionTable);
						} else
						{
							this.ProgressionTables.Add(CharacterProgressionTableGameData.Empty); // add a place holder
						}
					} else
					{
						this.ProgressionTables.Add(CharacterProgressionTableGameData.Empty); // add a place holder
					}
				}
			}
		}

		/// <summary>
		/// Only references, arrays and the list get non-null values. The strings, SpeakerID and
		/// ProgressionTablesIDs stay unset.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			this.Speaker = SpeakerGameData.Empty;

			this.Topics = new CompanionTopic[0];
			this.TopicReactions = new CompanionTopicReaction[0];

			this.PlayerRelationship = new ThresholdInfo[0];
			this.CompanionRelationships = new CompanionThresholdInfo[0];

			this.ProgressionTables = new List<CharacterProgressionTableGameData>();
		}

		/// <summary>
		/// Loops until the object's EndObject, matching names case-sensitively and skipping unknown
		/// ones. SpeakerID goes through the Guid constructor, which throws on a null or malformed
		/// string.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if(jsonReader.TokenType == JsonToken.PropertyName)
				{
					string label = jsonReader.Value as string;

					if(label.Equals("CompanionGuidString"))
					{
						this.CompanionGuidString = jsonReader.ReadAsString();
					}
					else if (label.Equals("ScriptName"))
					{
						this.ScriptName = jsonReader.ReadAsString();
					}
					else if (label.Equals("Prefab"))
					{
						this.Prefab = jsonReader.ReadAsString();
					}
					else if (label.Equals("SpeakerID"))
					{this.SpeakerID = new Guid(jsonReader.ReadAsString());}
					else if (label.Equals("Topics"))
					{this.Topics = GameDataObject.ParseArray<CompanionTopic>(jsonReader);}
					else if (label.Equals("TopicReactions"))
					{this.TopicReactions = GameDataObject.ParseArray<CompanionTopicReaction>(jsonReader);}
					else if (label.Equals("PlayerRelationship"))
					{this.PlayerRelationship = GameDataObject.ParseArray<ThresholdInfo>(jsonReader);}
					else if (label.Equals("CompanionRelationships"))
					{this.CompanionRelationships = GameDataObject.ParseArray<CompanionThresholdInfo>(jsonReader);}
					else if (label.Equals("ProgressionTablesIDs"))
					{this.ProgressionTablesIDs = GameDataObject.ParseGuidArray(jsonReader);}
					else if(label.Equals("IsSidekick"))
					{this.IsSidekick = bool.Parse(jsonReader.ReadAsString());}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
