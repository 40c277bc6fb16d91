/*
 * Wraps an index into the Gui string table and looks its text up through StringTableManager, with
 * or without a gender.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class GuiDatabaseString : GameDataStructure
    {
        public GuiDatabaseString()
            : base()
        {
        }

        public int String { get; private set; }
        /// <summary>
        /// Always Gui, the same table that both GetString overloads read from.
        /// </summary>
        public StringTableType StringStringTable => StringTableType.Gui; 

        #region Accessors
        public string GetString()
        {
            return StringTableManager.GetText(StringTableType.Gui, this.String);
        }

        public string GetString(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, this.String, gender);
        }
        #endregion

        protected override void InitEmptyComponent()
        {
            // -1 marks an empty component with no string set; both lookups pass it to
            // StringTableManager unchanged.
            String = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // A JSON null for String makes .Value throw InvalidOperationException.
                    if (propertyName.Equals("String"))
                        String = jsonReader.ReadAsInt32().Value;
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
