/*
 * Holds one loading tip as an integer id into the LoadingTips string table. Parse fills the id
 * from a JSON object, the GetString overloads turn it into text at call time, and the empty
 * instance carries -1 as its id.
 */
using UnityEngine;
using System;

using Onyx;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class LoadingTipDatabaseString : GameDataStructure
        {
            public LoadingTipDatabaseString()
            {
            }


            #region Variables
            /// <summary>
            /// An id, not text; -1 in the empty instance set by InitEmptyComponent.
            /// </summary>
            public int String {get; private set;}
            #endregion //Variables
            #region StringTable Entries
            public StringTableType StringStringTable
            {
                get { return StringTableType.LoadingTips; }
            }
            public string GetString()
            {
                return StringTableManager.GetText(StringTableType.LoadingTips, String);
            }
            public string GetString( Gender gender )
            {
                return StringTableManager.GetText(StringTableType.LoadingTips, String, gender);
            }
            #endregion //StringTable Entries
            protected override void InitEmptyComponent()
            {
                String = -1;
            }
            /// <summary>
            /// Reads tokens until the EndObject of this object and returns with the reader on it.
            /// ReadAsInt32().Value throws InvalidOperationException if the data holds null.
            /// </summary>
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("String"))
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
