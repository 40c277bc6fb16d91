/*
 * Holds one float, CombatStartTime, read from JSON. Parse scans property names until the
 * component's closing EndObject and reads only that one name; other scalar values are passed over
 * by the next Read.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class FlankingAbilityComponent : GameDataComponent
	{
	    private static FlankingAbilityComponent s_empty;
	    
	    public FlankingAbilityComponent()
		{
		}
		
        
        public static FlankingAbilityComponent Empty { 
            get
            {
                if(s_empty == null)
                {
                    s_empty = new FlankingAbilityComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        
            
                public float CombatStartTime { get; private set; }
                
            public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                string tokenValue = (jsonReader.Value as string);
                
                             // The decimal value is narrowed to float, so 2.5 becomes 2.5f. A
                             // missing name leaves the value at 0f, and a JSON null throws
                             // InvalidOperationException from .Value.
                             if (tokenValue.Equals(@"CombatStartTime"))
                    this.CombatStartTime = (float)jsonReader.ReadAsDecimal().Value;                
                   }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
