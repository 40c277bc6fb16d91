/*
 * Settings for one precipitation kind: a transition time, an array of per-strength settings built
 * by ParseArray, and effect emission rates read as a nested PrecipitationVFXSettingsStruct.
 */
using UnityEngine;
using System;

using Onyx;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class PrecipitationTypeSettingsStruct : GameDataStructure
        {
            public PrecipitationTypeSettingsStruct()
            {
            }


            #region Variables
            /// <summary>
            /// Read as a decimal and narrowed to float, so 1.5 in the data becomes 1.5f; 0 when
            /// absent.
            /// </summary>
            public float TransitionTime {get; private set;}
            /// <summary>
            /// StrengthSettings and VFXSettings stay null when their properties are absent.
            /// </summary>
            public IndividualPrecipitationTypeSettingsStruct[] StrengthSettings {get; set;}
            public PrecipitationVFXSettingsStruct VFXSettings {get; set;}
            #endregion //Variables
            /// <summary>
            /// VFXSettings gets a new instance per occurrence before GameDataStructure.Parse fills
            /// it; ReadAsDecimal().Value throws InvalidOperationException on null, and the loop
            /// ends at this object's EndObject.
            /// </summary>
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("TransitionTime"))
                        {
                            TransitionTime = (float)jsonReader.ReadAsDecimal().Value;
                        }
                        else if (property.Equals("StrengthSettings"))
                        {
                            StrengthSettings = ParseArray<IndividualPrecipitationTypeSettingsStruct>(jsonReader);
                        }
                        else if (property.Equals("VFXSettings"))
                        {
                            VFXSettings = new PrecipitationVFXSettingsStruct();
                            GameDataStructure.Parse(jsonReader, VFXSettings);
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
