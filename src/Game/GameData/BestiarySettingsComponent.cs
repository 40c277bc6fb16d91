namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using Game.GameData;
    using System;

    public class BestiarySettingsComponent : GameDataComponent
    {
        static BestiarySettingsComponent s_empty;

        /// <summary>
        /// while there is not base component assigned to a class (e.g. Mage), we can return the empty component.
        /// </summary>
        public static BestiarySettingsComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BestiarySettingsComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Gets the level threshold modifier.
        /// </summary>
        public int LevelScalingThresholdModifier
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the default reveal.
        /// </summary>
        /// <value>
        /// The default reveal.
        /// </value>
        public BestiaryRevealPointOverride[] DefaultReveal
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

                    if (propertyName.Equals("LevelScalingThresholdModifier"))
                    {
                        this.LevelScalingThresholdModifier = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("DefaultReveal"))
                    {
                        this.DefaultReveal = GameDataObject.ParseArray<BestiaryRevealPointOverride>(jsonReader);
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
