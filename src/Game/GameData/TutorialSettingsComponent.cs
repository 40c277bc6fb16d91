using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class TutorialSettingsComponent : GameDataComponent
    {
        // Constructor
        public TutorialSettingsComponent() : base()
        {
        }

        /// <summary>
        /// Gets an empty component of this type
        /// </summary>
        public static TutorialSettingsComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new TutorialSettingsComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        private static TutorialSettingsComponent s_empty;

        /// <summary>
        /// Amount of down time before trying to show another tutorial.
        /// </summary>
        public float MinimumTimeBetweenTutorials { get; private set; }

        /// <summary>
        /// The amount of time in seconds after making a tutorial noification the active notification before we show the tutorial UI.
        /// </summary>
        public float TutorialNotificationDisplayDelay { get; private set; }

        /// <summary>
        /// The amount of time in seconds after we start showing the tutorial notification UI before we automatically hide it.
        /// </summary>
        public float TimeUntilAutoHideTutorialNotification { get; private set; }
        
        /// <see cref="GameDataComponent.Parse"/> for details
        public override void Parse(JsonTextReader jsonReader)
        {
            // Loop through the json tokens
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string s = jsonReader.Value as string;
                    if (s.Equals("MinimumTimeBetweenTutorials"))
                    {
                        this.MinimumTimeBetweenTutorials = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("TutorialNotificationDisplayDelay"))
                    {
                        this.TutorialNotificationDisplayDelay = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (s.Equals("TimeUntilAutoHideTutorialNotification"))
                    {
                        this.TimeUntilAutoHideTutorialNotification = (float)jsonReader.ReadAsDecimal().Value;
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
