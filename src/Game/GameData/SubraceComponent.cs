/*
 * Holds one subrace's settings read from a JSON object: its Subrace value, a race reference, hair
 * and face-customization flags, three string-table indices and a list of optional ability
 * references. Parse fills in the raw values and GUIDs from the reader. UpdateReferences then turns
 * those GUIDs into game data objects through the provider, so it must run after Parse. Any GUID
 * that cannot be resolved is replaced by the matching Empty object rather than null. Text is
 * looked up on demand by passing a stored index and a fixed string table to StringTableManager.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
	/// <summary>
	/// Component containing data about the speaker subrace
	/// </summary>
	public class SubraceComponent : Onyx.GameDataComponent
	{
		private static SubraceComponent s_empty = null;

		public SubraceComponent() { }

		/// <summary>
		/// Built on first access with InitEmptyComponent applied, then the same instance is
		/// returned to every later caller, so its members are shared by all who fall back to it.
		/// </summary>
		public static SubraceComponent Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new SubraceComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

		private Subrace m_type;
		public Subrace Type
		{
			get { return m_type; }
			private set { m_type = value; }
		}

		/// <summary>
		/// Resolved from RaceID in UpdateReferences, and null on a parsed instance until that runs.
		/// </summary>
		private RaceGameData m_race = null;
		public RaceGameData Race
		{
			get { return m_race; }
			private set { m_race = value; }
		}
		private System.Guid m_raceID;
		public System.Guid RaceID
		{
			get { return m_raceID; }
			private set { m_raceID = value; }
		}

		private bool m_bCanHaveHair = false;
		public bool CanHaveHair
		{
			get { return m_bCanHaveHair; }
			private set { m_bCanHaveHair = value; }
		}
		private bool m_bHasFaceCustomization = false;
		public bool HasFaceCustomization
		{
			get { return m_bHasFaceCustomization; }
			private set { m_bHasFaceCustomization = value; }
		}

		/// <summary>
		/// Holds an index into the Gui string table, not the text itself; the Empty instance uses
		/// -1, and a parsed instance keeps 0 when the key is absent.
		/// </summary>
		private int m_DisplayNameStringIndex = 0;
		public int DisplayName
		{
			get { return m_DisplayNameStringIndex; }
			private set { m_DisplayNameStringIndex = value; }
		}
		public StringTableType DisplayNameStringTable
		{
			get { return StringTableType.Gui; }
		}
		public string GetDisplayName()
		{
			return StringTableManager.GetText(StringTableType.Gui, DisplayName);
		}
		public string GetDisplayName(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
		}

		private int m_SummaryTextStringIndex = 0;
		public int SummaryText
		{
			get { return m_SummaryTextStringIndex; }
			private set { m_SummaryTextStringIndex = value; }
		}
		/// <summary>
		/// Unlike the display name and description, the summary is looked up in the Cyclopedia
		/// table.
		/// </summary>
		public StringTableType SummaryTextStringTable
		{
			get { return StringTableType.Cyclopedia; }
		}
		public string GetSummaryText()
		{
			return StringTableManager.GetText(StringTableType.Cyclopedia, SummaryText);
		}
		public string GetSummaryText(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Cyclopedia, SummaryText, gender);
		}

		private int m_descriptionStringIndex = 0;
		public int DescriptionText
		{
			get { return m_descriptionStringIndex; }
			private set { m_descriptionStringIndex = value; }
		}
		public StringTableType DescriptionTextStringTable
		{
			get { return StringTableType.Gui; }
		}
		public string GetDescriptionText()
		{
			return StringTableManager.GetText(StringTableType.Gui, DescriptionText);
		}
		public string GetDescriptionText(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Gui, DescriptionText, gender);
		}
			
		/// <summary>
		/// Rebuilt by UpdateReferences with one entry per ID, so index i here matches index i in
		/// OptionalAbilityReferencesIDs.
		/// </summary>
		private List<ProgressionUnlockableGameData> m_optionalAbilityReferences = null;
		public List<ProgressionUnlockableGameData> OptionalAbilityReferences
		{
			get { return m_optionalAbilityReferences; }
			private set { m_optionalAbilityReferences = value; }
		}
		private List<System.Guid> m_optionalAbilityReferencesIDs;
		public List<System.Guid> OptionalAbilityReferencesIDs
		{
			get { return m_optionalAbilityReferencesIDs; }
			private set { m_optionalAbilityReferencesIDs = value; }
		}

		public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
		{
			Race = gameDataManager.GetGameDataObject(RaceID) as RaceGameData;
			if (Race == null)
			{
				Race = RaceGameData.Empty;
			}

			// A fresh list is made on each call, so calling again does not append duplicates; when
			// no IDs were parsed the list ends up empty.
			OptionalAbilityReferences = new List<ProgressionUnlockableGameData>( );
			if( OptionalAbilityReferencesIDs != null ) 
			{
				for( int i = 0; i < OptionalAbilityReferencesIDs.Count; i++ )
				{
					// Empty and unresolved GUIDs still get a placeholder so positions stay
					// aligned: IDs [A, Guid.Empty, X] with X unknown give [A's data, Empty,
					// Empty].
					if (OptionalAbilityReferencesIDs[i] != System.Guid.Empty)
					{
						ProgressionUnlockableGameData unlockableGameData = gameDataManager.GetGameDataObject(OptionalAbilityReferencesIDs[i]) as ProgressionUnlockableGameData;
						if (unlockableGameData != null)
						{
							OptionalAbilityReferences.Add(unlockableGameData);
						}
						else
						{
							OptionalAbilityReferences.Add(ProgressionUnlockableGameData.Empty);
						}
					}
					else
					{
						OptionalAbilityReferences.Add(ProgressionUnlockableGameData.Empty);
					}
				}
			}
		}

		protected override void InitEmptyComponent()
		{
			Race = RaceGameData.Empty;
			OptionalAbilityReferences = new List<ProgressionUnlockableGameData>();
			DisplayName = -1;
			SummaryText = -1;
			DescriptionText = -1;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string propName = jsonReader.Value as string;
					if (propName.Equals("Type"))
					{
						// Enum.Parse is case-sensitive here and throws on a name that is not a
						// Subrace member.
						Type = (Subrace)System.Enum.Parse(typeof(Subrace), jsonReader.ReadAsString());
					}
					else if (propName.Equals("RaceID"))
					{
						RaceID = new System.Guid(jsonReader.ReadAsString());
					}
					else if (propName.Equals("CanHaveHair"))
					{
						CanHaveHair = bool.Parse(jsonReader.ReadAsString());
					}
					else if (propName.Equals("HasFaceCustomization"))
					{
						HasFaceCustomization = bool.Parse(jsonReader.ReadAsString());
					}
					else if (propName.Equals("DisplayName"))
					{
						// ReadAsInt32 returns a nullable int, so a null JSON value makes .Value
						// throw.
						DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("SummaryText"))
					{
						SummaryText = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("DescriptionText"))
					{
						DescriptionText = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("OptionalAbilityReferencesIDs"))
					{
						OptionalAbilityReferencesIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					// Stops at the end of this component's object and leaves the reader on its
					// closing token.
					break;
				}
			}
		}
	}
}
