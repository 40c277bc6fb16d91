/*
 * Holds two light probe scalars, one for interiors and one for exteriors, for a game data object,
 * read from JSON by Parse, with a lazily created shared Empty instance like the other components.
 */
namespace Game.GameData
{
    using System;
    using Newtonsoft.Json;
    using Onyx;
    using UnityEngine;
    /// <summary>
    /// This component will define all the art related settings for a GameDataObject.
    /// </summary>
    public class ArtSettingsComponent : GameDataComponent
    {
        private static ArtSettingsComponent s_empty;
        public static ArtSettingsComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ArtSettingsComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public float InteriorLightProbeScalar { get; private set; }
        public float ExteriorLightProbeScalar { get; private set; }

        /// <summary>
        /// Reads tokens until the EndObject closing this component, casting each decimal to float;
        /// a property that is absent leaves its scalar at the float default of 0.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    var sName = jsonReader.Value as string;
                    if (sName.Equals("InteriorLightProbeScalar"))
                        InteriorLightProbeScalar = (float)jsonReader.ReadAsDecimal();
                    else if (sName.Equals("ExteriorLightProbeScalar"))
                        ExteriorLightProbeScalar = (float)jsonReader.ReadAsDecimal();
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                    break;
            }
        }
    }
}
