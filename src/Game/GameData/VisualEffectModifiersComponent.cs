/*
 * Holds settings that tweak a visual effect, an emission ratio and a box size, read from the
 * effect's JSON game data. Parse walks tokens until the component's object closes and sets only
 * the properties it finds. Empty supplies one shared instance, built on first use, for effects
 * without these settings.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using UnityEngine;
using Random = System.Random;

namespace Game.GameData
{
    // Called by any visual effect, if need to customize settings
    public class VisualEffectModifiersComponent : GameDataComponent
    {
        private static VisualEffectModifiersComponent s_empty = null;

        // Use this for initialization
        public VisualEffectModifiersComponent() { }
        public static VisualEffectModifiersComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new VisualEffectModifiersComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public float            EmissionRatio                           { get; private set; }
        public Vector3          BoxSize                                 { get; private set; }

        #region Parsing

        override public void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String currentPropertyName = jsonReader.Value as string;
                    // EmissionRatio is read as a decimal and narrowed to float, so 0.5 in the JSON
                    // is stored as 0.5f, and a JSON null throws when .Value is taken. BoxSize is
                    // read by GameDataObject.ParseVector3.
                    if (currentPropertyName.Equals("EmissionRatio"))
                        EmissionRatio = (float)jsonReader.ReadAsDecimal().Value;
                    else if (currentPropertyName.Equals("BoxSize"))
                        BoxSize = GameDataObject.ParseVector3(jsonReader);
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
        #endregion
    }
}
