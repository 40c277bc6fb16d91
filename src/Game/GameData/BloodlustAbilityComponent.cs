namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using Game.GameData;
    using System;

    public class BloodlustAbilityComponent : GameDataComponent
    {
        static BloodlustAbilityComponent s_empty;

        /// <summary>
        /// while there is not base component assigned to a class (e.g. Mage), we can return the empty component.
        /// </summary>
        public static BloodlustAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BloodlustAbilityComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Gets the number of kills required to activate the bloodlust.
        /// </summary>
        /// <value>
        /// The number of kills.
        /// </value>
        public int NumberOfKills
        {
            get;
            private set;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("NumberOfKills"))
                    {
                        this.NumberOfKills = jsonReader.ReadAsInt32().Value;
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
