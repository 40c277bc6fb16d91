/*
 * Describes a script the player can use: a conditional script plus two display string ids,
 * DisplayString in the CustomAI table and DisplayStringOld in the Gui table. Each id has its own
 * table property and GetText wrappers, Parse fills all three values from JSON, and the empty
 * instance sets both ids to -1.
 */
using UnityEngine;
using System;

using Onyx;
using OEIFormats.FlowCharts;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class PlayerUsableScript : GameDataStructure
        {
            public PlayerUsableScript()
            {
            }


            #region Variables
            public int DisplayString {get; private set;} //< New AI locked string
            public int DisplayStringOld {get; private set;} //< Old AI locked string
            public ConditionalExpression ConditionalScript {get; private set;}
            #endregion //Variables
            #region StringTable Entries
            /// <summary>
            /// DisplayString is looked up in CustomAI while DisplayStringOld uses Gui; an id is
            /// only meaningful in its own table.
            /// </summary>
            public StringTableType DisplayStringStringTable
            {
                get { return StringTableType.CustomAI; }
            }
            public string GetDisplayString()
            {
                return StringTableManager.GetText(StringTableType.CustomAI, DisplayString);
            }
            public string GetDisplayString( Gender gender )
            {
                return StringTableManager.GetText(StringTableType.CustomAI, DisplayString, gender);
            }
            public StringTableType DisplayStringOldStringTable
            {
                get { return StringTableType.Gui; }
            }
            /// <summary>
            /// Same lookup as GetDisplayString but against the Gui table with the old id.
            /// </summary>
            public string GetDisplayStringOld()
            {
                return StringTableManager.GetText(StringTableType.Gui, DisplayStringOld);
            }
            public string GetDisplayStringOld( Gender gender )
            {
                return StringTableManager.GetText(StringTableType.Gui, DisplayStringOld, gender);
            }
            #endregion //StringTable Entries
            /// <summary>
            /// Both ids get -1; ConditionalScript stays null.
            /// </summary>
            protected override void InitEmptyComponent()
            {
                DisplayString = -1;
                DisplayStringOld = -1;
            }
            /// <summary>
            /// Reads until this object's EndObject. Both ids use ReadAsInt32().Value, which throws
            /// InvalidOperationException on null, and ConditionalScript comes from
            /// ParseConditional, staying null when the property is absent.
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
                        else if (property.Equals("DisplayStringOld"))
                        {
                            DisplayStringOld = jsonReader.ReadAsInt32().Value;
                        }
                        else if (property.Equals("ConditionalScript"))
                        {
                            ConditionalScript = ParseConditional(jsonReader);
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
