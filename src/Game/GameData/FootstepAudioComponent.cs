/*
 * Holds one array of footstep audio items read from JSON. Parse passes the FootstepAudioEvents
 * value to GameDataObject.ParseArray and returns at the component's closing EndObject.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class FootstepAudioComponent : GameDataComponent
	{
	    private static FootstepAudioComponent s_empty;
	    
	    public FootstepAudioComponent()
		{
		}
		
        
        public static FootstepAudioComponent Empty { 
            get
            {
                if(s_empty == null)
                {
                    s_empty = new FootstepAudioComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        
                public FootstepAudioItem[] FootstepAudioEvents { get; set; }
                    
            public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                string tokenValue = (jsonReader.Value as string);
                
                             // Only this exact, case-sensitive name is recognised. If it is absent
                             // the array stays null, and a second occurrence replaces the first
                             // array.
                             if (tokenValue.Equals(@"FootstepAudioEvents"))
                    this.FootstepAudioEvents = GameDataObject.ParseArray<FootstepAudioItem>(jsonReader);            
                   }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
