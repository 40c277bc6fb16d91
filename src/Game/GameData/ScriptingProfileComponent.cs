/*
 * Holds the scripted view of a character profile read from game data: gender, race, subrace,
 * culture, background, deity and paladin order, plus class, attribute, skill, disposition and
 * companion structures, difficulty and hour of day. Parse fills the scalar fields and the raw Guid
 * IDs from one JSON object. UpdateReferences then turns each ID into its resolved game-data
 * object, falling back to that type's Empty instance, so Parse must run before UpdateReferences.
 * Empty is a shared placeholder whose references are all Empty objects rather than null.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using Onyx;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class ScriptingProfileComponent : GameDataComponent
	{
		/// <summary>
		/// Backing store for Empty; stays null until the first read of Empty.
		/// </summary>
		private static ScriptingProfileComponent s_empty = null;
		/// <summary>
		/// Created and initialised on first access, then the same instance is returned on every
		/// later read, so all callers share one object and must not treat it as their own.
		/// </summary>
		public static ScriptingProfileComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new ScriptingProfileComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		public Gender Gender
		{
			get; private set;
		}
		
		public RaceGameData Race
		{
			get; private set;
		}
		
		public Guid RaceID
		{
			get; private set;
		}
		
		public Subrace Subrace
		{
			get; private set;
		}
		
		public CultureGameData Culture
		{
			get; private set;
		}
		
		public Guid CultureID
		{
			get; private set;
		}
		
		public BackgroundGameData Background
		{
			get; private set;
		}
		
		public Guid BackgroundID
		{
			get; private set;
		}
		
		public DeityGameData Deity
		{
			get; private set;
		}
		
		public Guid DeityID
		{
			get; private set;
		}
		
		public PaladinOrderGameData PaladinOrder
		{
			get; private set;
		}
		
		public Guid PaladinOrderID
		{
			get; private set;
		}
		
		public ScriptingProfileClassesStructure Classes
		{
			get; set;
		}
		
		public ScriptingProfileAttributesStructure[] Attributes
		{
			get; set;
		}
		
		public ScriptingProfileSkillsStructure Skills
		{
			get; set;
		}
		
		public ScriptingProfileDispositionsStructure Dispositions
		{
			get; set;
		}
		
		public ScriptingProfileCompanionsStructure Companions
		{
			get; set;
		}
		
		public GameDifficulty Difficulty
		{
			get; private set;
		}
		
		public int CurrentHourOfDay
		{
			get; private set;
		}
		
		/// <summary>
		/// Looks up each stored ID in the provider and keeps the result only if it has the expected
		/// type; a missing ID or an object of another type both leave that type's Empty
		/// placeholder. Afterwards none of the five reference properties is null.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			this.Race = gameDataManager.GetGameDataObject(RaceID) as RaceGameData;
			if (Race == null)
			{
				this.Race = RaceGameData.Empty;
			}
			
			this.Culture = gameDataManager.GetGameDataObject(CultureID) as CultureGameData;
			if (Culture == null)
			{
				this.Culture = CultureGameData.Empty;
			}
			
			this.Background = gameDataManager.GetGameDataObject(BackgroundID) as BackgroundGameData;
			if (Background == null)
			{
				this.Background = BackgroundGameData.Empty;
			}
			
			this.Deity = gameDataManager.GetGameDataObject(DeityID) as DeityGameData;
			if (Deity == null)
			{
				this.Deity = DeityGameData.Empty;
			}
			
			this.PaladinOrder = gameDataManager.GetGameDataObject(PaladinOrderID) as PaladinOrderGameData;
			if (PaladinOrder == null)
			{
				this.PaladinOrder = PaladinOrderGameData.Empty;
			}
			

				// Passes the provider on to the class structure, so Classes must already be set,
				// either by Parse reading a "Classes" property or by InitEmptyComponent.
				this.Classes.UpdateReferences(gameDataManager);
		}
		
		/// <summary>
		/// Fills every reference with a placeholder and creates an empty Classes structure, so the
		/// shared Empty instance can go through UpdateReferences and be read without null checks.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			this.Race = RaceGameData.Empty;
			this.Culture = CultureGameData.Empty;
			this.Background = BackgroundGameData.Empty;
			this.Deity = DeityGameData.Empty;
			this.PaladinOrder = PaladinOrderGameData.Empty;
			this.Classes = new ScriptingProfileClassesStructure();
		}
		
		/// <summary>
		/// Reads tokens until the EndObject that closes this component; each recognised property
		/// name is matched exactly, including case, and its value is read right away. Names that
		/// match nothing are left for the loop to pass over as ordinary tokens.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
                if (jsonReader.TokenType == JsonToken.PropertyName)
				{
                    string propertyName = jsonReader.Value as string;
					
					if (propertyName.Equals("Gender"))
					{
						// Enum.Parse throws if the string is not a name or number of Gender, so an
						// unknown value stops the whole parse.
						this.Gender = (Gender)Enum.Parse(typeof(Gender), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("RaceID"))
					{
						// The Guid constructor throws on a null or badly formed string; only the
						// ID is stored here and the object is looked up later in UpdateReferences.
						this.RaceID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("Subrace"))
					{
						this.Subrace = (Subrace)Enum.Parse(typeof(Subrace), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("CultureID"))
					{
						this.CultureID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("BackgroundID"))
					{
						this.BackgroundID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("DeityID"))
					{
						this.DeityID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("PaladinOrderID"))
					{
						this.PaladinOrderID = new Guid(jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("Classes"))
					{
						// A fresh structure is created before it is filled, so a repeated
						// "Classes" property replaces the earlier one instead of merging into it.
						this.Classes = new ScriptingProfileClassesStructure();
						GameDataStructure.Parse(jsonReader, this.Classes);
					}
					else if (propertyName.Equals("Attributes"))
					{
						this.Attributes = GameDataObject.ParseArray<ScriptingProfileAttributesStructure>(jsonReader);
					}
					else if (propertyName.Equals("Skills"))
					{
						this.Skills = new ScriptingProfileSkillsStructure();
						GameDataStructure.Parse(jsonReader, this.Skills);
					}
					else if (propertyName.Equals("Dispositions"))
					{
						this.Dispositions = new ScriptingProfileDispositionsStructure();
						GameDataStructure.Parse(jsonReader, this.Dispositions);
					}
					else if (propertyName.Equals("Companions"))
					{
						this.Companions = new ScriptingProfileCompanionsStructure();
						GameDataStructure.Parse(jsonReader, this.Companions);
					}
					else if (propertyName.Equals("Difficulty"))
					{
						this.Difficulty = (GameDifficulty)Enum.Parse(typeof(GameDifficulty), jsonReader.ReadAsString());
					}
					else if (propertyName.Equals("CurrentHourOfDay"))
					{
						// ReadAsInt32 returns a nullable int; reading Value on a JSON null throws
						// InvalidOperationException.
						this.CurrentHourOfDay = jsonReader.ReadAsInt32().Value;
					}
				}
                else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

	}
}
