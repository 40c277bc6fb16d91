/*
 * Describes a culture. It holds three string-table IDs, an icon string, six attribute values and a
 * list of background GUIDs, all read from one JSON object by Parse. UpdateReferences turns the
 * GUID list into a list of BackgroundGameData whose positions match the IDs one for one. Missing
 * or blank IDs get BackgroundGameData.Empty in their slot instead of being dropped. The summary
 * text comes from the Cyclopedia string table, while the name and description come from Gui.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
    public class CultureComponent : GameDataComponent
    {
        #region Empty

        /// <summary>
        /// Created on first read of Empty and shared afterwards.
        /// </summary>
        private static CultureComponent s_empty;
        public CultureComponent() : base()
        {

        }

        public static CultureComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CultureComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        #endregion Empty

        #region Fields
        /// <summary>
        /// A Gui string-table ID, resolved by GetDisplayName.
        /// </summary>
        public int DisplayName { get; private set; }

        public StringTableType DisplayNameStringTable { get { return StringTableType.Gui; } }

        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName);
        }

        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
        }

        public int SummaryText { get; private set; }

        /// <summary>
        /// Summary text is resolved from Cyclopedia, unlike DisplayName and DescriptionText, which
        /// use Gui.
        /// </summary>
        public StringTableType SummaryTextStringTable { get { return StringTableType.Cyclopedia; } }

        public string GetSummaryText()
        {
            return StringTableManager.GetText(StringTableType.Cyclopedia, SummaryText);
        }

        public string GetSummaryText(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Cyclopedia, SummaryText, gender);
        }
        public int DescriptionText { get; private set; }

        /// <summary>
        /// Gui, the same table both GetDescriptionText overloads read from.
        /// </summary>
        public StringTableType DescriptionTextStringTable { get { return StringTableType.Gui; } }

        public string GetDescriptionText()
        {
            return StringTableManager.GetText(StringTableType.Gui, DescriptionText);
        }

        public string GetDescriptionText(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, DescriptionText, gender);
        }
        /// <summary>
        /// Stored exactly as read; null if the key is absent.
        /// </summary>
        public string Icon { get; private set; }
        /// <summary>
        /// These six values are copied straight from the JSON with no range check, and each stays 0
        /// if its key is absent.
        /// </summary>
        public int Resolve { get; private set; }
        public int Might { get; private set; }
        public int Dexterity { get; private set; }
        public int Intellect { get; private set; }
        public int Constitution { get; private set; }
        public int Perception { get; private set; }

        /// <summary>
        /// Built by UpdateReferences, one entry per ID, so entry i always matches
        /// CharacterCreationBackgroundsIDs[i].
        /// </summary>
        public List<BackgroundGameData> CharacterCreationBackgrounds { get; private set; }
        /// <summary>
        /// Null until Parse sees the key. A null list leaves the resolved list empty rather than
        /// failing.
        /// </summary>
        public List<Guid> CharacterCreationBackgroundsIDs { get; private set; }
        #endregion Fields

        #region Functions

        /// <summary>
        /// Rebuilds the list from scratch on each call, so calling it again does not duplicate
        /// entries. For example, IDs [A, Guid.Empty, X], where only A resolves to a background,
        /// become [background A, Empty, Empty].
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            //charactercreationbackgrounds
            CharacterCreationBackgrounds = new List<BackgroundGameData>();
            if (CharacterCreationBackgroundsIDs != null)
            {
                for (int i = 0; i < CharacterCreationBackgroundsIDs.Count; ++i)
                {
                    // Guid.Empty is not looked up; it gets a placeholder so later entries keep
                    // their index.
                    if (CharacterCreationBackgroundsIDs[i] != Guid.Empty)
                    {
                        BackgroundGameData background = gameDataManager.GetGameDataObject(CharacterCreationBackgroundsIDs[i]) as BackgroundGameData;
                        if (background != null)
                        {
                            CharacterCreationBackgrounds.Add(background);
                        }
                        else
                        {
                            // An ID that is unknown or belongs to another kind of object also gets
                            // BackgroundGameData.Empty, which keeps the list the same length as
                            // the IDs.
                            CharacterCreationBackgrounds.Add(BackgroundGameData.Empty);
                        }
                    }
                    else
                    {
                        CharacterCreationBackgrounds.Add(BackgroundGameData.Empty);
                    }
                }
            }
        }

        protected override void InitEmptyComponent()
        {
            // The Empty instance gets an empty list and -1 for all three text IDs.
            CharacterCreationBackgrounds = new List<BackgroundGameData>();
            DisplayName = -1;
            SummaryText = -1;
            DescriptionText = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Move through the JSON data until we reach the end of the current object
            while (jsonReader.Read())
            {
                // Only process the property names - we skip over any other token
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    // Get the name of the JSON property
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("DisplayName"))
                    {
                        DisplayName = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("SummaryText"))
                    {
                        SummaryText = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("DescriptionText"))
                    {
                        DescriptionText = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("Icon"))
                    {
                        Icon = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("Resolve"))
                    {
                        Resolve = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("Might"))
                    {
                        Might = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("Dexterity"))
                    {
                        Dexterity = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("Intellect"))
                    {
                        Intellect = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("Constitution"))
                    {
                        Constitution = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("Perception"))
                    {
                        Perception = (int)jsonReader.ReadAsInt32();
                    }
                    else if (propertyName.Equals("CharacterCreationBackgroundsIDs"))
                    {
                        // Replaces any list parsed earlier; the GUIDs are resolved later by
                        // UpdateReferences.
                        CharacterCreationBackgroundsIDs = ParseGuidArray(jsonReader);
                    }
                }
                // Stop when we have reached the end of the entry
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Returns at the first EndObject token this loop reaches.
                    return;
                }
            }
        }
        #endregion Functions
    }
}
