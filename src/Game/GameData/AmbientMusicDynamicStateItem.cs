using System;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    /// <summary>
    /// An item of the dynamic states list.  Contains a dynamic state and the state it defines transitions for.
    /// </summary>
    public class AmbientMusicDynamicStateItem : Onyx.GameDataStructure
    {
        public AmbientMusicDynamicStateItem()
            : base()
        {
        }

        /// <summary>
        /// Music state that this item covers for dynamic music transitions.
        /// </summary>
        public AmbientMusicStateType State
        {
            get;
            private set;
        }

        /// <summary>
        /// Dynamic state game data that defines transitions from other music states to State.
        /// </summary>
        public AmbientMusicDynamicState DynamicState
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
                    if (name.Equals("State"))
                    {
                        this.State = (AmbientMusicStateType)Enum.Parse(typeof(AmbientMusicStateType), jsonReader.ReadAsString());
                    }
                    else if (name.Equals("DynamicState"))
                    {
                        this.DynamicState = new AmbientMusicDynamicState();
                        Parse(jsonReader, this.DynamicState);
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
