/*
 * Describes a phrase ability with an icon, localized name and description, a class, a level, a
 * defense, status effects and a hostile attack. Parse stores plain values and raw GUIDs.
 * UpdateReferences then turns the GUIDs into game-data objects, using each type's Empty
 * placeholder when a lookup fails. Code that reads AbilityClass, HostileAttack or the two lists
 * depends on UpdateReferences having run after Parse. Both the name and the description read from
 * the Abilities string table.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
	public class PhraseComponent : GameDataComponent
	{
		private static PhraseComponent s_empty;

		public PhraseComponent( )
		{
		}

		public static PhraseComponent Empty
		{
			get
			{
				if( s_empty == null )
				{
					s_empty = new PhraseComponent();
					s_empty.InitEmptyComponent();
				}

				return s_empty;
			}
		}

		public string Icon { get; private set; }
		public int DisplayName { get; private set; }
		public StringTableType DisplayNameStringTable
		{
			get
			{
				return StringTableType.Abilities;
			}
		}
	
		public string GetDisplayName()
		{
			return StringTableManager.GetText( StringTableType.Abilities, DisplayName );
		}

		public string GetDisplayName( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.Abilities, DisplayName, gender );
		}
		public CharacterClassGameData AbilityClass { get; private set; }
		public System.Guid AbilityClassID { get; private set; }
		public int Description { get; private set; }
		public StringTableType DescriptionStringTable
		{
			get
			{
				return StringTableType.Abilities;
			}
		}
	
		public string GetDescription()
		{
			return StringTableManager.GetText( StringTableType.Abilities, Description );
		}

		public string GetDescription( Gender gender )
		{
			return StringTableManager.GetText( StringTableType.Abilities, Description, gender );
		}
		public ChatterAbilityVocalization Vocalization { get; private set; }
		public int Level { get; private set; }
		public DefenseType DefendedBy { get; private set; }
		public List<KeywordGameData> StatusEffectKeywords { get; private set; }
		public List<System.Guid> StatusEffectKeywordsIDs { get; private set; }
		public List<StatusEffectGameData> StatusEffects { get; private set; }
		public List<System.Guid> StatusEffectsIDs { get; private set; }
		public AttackBaseGameData HostileAttack { get; private set; }
		public System.Guid HostileAttackID { get; private set; }
		public string OnChanterVisualEffectPath { get; private set; }
		public EffectAttachType ChanterVisualEffectAttach { get; private set; }

		/// <summary>
		/// The two single references always end up non-null. The two lists are rebuilt each call,
		/// with one entry per ID in the same order as the ID list.
		/// </summary>
		public override void UpdateReferences( IGameDataProvider gameDataManager )
		{
			// The as cast turns an object of the wrong type into null, so a mismatched ID also
			// falls back to Empty.
			AbilityClass = gameDataManager.GetGameDataObject( this.AbilityClassID ) as CharacterClassGameData;
			if( AbilityClass == null )
			{
				AbilityClass = CharacterClassGameData.Empty;
			}

			HostileAttack = gameDataManager.GetGameDataObject( this.HostileAttackID ) as AttackBaseGameData;
			if( HostileAttack == null )
			{
				HostileAttack = AttackBaseGameData.Empty;
			}

			StatusEffectKeywords = new List<KeywordGameData>();
			// A missing ID list (key absent from JSON) leaves the resolved list empty instead of
			// throwing.
			if( this.StatusEffectKeywordsIDs != null )
			{
				for( int i = 0; i < this.StatusEffectKeywordsIDs.Count; ++i )
				{
					// Blank IDs skip the lookup but still add an Empty entry. For example, IDs
					// [K1, Empty] give [K1's keyword, KeywordGameData.Empty], so the indexes still
					// line up.
					if( this.StatusEffectKeywordsIDs[i] != System.Guid.Empty )
					{
						KeywordGameData reference = gameDataManager.GetGameDataObject( this.StatusEffectKeywordsIDs[i] ) as KeywordGameData;
						if( reference != null )
						{
							StatusEffectKeywords.Add( reference );
						}
						else
						{
							StatusEffectKeywords.Add( KeywordGameData.Empty );
						}
					}
					else
					{
						StatusEffectKeywords.Add( KeywordGameData.Empty );
					}
				}
			}

			// Same pattern as the keywords: a fresh list and Empty for blank or unresolved IDs.
			StatusEffects = new List<StatusEffectGameData>();
			if( this.StatusEffectsIDs != null )
			{
				for( int i = 0; i < this.StatusEffectsIDs.Count; ++i )
				{
					if( this.StatusEffectsIDs[i] != System.Guid.Empty )
					{
						StatusEffectGameData reference = gameDataManager.GetGameDataObject( this.StatusEffectsIDs[i] ) as StatusEffectGameData;
						if( reference != null )
						{
							StatusEffects.Add( reference );
						}
						else
						{
							StatusEffects.Add( StatusEffectGameData.Empty );
						}
					}
					else
					{
						StatusEffects.Add( StatusEffectGameData.Empty );
					}
				}
			}
		}

		/// <summary>
		/// Sets the resolved references and lists so the shared Empty instance never holds null for
		/// them; the ID lists and string paths stay null.
		/// </summary>
		protected override void InitEmptyComponent()
		{
			AbilityClass = CharacterClassGameData.Empty;
			HostileAttack = AttackBaseGameData.Empty;
			StatusEffectKeywords = new List<KeywordGameData>();
			StatusEffects = new List<StatusEffectGameData>();
			DisplayName = -1;
			Description = -1;
		}

		/// <summary>
		/// Each matched key reads its value immediately; keys the code doesn't recognise fall
		/// through to continue, and their values are passed over by later Read calls.
		/// </summary>
		public override void Parse( JsonTextReader jsonReader )
		{
			while( jsonReader.Read() )
			{
				if( jsonReader.TokenType == JsonToken.PropertyName )
				{
					string text = jsonReader.Value as string;
					if( text.Equals( "Icon" ) )
					{
						Icon = jsonReader.ReadAsString();
					}
					else if( text.Equals( "DisplayName" ) )
					{
						DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals( "AbilityClassID" ) )
					{
						// new Guid throws on null or malformed text, which ends this parse.
						AbilityClassID = new System.Guid( jsonReader.ReadAsString() );
					}
					else if( text.Equals( "Description" ) )
					{
						Description = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals( "Vocalization" ) )
					{
						// Enum.Parse needs a member name, matched with case sensitivity, or a
						// numeric string, and throws on any other text. The same holds for
						// DefendedBy and ChanterVisualEffectAttach.
						Vocalization = (ChatterAbilityVocalization)System.Enum.Parse(typeof( ChatterAbilityVocalization ), jsonReader.ReadAsString());
					}
					else if( text.Equals( "Level" ) )
					{
						Level = jsonReader.ReadAsInt32().Value;
					}
					else if( text.Equals( "DefendedBy" ) )
					{
						DefendedBy = (DefenseType)System.Enum.Parse(typeof( DefenseType ), jsonReader.ReadAsString());
					}
					else if( text.Equals( "StatusEffectKeywordsIDs" ) )
					{
						StatusEffectKeywordsIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if( text.Equals( "StatusEffectsIDs" ) )
					{
						StatusEffectsIDs = GameDataObject.ParseGuidArray(jsonReader);
					}
					else if( text.Equals( "HostileAttackID" ) )
					{
						HostileAttackID = new System.Guid( jsonReader.ReadAsString() );
					}
					else if( text.Equals( "OnChanterVisualEffectPath" ) )
					{
						OnChanterVisualEffectPath = jsonReader.ReadAsString();
					}
					else if( text.Equals( "ChanterVisualEffectAttach" ) )
					{
						ChanterVisualEffectAttach = (EffectAttachType)System.Enum.Parse(typeof( EffectAttachType ), jsonReader.ReadAsString());
					}
					continue;
				}
				if( jsonReader.TokenType == JsonToken.EndObject )
					break;
			}
		}
	}
}
