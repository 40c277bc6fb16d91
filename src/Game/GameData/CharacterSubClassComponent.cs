/*
 * Describes a character subclass: localized text IDs whose getters look them up in fixed string
 * tables, a parent class, a creation-screen flag, proficiency counts and a list of incompatible
 * subclasses. Parse fills the text IDs and the GUIDs from a JSON object. UpdateReferences must run
 * afterwards to turn those GUIDs into game data objects through a provider, putting Empty
 * placeholders where a lookup fails. Empty is a shared, lazily built instance with -1 text IDs and
 * no incompatibilities.
 */
using System;
using System.Collections.Generic;
using OEIFormats.FlowCharts;
using Onyx;
using Newtonsoft.Json;


namespace Game.GameData
{
	public class CharacterSubClassComponent : GameDataComponent
	{
		
		public int DisplayName
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Each StringTable property reports the same table that the matching getters pass to
		/// StringTableManager, so a change to one must be made to the other.
		/// </summary>
		public StringTableType DisplayNameStringTable
		{
			get { return StringTableType.Gui; }
		}
		public string GetDisplayName()
		{
					return StringTableManager.GetText(StringTableType.Gui, DisplayName);
		}
		public string GetDisplayName( Gender gender )
		{
			return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
		}
		
		public int SummaryText
		{
			get;
			private set;
		}
		
		/// <summary>
		/// SummaryText is the only text here that is looked up in the Cyclopedia table; all the
		/// others use Gui.
		/// </summary>
		public StringTableType SummaryTextStringTable
		{
			get { return StringTableType.Cyclopedia; }
		}
		public string GetSummaryText()
		{
					return StringTableManager.GetText(StringTableType.Cyclopedia, SummaryText);
		}
		public string GetSummaryText( Gender gender )
		{
			return StringTableManager.GetText(StringTableType.Cyclopedia, SummaryText, gender);
		}
		
		public int DescriptionText
		{
			get;
			private set;
		}
		
		public StringTableType DescriptionTextStringTable
		{
			get { return StringTableType.Gui; }
		}
		public string GetDescriptionText()
		{
					return StringTableManager.GetText(StringTableType.Gui, DescriptionText);
		}
		public string GetDescriptionText( Gender gender )
		{
			return StringTableManager.GetText(StringTableType.Gui, DescriptionText, gender);
		}
		
		public int DescriptionTextTactical {get;private set;}

		public StringTableType DescriptionTextTacticalStringTable
		{
			get { return StringTableType.Gui; }
		}
		public string GetDescriptionTextTactical()
		{
					return StringTableManager.GetText(StringTableType.Gui, DescriptionTextTactical);
		}
		public string GetDescriptionTextTactical( Gender gender )
		{
			return StringTableManager.GetText(StringTableType.Gui, DescriptionTextTactical, gender);
		}

		public CharacterClassGameData ForClass {get;private set;}
		public System.Guid                   ForClassID {get;private set;}
		public bool HideInCharacterCreation {get;private set;}
		public int BonusFirstLevelProficiencies {get;private set;}
		public int MaximumProficiencies {get;private set;}
		public System.Collections.Generic.List<CharacterSubClassGameData> IncompatibleWith{get;private set;}
		public System.Collections.Generic.List<System.Guid> IncompatibleWithIDs{get;private set;}
		
		/// <summary>
		/// The as cast yields null both for an unknown ID and for an object of another type. Either
		/// way ForClass falls back to CharacterClassGameData.Empty, so it is never null after this
		/// call.
		/// </summary>
		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			ForClass = gameDataManager.GetGameDataObject(this.ForClassID) as CharacterClassGameData;
			if(ForClass == null)
			{
				ForClass = CharacterClassGameData.Empty;
			}
			
			// The list is rebuilt on every call, so calling this again does not add duplicates. If
			// IncompatibleWithIDs was never parsed, the list stays empty.
			IncompatibleWith = new List<CharacterSubClassGameData>();
			if( IncompatibleWithIDs != null )
			{
				// Exactly one entry is added per ID, with a placeholder for Guid.Empty or an
				// unresolved ID, so IncompatibleWith[i] always lines up with
				// IncompatibleWithIDs[i]. For example, IDs [A, Guid.Empty, unknown B] give
				// [subclass A, Empty, Empty].
				for(int i = 0; i < IncompatibleWithIDs.Count; i++)
				{
					if( IncompatibleWithIDs[i] != Guid.Empty)
					{
						CharacterSubClassGameData thisIncompatibleWith = gameDataManager.GetGameDataObject(IncompatibleWithIDs[i]) as CharacterSubClassGameData;
						if( thisIncompatibleWith != null )
						{
							IncompatibleWith.Add(  thisIncompatibleWith );
						}
						else
						{
							IncompatibleWith.Add( CharacterSubClassGameData.Empty );
						}
					}
					else
					{
						IncompatibleWith.Add( CharacterSubClassGameData.Empty );
					}
				}
			}
		}
		
		static CharacterSubClassComponent s_empty;

		/// <summary>
		/// Lazily creates one shared placeholder on first access and returns it ever after.
		/// UpdateReferences falls back to the CharacterSubClassGameData counterpart, not to this
		/// component.
		/// </summary>
		public static CharacterSubClassComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new CharacterSubClassComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}
		
		/// <summary>
		/// Sets the text IDs to -1 rather than the 0 a fresh instance gets, and fills the object
		/// references with non-null placeholders. IncompatibleWithIDs stays null.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			ForClass = CharacterClassGameData.Empty;
			IncompatibleWith = new List<CharacterSubClassGameData>();
			DisplayName = -1;
			SummaryText = -1;
			DescriptionText = -1;
			DescriptionTextTactical = -1;
		}
		
		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read())
			{
				if(jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propertyName = (string)jsonReader.Value;
					if( propertyName.Equals("DisplayName"))
					{
						DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if( propertyName.Equals("SummaryText"))
					{
						SummaryText = jsonReader.ReadAsInt32().Value;
					}
					else if( propertyName.Equals("DescriptionText"))
					{
						DescriptionText = jsonReader.ReadAsInt32().Value;
					}
					else if( propertyName.Equals("DescriptionTextTactical"))
					{
						DescriptionTextTactical = jsonReader.ReadAsInt32().Value;
					}
					else if( propertyName.Equals("ForClassID"))
					{
						// new Guid throws FormatException for a malformed string and
						// ArgumentNullException when the JSON value is null.
						this.ForClassID = new Guid(jsonReader.ReadAsString());
					}
					else if( propertyName.Equals("HideInCharacterCreation"))
					{
						// bool.Parse accepts "true" or "false" in any letter case, with
						// surrounding whitespace allowed. Any other text throws FormatException.
						this.HideInCharacterCreation = bool.Parse(jsonReader.ReadAsString());
					}
					else if( propertyName.Equals("BonusFirstLevelProficiencies"))
					{
						this.BonusFirstLevelProficiencies = jsonReader.ReadAsInt32().Value;
					}
					else if( propertyName.Equals("MaximumProficiencies"))
					{
						this.MaximumProficiencies = jsonReader.ReadAsInt32().Value;
					}
					else if( propertyName.Equals("IncompatibleWithIDs"))
					{
						this.IncompatibleWithIDs = GameDataObject.ParseGuidArray(jsonReader);	
					}
				}
				else if(jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
