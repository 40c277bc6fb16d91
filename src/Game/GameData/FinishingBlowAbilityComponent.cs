/*
 * Holds three float settings read from JSON: a base damage multiplier, a target health ratio and a
 * bonus multiplier per percent. Parse matches each name, narrows its decimal value to float, and
 * stops at the component's closing EndObject.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class FinishingBlowAbilityComponent : GameDataComponent
	{
	    private static FinishingBlowAbilityComponent s_empty;
	    
	    public FinishingBlowAbilityComponent()
		{
		}
		
        
        public static FinishingBlowAbilityComponent Empty { 
            get
            {
                if(s_empty == null)
                {
                    s_empty = new FinishingBlowAbilityComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        
                public float BaseDamageMultiplier { get; private set; }
                public float TargetHealthRatio { get; private set; }
                public float BonusDamageMultiplierPerPercent { get; private set; }
                    
            public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                string tokenValue = (jsonReader.Value as string);
                
                             // Each value passes through decimal, so 0.25 becomes 0.25f exactly. A
                             // JSON null makes .Value throw InvalidOperationException, and a name
                             // left out of the JSON keeps 0f.
                             if (tokenValue.Equals(@"BaseDamageMultiplier"))
                    this.BaseDamageMultiplier = (float)jsonReader.ReadAsDecimal().Value;                
                        else if (tokenValue.Equals(@"TargetHealthRatio"))
                    this.TargetHealthRatio = (float)jsonReader.ReadAsDecimal().Value;                
                        else if (tokenValue.Equals(@"BonusDamageMultiplierPerPercent"))
                    this.BonusDamageMultiplierPerPercent = (float)jsonReader.ReadAsDecimal().Value;                
                   }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Leaves the reader on this component's own EndObject for the caller.
                    break;
                }
            }
        }
    }
}
