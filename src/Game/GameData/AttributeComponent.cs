/*
 * Describes a character attribute: its type, icon, a glossary link and four localized texts. The
 * texts are stored as numeric string-table ids, not as text. Parse fills the ids and the glossary
 * Guid from JSON. UpdateReferences then swaps the Guid for the resolved glossary object. Each Get
 * method turns an id into text by looking it up in the Gui string table, optionally by gender.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class AttributeComponent : GameDataComponent
    {

        private static AttributeComponent s_empty;

        public AttributeComponent()
            : base()
        {
        }

        public static AttributeComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttributeComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }


        public AttributeType Type { get; private set; }
        
        /// <summary>
        /// A numeric key into the Gui string table. It is looked up again on every call to
        /// GetDisplayName, so the text is never cached here.
        /// </summary>
        public int DisplayName { get; private set; }
        /// <summary>
        /// Each of these table getters reports Gui, which matches the table hard-coded in the Get
        /// methods beside it. If one is changed and the other is not, callers that use the reported
        /// table will read a different entry than the Get methods do.
        /// </summary>
        public StringTableType DisplayNameStringTable
        {
            get {return StringTableType.Gui;}
        }

        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName);
        }

        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
        }
        
        public int ShortName { get; private set; }
        public StringTableType ShortNameStringTable
        {
            get {return StringTableType.Gui;}
        }

        public string GetShortName()
        {
            return StringTableManager.GetText(StringTableType.Gui, ShortName);
        }

        public string GetShortName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, ShortName, gender);
        }
        
        public int Description { get; private set; }
        public StringTableType DescriptionStringTable
        {
            get {return StringTableType.Gui;}
        }

        public string GetDescription()
        {
            return StringTableManager.GetText(StringTableType.Gui, Description);
        }

        public string GetDescription(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, Description, gender);
        }
        
        public int BonusesFormatString { get; private set; }
        public StringTableType BonusesFormatStringStringTable
        {
            get {return StringTableType.Gui;}
        }

        public string GetBonusesFormatString()
        {
            return StringTableManager.GetText(StringTableType.Gui, BonusesFormatString);
        }

        public string GetBonusesFormatString(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, BonusesFormatString, gender);
        }
        
        public string Icon { get; private set; }
        public GlossaryEntryGameData GlossaryEntry { get; private set; }
        public Guid GlossaryEntryID { get; private set; }


		/// <summary>
		/// Must run after Parse, because it resolves GlossaryEntryID. If that id finds nothing, or
		/// finds an object that is not a GlossaryEntryGameData, GlossaryEntry falls back to the
		/// shared empty entry instead of staying null.
		/// </summary>
		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
            GlossaryEntry = gameDataManager.GetGameDataObject(GlossaryEntryID) as GlossaryEntryGameData;
            if (GlossaryEntry == null)
            {
                GlossaryEntry = GlossaryEntryGameData.Empty;
            }

		}

        /// <summary>
        /// Gives the shared Empty instance -1 for all four text ids and the empty glossary entry.
        /// Type and Icon keep their default values.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            GlossaryEntry = GlossaryEntryGameData.Empty;
            DisplayName = -1;
            ShortName = -1;
            Description = -1;
            BonusesFormatString = -1;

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
						// Enum.Parse is case-sensitive here and throws ArgumentException for a
						// name that AttributeType does not define. It also accepts a numeric
						// string.
						Type = (AttributeType)Enum.Parse(typeof(AttributeType), jsonReader.ReadAsString());
					}
					else if (propName.Equals("DisplayName"))
					{
						DisplayName = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("ShortName"))
					{
						ShortName = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("Description"))
					{
						Description = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("BonusesFormatString"))
					{
						BonusesFormatString = jsonReader.ReadAsInt32().Value;
					}
					else if (propName.Equals("Icon"))
					{
						Icon = jsonReader.ReadAsString();
					}
					else if (propName.Equals("GlossaryEntryID"))
					{
                        // new Guid throws FormatException on a malformed string and
                        // ArgumentNullException when ReadAsString returns null for a JSON null.
                        GlossaryEntryID = new Guid(jsonReader.ReadAsString());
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
