namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using Game.GameData;
    using System;

    public class CameraEffectsAudioComponent : GameDataComponent
    {
        static CameraEffectsAudioComponent s_empty;

        /// <summary>
        /// while there is not base component assigned to a class (e.g. Mage), we can return the empty component.
        /// </summary>
        public static CameraEffectsAudioComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CameraEffectsAudioComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Gets the fatigue whispers audio event list.
        /// </summary>
        /// <value>
        /// The fatigue whispers audio event list.
        /// </value>
        public FatigueWhispersAudioEventListStructure FatigueWhispersAudioEventList
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the soul vision audio event list.
        /// </summary>
        /// <value>
        /// The show soul vision audio event list.
        /// </value>
        public SoulVisionAudioEventListStructure SoulVisionAudioEventList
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
                    String propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("FatigueWhispersAudioEventList"))
                    {
                        this.FatigueWhispersAudioEventList = new FatigueWhispersAudioEventListStructure();
                        GameDataStructure.Parse(jsonReader, this.FatigueWhispersAudioEventList);
                    }
                    else if (propertyName.Equals("SoulVisionAudioEventList"))
                    {
                        this.SoulVisionAudioEventList = new SoulVisionAudioEventListStructure();
                        GameDataStructure.Parse(jsonReader, this.SoulVisionAudioEventList);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    break;
                }
            }
        }
    }
}
