/*
 * Describes a skill: string-table IDs for its name and description, an icon, whether it is active,
 * and links to an audio event list and a glossary entry. Parse reads the raw values and the two
 * linked IDs from JSON; UpdateReferences must run afterwards to resolve those IDs into objects,
 * falling back to each type's Empty. The text getters resolve their IDs through the Gui string
 * table. Empty is a lazily built shared instance whose links are Empty objects and whose text IDs
 * are -1.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class SkillComponent : GameDataComponent
    {
        private static SkillComponent s_empty = null;

        public SkillComponent() { }

        public static SkillComponent Empty
        {
            get 
            {
                if (s_empty == null)
                {
                    s_empty = new SkillComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public int DisplayName
        {
            get;
            private set;
        }

        public StringTableType DisplayNameStringTable
        {
            get { return StringTableType.Gui; }
        }

        public string GetDisplayName()
        {
            // Resolves the name ID through the Gui table, matching DisplayNameStringTable.
            return StringTableManager.GetText(StringTableType.Gui, DisplayName);
        }

        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
        }

        public int Description
        {
            get;
            private set;
        }

        public StringTableType DescriptionStringTable
        {
            get { return StringTableType.Gui; }
        }

        public string GetDescription()
        {
            // Resolves the description ID through the Gui table, matching DescriptionStringTable.
            return StringTableManager.GetText(StringTableType.Gui, Description);
        }

        public string GetDescription(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, Description, gender);
        }

        public string Icon
        {
            get;
            private set;
        }

        public bool ActiveSkill
        {
            get;
            private set;
        }

        public SkillAudioEventListGameData AudioEventList
        {
            get;
            private set;
        }

        /// <summary>
        /// Raw ID from Parse; AudioEventList holds the object it resolves to.
        /// </summary>
        public Guid AudioEventListID
        {
            get;
            private set;
        }

        public GlossaryEntryGameData GlossaryEntry
        {
            get;
            private set;
        }

        public Guid GlossaryEntryID
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads the IDs that Parse stored, so it must run after Parse; a link whose ID does not
        /// resolve to the expected type becomes that type's Empty, so neither link is null
        /// afterwards.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            AudioEventList = gameDataManager.GetGameDataObject(AudioEventListID) as SkillAudioEventListGameData;
            if (AudioEventList == null)
            {
                AudioEventList = SkillAudioEventListGameData.Empty;
            }

            GlossaryEntry = gameDataManager.GetGameDataObject(GlossaryEntryID) as GlossaryEntryGameData;
            if (GlossaryEntry == null)
            {
                GlossaryEntry = GlossaryEntryGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            // The empty instance mirrors what UpdateReferences yields when nothing resolves, and
            // sets both text IDs to -1 rather than 0.
            AudioEventList = SkillAudioEventListGameData.Empty;
            GlossaryEntry = GlossaryEntryGameData.Empty;
            DisplayName = -1;
            Description = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("DisplayName"))
                    {
                        // A JSON null makes .Value throw, so the text IDs must be numbers in the
                        // data.
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Description"))
                    {
                        Description = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Icon"))
                    {
                        Icon = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("ActiveSkill"))
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws on
                        // any other text.
                        ActiveSkill = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AudioEventListID"))
                    {
                        // The Guid constructor throws on a null or badly formatted string; the
                        // glossary ID below is read the same way.
                        AudioEventListID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("GlossaryEntryID"))
                    {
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
