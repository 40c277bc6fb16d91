/*
 * Holds one flag, IsTreacherous, read from JSON. Parse looks only for that name and stops at the
 * component's closing EndObject.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class GeneralWeatherConditionComponent : GameDataComponent
	{
	    private static GeneralWeatherConditionComponent s_empty;
	    
	    public GeneralWeatherConditionComponent()
		{
		}
		
        
        public static GeneralWeatherConditionComponent Empty { 
            get
            {
                if(s_empty == null)
                {
                    s_empty = new GeneralWeatherConditionComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        
            
                public bool IsTreacherous { get; private set; }
                
            public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                string tokenValue = (jsonReader.Value as string);
                
                             // The value is read as a string and given to bool.Parse, which
                             // accepts "true" or "false" in any letter case and throws on anything
                             // else. If the name is left out, the flag stays false.
                             if (tokenValue.Equals(@"IsTreacherous"))
                    this.IsTreacherous = bool.Parse(jsonReader.ReadAsString());                
                   }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
