/*
 * Wraps a single WeaponType value read from the "WeaponType" property of a JSON object.
 */
using System;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
    public class WeaponTypeStructure : GameDataStructure
    {
        public WeaponTypeStructure ()
        {
        }
        
        #region Properties
        public WeaponType WeaponType { get; private set; }
        #endregion

        public override void Parse (JsonTextReader jsonReader)
        {
            // Stops at the first EndObject token, which closes this object, and returns with the
            // reader there.
            while (jsonReader.Read())
            {
                if (JsonToken.PropertyName == jsonReader.TokenType)
                {
                    string elementName = (jsonReader.Value as string);
                    if (elementName.Equals("WeaponType"))
                    {
                        // The text must match a WeaponType member name exactly; an unknown name
                        // throws ArgumentException.
                        WeaponType = (WeaponType) Enum.Parse(typeof(WeaponType), jsonReader.ReadAsString());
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
