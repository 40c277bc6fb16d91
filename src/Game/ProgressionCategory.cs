/*
 * Binds a progression category flag to a display-name id in the Gui string table. Parse reads the
 * flag as an enum member name and the id as an integer, GetDisplayName resolves the id at call
 * time, optionally by gender, and the empty instance uses -1 as the id.
 */
using UnityEngine;
using System;

using Onyx;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class ProgressionCategory : GameDataStructure
        {
            public ProgressionCategory()
            {
            }


            #region Variables
            public ProgressionCategoryFlag Category {get; private set;}
            /// <summary>
            /// A Gui table id, not text.
            /// </summary>
            public int DisplayName {get; private set;}
            #endregion //Variables
            #region StringTable Entries
            public StringTableType DisplayNameStringTable
            {
                get { return StringTableType.Gui; }
            }
            public string GetDisplayName()
            {
                return StringTableManager.GetText(StringTableType.Gui, DisplayName);
            }
            public string GetDisplayName( Gender gender )
            {
                return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
            }
            #endregion //StringTable Entries
            protected override void InitEmptyComponent()
            {
                DisplayName = -1;
            }
            /// <summary>
            /// Category goes through Enum.Parse, which is case-sensitive and throws
            /// ArgumentException on a name that is not a member; DisplayName uses
            /// ReadAsInt32().Value, which throws InvalidOperationException on null. The loop ends
            /// at this object's EndObject.
            /// </summary>
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("Category"))
                        {
                            Category = (ProgressionCategoryFlag)Enum.Parse(typeof(ProgressionCategoryFlag), jsonReader.ReadAsString());
                        }
                        else if (property.Equals("DisplayName"))
                        {
                            DisplayName = jsonReader.ReadAsInt32().Value;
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
