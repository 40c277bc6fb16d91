/*
 * Holds a single conditional expression that Parse reads through ParseConditional; it stays null
 * when the JSON object has no Conditional property.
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
        public class PrerequisiteData : GameDataStructure
        {
            public PrerequisiteData()
            {
            }


            #region Variables
            public ConditionalExpression Conditional {get; private set;}
            #endregion //Variables
            /// <summary>
            /// Only a property named exactly Conditional is stored, and the loop returns at the
            /// first EndObject it reads, leaving the reader on that token.
            /// </summary>
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("Conditional"))
                        {
                            Conditional = ParseConditional(jsonReader);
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
