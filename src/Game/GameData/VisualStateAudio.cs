using System;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
    /// <example>
    /// Json File Example:
    /// {
    ///     "StateNameID": "f8eb8cc5-3a83-400b-9ccd-f5bd09d25688",
    ///     "Events": [
    ///         { "AudioEvent": "Abilities/External Casters/Light of Lathander Burst.wav", "Delay": 0 },
    ///         { "AudioEvent": "Abilities/External Casters/Light of Lathander.wav", "Delay": 0 }
    ///     ]
    /// }
    /// </example>
    public class VisualStateAudio : GameDataStructure
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public VisualStateAudio()
        {
        }

        #region Parsable Member Variables

        public VisualStateNameGameData StateName { get; private set; }
        public Guid StateNameID { get; private set; }

        public VisualStateAudioEvent[] Events { get; set; }

        #endregion

        #region Methods

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            StateName = gameDataManager.GetGameDataObject(StateNameID) as VisualStateNameGameData;
            if (StateName == null)
            {
                StateName = VisualStateNameGameData.Empty;
            }
        }

        /// <summary>
        /// Initializes the empty member data component.
        /// Typically this directly owns individual variables.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            StateName = VisualStateNameGameData.Empty;
        }

        /// <summary>
        /// Parses the content of the json reader into owned data members.
        /// After, it recursively calls data members Parse.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (JsonToken.PropertyName == jsonReader.TokenType)
                {
                    string elementName = (jsonReader.Value as string);
                    if (elementName.Equals ("StateNameID"))
                    {
                        StateNameID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (elementName.Equals("Events"))
                    {
                        Events = ParseArray<VisualStateAudioEvent>(jsonReader);
                    }
                }
                else if (JsonToken.EndObject == jsonReader.TokenType)
                {
                    return;
                }
            }
        }
        #endregion
    }

}
