/*
 * Holds two string-table IDs for an ability, a plain one and a tactical one, and looks both up in
 * the Abilities table. Parse fills the IDs from JSON, and InitEmptyComponent sets both to -1 for
 * an empty entry. GetFullDescription picks the tactical text only when tactical mode is on and a
 * tactical ID is present.
 */
using System;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
    public class AbilityDatabaseString : Onyx.GameDataStructure
    {
        public AbilityDatabaseString() :
            base()
        {
        }

        public int String
        {
            get;
            private set;
        }

        public StringTableType StringStringTable
        {
            get { return StringTableType.Abilities; }
        }
public string GetString()
        {
            return StringTableManager.GetText(StringTableType.Abilities, String);
        }

        public string GetString(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Abilities, String, gender);
        }

        public int StringTactical
        {
            get;
            private set;
        }

        public StringTableType StringTacticalStringTable
        {
            get { return StringTableType.Abilities; }
        }
public string GetStringTactical()
        {
            return StringTableManager.GetText(StringTableType.Abilities, StringTactical);
        }

        public string GetStringTactical(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Abilities, StringTactical, gender);
        }

        protected override void InitEmptyComponent()
        {
			// -1 marks a missing ID; GetFullDescription treats any negative StringTactical as
			// absent.
			this.String = -1;
			this.StringTactical = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    if (name.Equals("String"))
                    {
                        // ReadAsInt32 yields a nullable int, so a JSON null here makes the cast
                        // throw.
                        this.String = (int)jsonReader.ReadAsInt32();
					}
                    else if (name.Equals("StringTactical"))
                    {
                        this.StringTactical = (int)jsonReader.ReadAsInt32();
					}
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public string GetFullDescription()
        {
            // With tactical mode on and StringTactical still -1, this falls back to GetString();
            // with tactical mode off, the plain String is used whatever StringTactical holds.
            return TacticalModeManager.IsTacticalModeEnabled && StringTactical >= 0 ? GetStringTactical() : GetString();
        }
    }
}
