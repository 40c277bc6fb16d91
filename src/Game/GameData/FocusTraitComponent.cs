/*
 * Holds focus settings read from JSON: a damage-to-focus ratio, a base maximum, a per-level
 * increase and a starting ratio. Parse reads each named value in whatever order the JSON lists
 * them and ends at the component's EndObject.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class FocusTraitComponent : GameDataComponent
	{
	    private static FocusTraitComponent s_empty;
	    
	    public FocusTraitComponent()
		{
		}
		
        
        public static FocusTraitComponent Empty { 
            get
            {
                if(s_empty == null)
                {
                    s_empty = new FocusTraitComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        
                public float DamageToFocusRatio { get; private set; }
                /// <summary>
                /// BaseMaxFocus is the only integer here and is read with ReadAsInt32. The other
                /// three go through ReadAsDecimal and a cast to float.
                /// </summary>
                public int BaseMaxFocus { get; private set; }
                public float MaxFocusPerLevel { get; private set; }
                public float StartingFocusRatio { get; private set; }
                    
            public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                string tokenValue = (jsonReader.Value as string);
                
                             // A property repeated in the JSON takes its last value. One left out
                             // keeps 0 or 0f, and a JSON null throws from .Value.
                             if (tokenValue.Equals(@"DamageToFocusRatio"))
                    this.DamageToFocusRatio = (float)jsonReader.ReadAsDecimal().Value;                
                        else if (tokenValue.Equals(@"BaseMaxFocus"))
                    this.BaseMaxFocus = jsonReader.ReadAsInt32().Value;                
                        else if (tokenValue.Equals(@"MaxFocusPerLevel"))
                    this.MaxFocusPerLevel = (float)jsonReader.ReadAsDecimal().Value;                
                        else if (tokenValue.Equals(@"StartingFocusRatio"))
                    this.StartingFocusRatio = (float)jsonReader.ReadAsDecimal().Value;                
                   }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
