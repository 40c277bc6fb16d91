/*
 * Holds one custom AI definition loaded from game data: string-table IDs for its name, its older
 * name and its description, the character classes it supports, and its conditional action sets.
 * Parse fills the raw values, including the class GUIDs, from a JSON object. UpdateReferences must
 * run afterwards to turn those GUIDs into class objects and to let each action set resolve its own
 * references. A shared Empty instance, built on first use, stands in with -1 string IDs and empty
 * collections.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System.Collections.Generic;
    using System;
    using UnityEngine;

    public class CustomAIDefinitionComponent : GameDataComponent
    {
        static CustomAIDefinitionComponent s_empty;

        /// <summary>
        /// Placeholder created once on first access and then shared by every caller;
        /// InitEmptyComponent gives it -1 string IDs and empty collections, so callers get an
        /// object to read instead of null.
        /// </summary>
        public static CustomAIDefinitionComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CustomAIDefinitionComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        #region Strings

        public int DisplayName
        {
            get;
            private set;
        }
        /// <summary>
        /// Names the table that GetDisplayName reads, so code that stores the ID and the table
        /// separately looks the text up in the same place.
        /// </summary>
        public StringTableType DisplayNameStringTable
        {
            get
            {
                return StringTableType.CustomAI;
            }
        }
        public string GetDisplayName()
        {
              return StringTableManager.GetText(StringTableType.CustomAI, DisplayName);
        }
        public string GetDisplayName(Gender gender)
        {
              return StringTableManager.GetText(StringTableType.CustomAI, DisplayName, gender);
        }

        public int DisplayNameOld { get; private set; }
        /// <summary>
        /// The older name lives in the Gui table, not CustomAI, so this ID is only meaningful
        /// together with that table.
        /// </summary>
        public StringTableType DisplayNameOldStringTable
        {
            get
            {
                return StringTableType.Gui;
            }
        }
        public string GetDisplayNameOld()
        {
              return StringTableManager.GetText(StringTableType.Gui, DisplayNameOld);
        }
        public string GetDisplayNameOld(Gender gender)
        {
              return StringTableManager.GetText(StringTableType.Gui, DisplayNameOld, gender);
        }

        public int Description
        {
            get;
            private set;
        }
        public StringTableType DescriptionStringTable
        {
            get
            {
                return StringTableType.CustomAI;
            }
        }
        public string GetDescription()
        {
              return StringTableManager.GetText(StringTableType.CustomAI, Description);
        }
        public string GetDescription(Gender gender)
        {
              return StringTableManager.GetText(StringTableType.CustomAI, Description, gender);
        }
        #endregion

        public List<CharacterClassGameData> SupportedClasses
        {
            get;
            private set;
        }

        public List<System.Guid> SupportedClassesIDs
        {
            get;
            private set;
        }

        /// <summary>
        /// Filled from the JSON array by Parse; UpdateReferences replaces a null value with an
        /// empty array before walking it.
        /// </summary>
        public CustomAIConditionalActionSet[] ConditionalActionSets
        {
            get;
            set;
        }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // A definition whose JSON has no "ConditionalActionSets" leaves this null; an empty
            // array lets the loop below and later readers iterate without a null check.
            if (ConditionalActionSets == null)
            {
                ConditionalActionSets = new CustomAIConditionalActionSet[0];
            }

            for (int index=0; index < ConditionalActionSets.Length; ++index)
            {
                ConditionalActionSets[index].UpdateReferences(gameDataManager);
            }

            // Rebuilt on every call, so a second call doesn't add duplicates. It stays
            // index-aligned with SupportedClassesIDs: a slot whose GUID is empty, or doesn't
            // resolve to a CharacterClassGameData, gets CharacterClassGameData.Empty. For example,
            // IDs [A, Guid.Empty, unknown] give [class A, Empty, Empty].
            SupportedClasses = new List<CharacterClassGameData>();
            // When the JSON had no "SupportedClassesIDs", the list stays empty rather than null.
            if (this.SupportedClassesIDs != null)
            {
                for (int index = 0; index < this.SupportedClassesIDs.Count; ++index)
                {
                    if (this.SupportedClassesIDs[index] != System.Guid.Empty)
                    {
                        CharacterClassGameData classObj = gameDataManager.GetGameDataObject(SupportedClassesIDs[index]) as CharacterClassGameData;
                        if (classObj != null)
                        {
                            this.SupportedClasses.Add(classObj);
                        }
                        else
                        {
                            this.SupportedClasses.Add(CharacterClassGameData.Empty);
                        }
                    }
                    else
                    {
                        this.SupportedClasses.Add(CharacterClassGameData.Empty);
                    }
                }
            }
        }

        protected override void InitEmptyComponent()
        {
            ConditionalActionSets = new CustomAIConditionalActionSet[0];
            SupportedClasses = new List<CharacterClassGameData>();
            // -1 marks each of the three string IDs as unset.
            DisplayName = -1;
            DisplayNameOld = -1;
            Description = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Reads tokens until the first EndObject; property names are compared with ordinal,
            // case-sensitive Equals, unknown names are ignored and a repeated name overwrites the
            // earlier value.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string property = jsonReader.Value as string;
                    if (property.Equals("DisplayName"))
                    {
                        // ReadAsInt32 gives null for a JSON null and .Value then throws, so these
                        // IDs must be numbers.
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (property.Equals("DisplayNameOld"))
                    {
                        DisplayNameOld = jsonReader.ReadAsInt32().Value;
                    }
                    else if (property.Equals("Description"))
                    {
                        Description = jsonReader.ReadAsInt32().Value;
                    }
                    else if (property.Equals("SupportedClassesIDs"))
                    {
                        SupportedClassesIDs = ParseGuidArray(jsonReader);
                    }
                    else if (property.Equals("ConditionalActionSets"))
                    {
                        ConditionalActionSets = ParseArray<CustomAIConditionalActionSet>(jsonReader);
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
