using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    /// <summary>
    /// Defines rtpc values and transitions that should be used when the associated dynamic 
    /// music state is about to be entered.
    /// </summary>
    public class AmbientMusicDynamicState : Onyx.GameDataStructure
    {
        public AmbientMusicDynamicState()
            : base()
        {
        }

        /// <summary>
        /// List of RTPC values that should be used with this music state.
        /// </summary>
        public RTPCValueSet RTPCValueSet { get; set; }

        /// <summary>
        /// List of transitions into this music state.
        /// </summary>
        public AmbientMusicTransitions FromTransitions { get; set; }
        
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    if (name.Equals("RTPCValueSet"))
                    {
                        this.RTPCValueSet = new RTPCValueSet();
                        Parse(jsonReader, this.RTPCValueSet);
                    }
                    else if (name.Equals("FromTransitions"))
                    {
                        this.FromTransitions = new AmbientMusicTransitions();
                        Parse(jsonReader, this.FromTransitions);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
