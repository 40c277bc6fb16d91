/*
 * Parses a JSON object into a debug name, a character class ID and two string table IDs, then, in
 * a later UpdateReferences pass, turns the class ID into a CharacterClassGameData object. Display
 * text comes from StringTableManager in the Gui table, optionally by gender. Parse must run before
 * UpdateReferences, since the lookup uses the ID that Parse stored.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class AIDecisionTreeDataComponent : GameDataComponent
    {
        private static AIDecisionTreeDataComponent s_empty = null;

        public AIDecisionTreeDataComponent() {}

        public static AIDecisionTreeDataComponent Empty
        {
            get
            {
                // The shared Empty instance goes through the override of InitEmptyComponent below,
                // so its class is CharacterClassGameData.Empty and both text IDs are -1.
                if (s_empty == null)
                {
                    s_empty = new AIDecisionTreeDataComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public string DebugName { get; private set; }
        public CharacterClassGameData CharacterClass { get; private set; }
        public Guid CharacterClassID { get; private set; }
        public int DisplayName { get; private set; }

        /// <summary>
        /// Always reports Gui, matching the table that the GetDisplayName overloads pass to
        /// StringTableManager.
        /// </summary>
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

        public int DisplayDescription { get; private set; }

        public StringTableType DisplayDescriptionStringTable
        {
            get { return StringTableType.Gui; }
        }

        public string GetDisplayDescription()
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayDescription);
        }

        public string GetDisplayDescription(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayDescription, gender);
        }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as cast yields null both when the provider returns null and when it returns an
            // object of another type; either way the fallback below puts
            // CharacterClassGameData.Empty in place, so CharacterClass is not null after this
            // call.
            CharacterClass = gameDataManager.GetGameDataObject(CharacterClassID) as CharacterClassGameData;
            if (CharacterClass == null)
            {
                CharacterClass = CharacterClassGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            CharacterClass = CharacterClassGameData.Empty;
            DisplayName = -1;
            DisplayDescription = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("DebugName"))
                    {
                        DebugName = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("CharacterClassID"))
                    {
                        // new Guid throws FormatException when the string is not in a GUID format
                        // and ArgumentNullException when the JSON value is null.
                        CharacterClassID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("DisplayName"))
                    {
                        // ReadAsInt32 returns a nullable int, so a JSON null here makes .Value
                        // throw InvalidOperationException.
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("DisplayDescription"))
                    {
                        DisplayDescription = jsonReader.ReadAsInt32().Value;
                    }
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
