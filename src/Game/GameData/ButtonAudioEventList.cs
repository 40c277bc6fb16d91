namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using Game.GameData;
    using System;

    public class ButtonAudioEventList : GameDataComponent
    {
        static ButtonAudioEventList s_empty;

        /// <summary>
        /// while there is not base component assigned to a class (e.g. Mage), we can return the empty component.
        /// </summary>
        public static ButtonAudioEventList Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ButtonAudioEventList();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Gets the audio event list.
        /// </summary>
        /// <value>
        /// The audio event list.
        /// </value>
        public ButtonAudioItem[] AudioEventList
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

                    if (propertyName.Equals("AudioEventList"))
                    {
                        this.AudioEventList = GameDataObject.ParseArray<ButtonAudioItem>(jsonReader);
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
