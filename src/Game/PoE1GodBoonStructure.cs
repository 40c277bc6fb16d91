/*
 * Pairs a global variable name with a string id in the Tooltips table. Parse reads both from one
 * JSON object, GetString resolves the id at call time, optionally by gender, and the empty
 * instance uses -1 as the id.
 */
using OEIFormats.FlowCharts;
using Onyx;
using System;
using UnityEngine;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class PoE1GodBoonStructure : GameDataStructure
        {
            public PoE1GodBoonStructure()
            {
            }

            #region Variables
            /// <summary>
            /// Kept as plain text; no lookup or check of the variable happens here.
            /// </summary>
            public string GlobalVariable { get; private set; }
            /// <summary>
            /// A Tooltips table id, not text.
            /// </summary>
            public int String { get; private set; }
            #endregion Variables

            #region StringTable Entries
            public StringTableType StringStringTable
            {
                get { return StringTableType.Tooltips; }
            }

            public string GetString()
            {
                return StringTableManager.GetText(StringTableType.Tooltips, String);
            }

            public string GetString(Gender gender)
            {
                return StringTableManager.GetText(StringTableType.Tooltips, String, gender);
            }
            #endregion StringTable Entries
            protected override void InitEmptyComponent()
            {
                String = -1;
            }

            /// <summary>
            /// Reads until this object's EndObject. String uses ReadAsInt32().Value, which throws
            /// InvalidOperationException on null; GlobalVariable may be null if the data holds
            /// null.
            /// </summary>
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("GlobalVariable"))
                        {
                            GlobalVariable = jsonReader.ReadAsString();
                        }
                        else if (property.Equals("String"))
                        {
                            String = jsonReader.ReadAsInt32().Value;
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
