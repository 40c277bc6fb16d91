namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using Game.GameData;
    using System;

    public class BloodComponent : GameDataComponent
    {
        static BloodComponent s_empty;

        /// <summary>
        /// while there is not base component assigned to a class (e.g. Mage), we can return the empty component.
        /// </summary>
        public static BloodComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BloodComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Gets the slash effect path.
        /// </summary>
        /// <value>
        /// The slash effect path.
        /// </value>
        public String SlashEffect
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the pierce effect path.
        /// </summary>
        /// <value>
        /// The pierce effect path.
        /// </value>
        public String PierceEffect
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the crush effect path.
        /// </summary>
        /// <value>
        /// The crush effect path.
        /// </value>
        public String CrushEffect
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

                    if (propertyName.Equals("SlashEffect"))
                    {
                        this.SlashEffect = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("PierceEffect"))
                    {
                        this.PierceEffect = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("CrushEffect"))
                    {
                        this.CrushEffect = jsonReader.ReadAsString();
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
