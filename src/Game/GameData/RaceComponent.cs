/*
 * Describes a race: its Race type, whether it is kith, four localized text ids with lookups, an
 * icon string, six attribute values and the subraces offered at character creation. Each Get
 * method reads its text id from a fixed string table through StringTableManager every time it is
 * called. DisplayName, DisplayNamePlural and DescriptionText use the Gui table, and SummaryText
 * uses Cyclopedia. The gendered overloads also pass the gender through. Parse fills the scalar
 * values and the subrace IDs, and UpdateReferences builds the subrace list in the same order as
 * the IDs.
 */
using System;
using Onyx;
using System.Collections.Generic;

namespace Game.GameData
{
	public class RaceComponent : GameDataComponent
	{
		/// <summary>
		/// Backing field for Empty, created on first access.
		/// </summary>
		static RaceComponent s_empty;
		public RaceComponent()
		{
		}
		public static RaceComponent Empty
		{
			get
			{
				if ( s_empty == null ) {
					s_empty = new RaceComponent();
					s_empty.InitEmptyComponent();
				}
				return s_empty;
			}
		}

        public Race Type { get; private set; }
        public bool IsKith { get; private set; }
        /// <summary>
        /// Integer id into the Gui string table. It is -1 on the Empty instance.
        /// </summary>
        public int DisplayName { get; private set; }
        /// <summary>
        /// Names the same table that GetDisplayName uses. The getters hard-code the table instead
        /// of reading this property, so a change to one must be made in both places.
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
        public int DisplayNamePlural { get; private set; }
        public StringTableType DisplayNamePluralStringTable
        {
            get { return StringTableType.Gui; }
        }
        public string GetDisplayNamePlural()
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayNamePlural);
        }
        public string GetDisplayNamePlural( Gender gender )
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayNamePlural, gender);
        }
        /// <summary>
        /// The only text id here that is looked up in the Cyclopedia table rather than Gui.
        /// </summary>
        public int SummaryText { get; private set; }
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
        public int DescriptionText { get; private set; }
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
        /// <summary>
        /// Stored exactly as the JSON string gives it; nothing here checks or loads it.
        /// </summary>
        public string Icon { get; private set; }
        /// <summary>
        /// Each of these six attributes is read as an integer. An absent property leaves it at 0,
        /// and no range is enforced.
        /// </summary>
        public int Resolve { get; private set; }
        public int Might { get; private set; }
        public int Dexterity { get; private set; }
        public int Intellect { get; private set; }
        public int Constitution { get; private set; }
        public int Perception { get; private set; }
        /// <summary>
        /// Built by UpdateReferences, with one entry for each ID at the same index.
        /// </summary>
        public List<SubraceGameData> CharacterCreationSubraces { get; private set; }
        public List<Guid> CharacterCreationSubracesIDs { get; private set; }

        /// <summary>
        /// Creates a new list on each call, so repeated calls do not add duplicates. For example,
        /// IDs [A, Guid.Empty, B], where B is unknown or not a subrace, give [subrace A,
        /// SubraceGameData.Empty, SubraceGameData.Empty].
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            CharacterCreationSubraces = new List<SubraceGameData>();
            // When the JSON had no subrace IDs this list is null, and the result is an empty
            // subrace list.
            if( CharacterCreationSubracesIDs != null ) {
                for( int itr = 0; itr < CharacterCreationSubracesIDs.Count; ++itr ) {
                    // A Guid.Empty entry skips the lookup but still adds an empty subrace, which
                    // keeps the positions aligned.
                    if( CharacterCreationSubracesIDs[itr] != Guid.Empty ) {
                        SubraceGameData gameDataObject = gameDataManager.GetGameDataObject( CharacterCreationSubracesIDs[itr] ) as SubraceGameData;
                        if( gameDataObject != null )
                            CharacterCreationSubraces.Add( gameDataObject );
                        else
                            CharacterCreationSubraces.Add( SubraceGameData.Empty );

                    } else {
                        CharacterCreationSubraces.Add( SubraceGameData.Empty );
                    }
                }
            }
        }
        /// <summary>
        /// Sets -1 for all four text ids. CharacterCreationSubracesIDs stays null, which
        /// UpdateReferences accepts.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            CharacterCreationSubraces = new List<SubraceGameData>();
            DisplayName = -1;
            DisplayNamePlural = -1;
            SummaryText = -1;
            DescriptionText = -1;
        }
        /// <summary>
        /// Reads until this object's EndObject. ReadAsInt32().Value throws on a null value. IsKith
        /// goes through bool.Parse, which accepts true or false in any letter case and throws on
        /// other text.
        /// </summary>
        public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    // The Race name is matched case-sensitively by Enum.Parse, which throws for a
                    // name that Race lacks.
                    if (name.Equals("Type", StringComparison.Ordinal))
                        this.Type = (Race)Enum.Parse(typeof(Race), jsonReader.ReadAsString());
                    else if (name.Equals("IsKith", StringComparison.Ordinal))
                        this.IsKith = bool.Parse(jsonReader.ReadAsString());
                    else if (name.Equals("DisplayName", StringComparison.Ordinal))
                        this.DisplayName = jsonReader.ReadAsInt32().Value;
                    else if (name.Equals("DisplayNamePlural", StringComparison.Ordinal))
                        this.DisplayNamePlural = jsonReader.ReadAsInt32().Value;
                    else if (name.Equals("SummaryText", StringComparison.Ordinal))
                        this.SummaryText = jsonReader.ReadAsInt32().Value;
                    else if (name.Equals("DescriptionText", StringComparison.Ordinal))
                        this.DescriptionText = jsonReader.ReadAsInt32().Value;
                    else if (name.Equals("Icon", StringComparison.Ordinal))
                        this.Icon = jsonReader.ReadAsString();
                    else if (name.Equals("Resolve", StringComparison.Ordinal))
                        this.Resolve = jsonReader.ReadAsInt32().Value;
                    else if (name.Equals("Might", StringComparison.Ordinal))
                        this.Might = jsonReader.ReadAsInt32().Value;
                    else if (name.Equals("Dexterity", StringComparison.Ordinal))
                        this.Dexterity = jsonReader.ReadAsInt32().Value;
                    else if (name.Equals("Intellect", StringComparison.Ordinal))
                        this.Intellect = jsonReader.ReadAsInt32().Value;
                    else if (name.Equals("Constitution", StringComparison.Ordinal))
                        this.Constitution = jsonReader.ReadAsInt32().Value;
                    else if (name.Equals("Perception", StringComparison.Ordinal))
                        this.Perception = jsonReader.ReadAsInt32().Value;
                    else if (name.Equals("CharacterCreationSubracesIDs", StringComparison.Ordinal))
                        this.CharacterCreationSubracesIDs = GameDataObject.ParseGuidArray(jsonReader);
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject) break;
            }
        }
	}
}
