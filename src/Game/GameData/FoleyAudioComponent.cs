/*
 * Holds one array of foley audio items read from JSON. When Parse meets the FoleyAudioEvents name
 * it hands the reader to GameDataObject.ParseArray; otherwise it just advances until the
 * component's closing EndObject.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class FoleyAudioComponent : GameDataComponent
	{
	    private static FoleyAudioComponent s_empty;
	    
	    public FoleyAudioComponent()
		{
		}
		
        
        public static FoleyAudioComponent Empty { 
            get
            {
                if(s_empty == null)
                {
                    s_empty = new FoleyAudioComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        
                /// <summary>
                /// Stays null when the JSON has no FoleyAudioEvents entry, because nothing in this
                /// class replaces it with an empty array. The public setter lets other code assign
                /// it.
                /// </summary>
                public FoleyAudioItem[] FoleyAudioEvents { get; set; }
                    
            public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                string tokenValue = (jsonReader.Value as string);
                
                             if (tokenValue.Equals(@"FoleyAudioEvents"))
                    this.FoleyAudioEvents = GameDataObject.ParseArray<FoleyAudioItem>(jsonReader);            
                   }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
