/*
 * Holds twelve emission-rate bounds for precipitation effects: a minimum and a maximum for light,
 * moderate and heavy precipitation, given once for the regular effect and once for the mesh
 * variant. Parse matches each property by its exact name in one JSON object, narrows the decimal
 * value to float and stores it; any bound missing from the data stays 0.
 */
using UnityEngine;
using System;

using Onyx;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class PrecipitationVFXSettingsStruct : GameDataStructure
        {
            public PrecipitationVFXSettingsStruct()
            {
            }


            #region Variables
            /// <summary>
            /// Each Min/Max pair is stored as read; nothing here orders or clamps them, so a
            /// maximum below its minimum passes through.
            /// </summary>
            public float LightPrecipitationMinEmissionRate {get; private set;}
            public float LightPrecipitationMaxEmissionRate {get; private set;}
            public float ModeratePrecipitationMinEmissionRate {get; private set;}
            public float ModeratePrecipitationMaxEmissionRate {get; private set;}
            public float HeavyPrecipitationMinEmissionRate {get; private set;}
            public float HeavyPrecipitationMaxEmissionRate {get; private set;}

            /// <summary>
            /// Same six bounds again for the mesh variant, read from their own property names and
            /// independent of the values above.
            /// </summary>
            public float LightMeshPrecipitationMinEmissionRate {get; private set;}
            public float LightMeshPrecipitationMaxEmissionRate {get; private set;}
            public float ModerateMeshPrecipitationMinEmissionRate {get; private set;}
            public float ModerateMeshPrecipitationMaxEmissionRate {get; private set;}
            public float HeavyMeshPrecipitationMinEmissionRate {get; private set;}
            public float HeavyMeshPrecipitationMaxEmissionRate {get; private set;}
            #endregion //Variables
            /// <summary>
            /// Names are compared with case-sensitive string equality, so a key such as
            /// lightPrecipitationMinEmissionRate sets nothing and leaves the field 0. Each branch
            /// assigns one field, so adding a bound takes a property above and a branch here with
            /// the same JSON name.
            /// </summary>
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("LightPrecipitationMinEmissionRate")) {
                            // ReadAsDecimal().Value throws InvalidOperationException on null; a
                            // value such as 12.5 becomes 12.5f.
                            LightPrecipitationMinEmissionRate = (float)jsonReader.ReadAsDecimal().Value;
                        } else if (property.Equals("LightPrecipitationMaxEmissionRate")) {
                            LightPrecipitationMaxEmissionRate = (float)jsonReader.ReadAsDecimal().Value;
                        } else if (property.Equals("ModeratePrecipitationMinEmissionRate")) {
                            ModeratePrecipitationMinEmissionRate = (float)jsonReader.ReadAsDecimal().Value;
                        } else if (property.Equals("ModeratePrecipitationMaxEmissionRate")) {
                            ModeratePrecipitationMaxEmissionRate = (float)jsonReader.ReadAsDecimal().Value;
                        } else if (property.Equals("HeavyPrecipitationMinEmissionRate")) {
                            HeavyPrecipitationMinEmissionRate = (float)jsonReader.ReadAsDecimal().Value;
                        } else if (property.Equals("HeavyPrecipitationMaxEmissionRate")) {
                            HeavyPrecipitationMaxEmissionRate = (float)jsonReader.ReadAsDecimal().Value;
                        } else if (property.Equals("LightMeshPrecipitationMinEmissionRate")) {
                            // The mesh branches mirror the six above, differing only by Mesh in
                            // the name.
                            LightMeshPrecipitationMinEmissionRate = (float)jsonReader.ReadAsDecimal().Value;
                        } else if (property.Equals("LightMeshPrecipitationMaxEmissionRate")) {
                            LightMeshPrecipitationMaxEmissionRate = (float)jsonReader.ReadAsDecimal().Value;
                        } else if (property.Equals("ModerateMeshPrecipitationMinEmissionRate")) {
                            ModerateMeshPrecipitationMinEmissionRate = (float)jsonReader.ReadAsDecimal().Value;
                        } else if (property.Equals("ModerateMeshPrecipitationMaxEmissionRate")) {
                            ModerateMeshPrecipitationMaxEmissionRate = (float)jsonReader.ReadAsDecimal().Value;
                        } else if (property.Equals("HeavyMeshPrecipitationMinEmissionRate")) {
                            HeavyMeshPrecipitationMinEmissionRate = (float)jsonReader.ReadAsDecimal().Value;
                        } else if (property.Equals("HeavyMeshPrecipitationMaxEmissionRate")) {
                            HeavyMeshPrecipitationMaxEmissionRate = (float)jsonReader.ReadAsDecimal().Value;
                        }
                    }
                    else if (jsonReader.TokenType == Json.JsonToken.EndObject)
                    {
                        // Returns at the first EndObject the loop reads, leaving the reader on it
                        // for the caller.
                        return;
                    }
                }
            }
        }
    } //GameData
} //Game
