/*
 * Holds foley audio settings read from JSON: ground material mappings, a movement type and a
 * gender kept as plain strings, and per-race animation audio data. Parse fills these values.
 * UpdateReferences must then run to pass the provider to each RaceAnimationAudioData entry. Both
 * UpdateReferences and InitEmptyComponent make sure that array is not null.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
	public class FoleySettingsAudioComponent : GameDataComponent
	{
	    private static FoleySettingsAudioComponent s_empty;
	    
	    public FoleySettingsAudioComponent()
		{
		}
		
        
        public static FoleySettingsAudioComponent Empty { 
            get
            {
                if(s_empty == null)
                {
                    s_empty = new FoleySettingsAudioComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        
                public GroundMaterialMappingItem[] GroundMaterialMappings { get; set; }
                public string MovementType { get; private set; }
                /// <summary>
                /// Kept as the raw JSON string, not parsed into the Gender enum that
                /// GenderComponent uses, so any text is accepted here.
                /// </summary>
                public string Gender { get; private set; }
                public RaceAnimationAudioData[] RacialAnimationAudioData { get; set; }
            	public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // Only RacialAnimationAudioData is checked for null and resolved.
            // GroundMaterialMappings is left as parsed and can still be null if the JSON omitted
            // it.
            if (this.RacialAnimationAudioData == null)
            {
                this.RacialAnimationAudioData = new RaceAnimationAudioData[0];
            }
            for (int i = 0; i < this.RacialAnimationAudioData.Length; ++i)
            {
                this.RacialAnimationAudioData[i].UpdateReferences(gameDataManager);
            }
        }
                protected override void InitEmptyComponent()
        {
            // The Empty instance gets an empty array, matching what UpdateReferences does for
            // parsed instances, so code iterating it needs no null check.
            this.RacialAnimationAudioData = new RaceAnimationAudioData[0];
        }
        
        public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                string tokenValue = (jsonReader.Value as string);
                
                             if (tokenValue.Equals(@"GroundMaterialMappings"))
                    this.GroundMaterialMappings = GameDataObject.ParseArray<GroundMaterialMappingItem>(jsonReader);            
                        else if (tokenValue.Equals(@"MovementType"))
                    this.MovementType = jsonReader.ReadAsString();                
                        else if (tokenValue.Equals(@"Gender"))
                    this.Gender = jsonReader.ReadAsString();                
                        else if (tokenValue.Equals(@"RacialAnimationAudioData"))
                    this.RacialAnimationAudioData = GameDataObject.ParseArray<RaceAnimationAudioData>(jsonReader);            
                   }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
