/*
 * Describes one new-game bonus: a display string id in the NewGameBonuses table, a cost, and an
 * optional script list and sprite icon name. Parse fills these from a JSON object, and the
 * GetDisplayString overloads turn the id into text at call time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using OEIFormats.FlowCharts;
using Onyx;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class NewGameBonus : GameDataStructure
        {
            public NewGameBonus()
            {
            }


            #region Variables
            /// <summary>
            /// A string table id, not text; -1 in the empty instance.
            /// </summary>
            public int DisplayString { get; private set; }
            public int Cost { get; private set; }
            /// <summary>
            /// Null rather than an empty list when the data has no ScriptsToRun property.
            /// </summary>
            public List<ScriptCall> ScriptsToRun { get; private set; } //< Optional
            public string SpriteIcon { get; private set; } //< Optional
            #endregion //Variables
            #region StringTable Entries
            public StringTableType DisplayStringStringTable
            {
                get { return StringTableType.NewGameBonuses; }
            }
            public string GetDisplayString()
            {
                return StringTableManager.GetText(StringTableType.NewGameBonuses, DisplayString);
            }
            /// <summary>
            /// Passes gender through to StringTableManager.GetText for the same id and table.
            /// </summary>
            public string GetDisplayString( Gender gender )
            {
                return StringTableManager.GetText(StringTableType.NewGameBonuses, DisplayString, gender);
            }
            #endregion //StringTable Entries
            /// <summary>
            /// Only the id gets a sentinel; Cost stays 0 and the optional fields stay null.
            /// </summary>
            protected override void InitEmptyComponent()
            {
                DisplayString = -1;
            }
            /// <summary>
            /// Reads until this object's EndObject. Cost and DisplayString use ReadAsInt32().Value,
            /// which throws InvalidOperationException on null; ScriptsToRun is built by ParseScript
            /// and SpriteIcon is kept as plain text.
            /// </summary>
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("DisplayString"))
                        {
                            DisplayString = jsonReader.ReadAsInt32().Value;
                        }
                        else if (property.Equals("Cost"))
                        {
                            Cost = jsonReader.ReadAsInt32().Value;
                        }
                        else if (property.Equals("ScriptsToRun")) //< Optional
                        {
                            ScriptsToRun = ParseScript(jsonReader);
                        }
                        else if (property.Equals("SpriteIcon")) //< Optional
                        {
                            SpriteIcon = jsonReader.ReadAsString();
                        }
                    }
                    else if (jsonReader.TokenType == Json.JsonToken.EndObject)
                    {
                        return;
                    }
                }
            }
        }
    } //GameData
} //Game
