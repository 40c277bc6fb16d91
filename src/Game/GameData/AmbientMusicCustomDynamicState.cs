using System;

using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    /// <summary>
    /// A single custom dynamic state in a custom dynamic music system
    /// </summary>
    public class AmbientMusicCustomDynamicState : Onyx.GameDataStructure
    {
        public AmbientMusicCustomDynamicState() :
            base()
        {
        }

        /// <summary>
        /// The name of the wwise state
        /// </summary>
        public string StateID
        {
            get;
            private set;
        }

        /// <summary>
        /// The category of this state - this is the category that other custom states will transition FROM when this state is entered
        /// </summary>
        public AmbientMusicStateType Category
        {
            get;
            private set;
        }

        /// <summary>
        /// The RTPC values that will be set when this state is entered
        /// </summary>
        public RTPCValueSet RTPCValueSet
        {
            get;
            set;
        }

        /// <summary>
        /// Transitions to other built in states. 
        /// They may have multiple possible transitions and they are weighted
        /// </summary>
        public AmbientMusicTransitions FromTransitions
        {
            get;
            set;
        }

        /// <summary>
        /// Transitions from another built in states to this custom state.
        /// They may have multiple possible transitions and they are weighted
        /// </summary>
        public AmbientMusicTransitions ToTransitions
        {
            get;
            set;
        }

        /// <summary>
        /// Transitions to other custom states. 
        /// They may have multiple possible transitions and they are weighted
        /// </summary>
        public CustomMusicTransitions FromTransitionsCustom
        {
            get;
            set;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    if (name.Equals("StateID"))
                    {
                        this.StateID = jsonReader.ReadAsString();
                    }
                    else if (name.Equals("Category"))
                    {
                        this.Category = (AmbientMusicStateType)Enum.Parse(typeof(AmbientMusicStateType), jsonReader.ReadAsString());
                    }
                    else if (name.Equals("RTPCValueSet"))
                    {
                        this.RTPCValueSet = new RTPCValueSet();
                        Parse(jsonReader, this.RTPCValueSet);
                    }
                    else if (name.Equals("FromTransitions"))
                    {
                        this.FromTransitions = new AmbientMusicTransitions();
                        Parse(jsonReader, this.FromTransitions);
                    }
                    else if (name.Equals("ToTransitions"))
                    {
                        this.ToTransitions = new AmbientMusicTransitions();
                        Parse(jsonReader, this.ToTransitions);
                    }
                    else if (name.Equals("FromTransitionsCustom"))
                    {
                        this.FromTransitionsCustom = new CustomMusicTransitions();
                        Parse(jsonReader, this.FromTransitionsCustom);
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
