/*
 * Holds one settings block per precipitation kind, rain, hail and snow, each a
 * PrecipitationTypeSettingsStruct that Parse builds and fills from a nested JSON object.
 */
using UnityEngine;
using System;

using Onyx;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class PrecipitationSettingsStruct : GameDataStructure
        {
            public PrecipitationSettingsStruct()
            {
            }


            #region Variables
            /// <summary>
            /// Each block stays null when its property is absent; no default instance is made.
            /// </summary>
            public PrecipitationTypeSettingsStruct RainSettings {get; set;}
            public PrecipitationTypeSettingsStruct HailSettings {get; set;}
            public PrecipitationTypeSettingsStruct SnowSettings {get; set;}
            #endregion //Variables
            /// <summary>
            /// Creates a fresh instance per property before handing the reader to
            /// GameDataStructure.Parse, so a repeated key replaces the earlier block. The three
            /// kinds share one type and differ only in their data; the loop ends at this object's
            /// EndObject.
            /// </summary>
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("RainSettings"))
                        {
                            RainSettings = new PrecipitationTypeSettingsStruct();
                            GameDataStructure.Parse(jsonReader, RainSettings);
                        }
                        else if (property.Equals("HailSettings"))
                        {
                            HailSettings = new PrecipitationTypeSettingsStruct();
                            GameDataStructure.Parse(jsonReader, HailSettings);
                        }
                        else if (property.Equals("SnowSettings"))
                        {
                            SnowSettings = new PrecipitationTypeSettingsStruct();
                            GameDataStructure.Parse(jsonReader, SnowSettings);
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
