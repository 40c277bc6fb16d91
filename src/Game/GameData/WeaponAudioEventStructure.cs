/*
 * Maps one ArmorMaterial to two audio event strings, one for a normal hit and one for an
 * ineffective hit, read by Parse from a flat JSON object. There are no references to resolve, so
 * Parse is the only override.
 */
using System;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
    public class WeaponAudioEventStructure : GameDataStructure
    {
        public WeaponAudioEventStructure ()
        {
        }
        
        #region Properties
        public ArmorMaterial ArmorMaterial { get; private set; }
        public string HitAudioEvent { get; private set; }
        public string IneffectiveHitAudioEvent { get; private set; }
        #endregion

        public override void Parse (JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (JsonToken.PropertyName == jsonReader.TokenType)
                {
                    string elementName = (jsonReader.Value as string);
                    if (elementName.Equals("ArmorMaterial"))
                    {
                        // The armor material text must match an ArmorMaterial member name exactly,
                        // or Enum.Parse throws.
                        ArmorMaterial = (ArmorMaterial) Enum.Parse(typeof(ArmorMaterial), jsonReader.ReadAsString());
                    }
                    else if (elementName.Equals("HitAudioEvent"))
                    {
                        // Both audio properties keep the raw strings and stay null when their
                        // property is missing or a JSON null.
                        HitAudioEvent = jsonReader.ReadAsString();
                    }
                    else if (elementName.Equals("IneffectiveHitAudioEvent"))
                    {
                        IneffectiveHitAudioEvent = jsonReader.ReadAsString();
                    }
                }
                else if (JsonToken.EndObject == jsonReader.TokenType)
                {
                    return;
                }
            }
        }
    }

}
