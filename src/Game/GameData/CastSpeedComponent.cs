namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using Game.GameData;
    using System;

    public class CastSpeedComponent : GameDataComponent
    {
        static CastSpeedComponent s_empty;

        /// <summary>
        /// while there is not base component assigned to a class (e.g. Mage), we can return the empty component.
        /// </summary>
        public static CastSpeedComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CastSpeedComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Gets the LOC table index of the display name for this cast speed.
        /// </summary>
        /// <value>
        /// The LOC table index of the display name for this cast speed.
        /// </value>
        public int DisplayName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the string table containing the this cast speed.
        /// </summary>
        public StringTableType DisplayNameStringTable
        {
            get
            {
                return StringTableType.Gui;
            }
        }

        /// <summary>
        /// Gets the name for this cast speed from the string table.
        /// </summary>
        /// <returns>The this cast speed name.</returns>
        public String GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Gui, this.DisplayName);
        }

        /// <summary>
        /// Gets the name for this cast speed for the give gender from the string table.
        /// </summary>
        /// <param name="gender">The gender of the object receiving the text.</param>
        /// <returns>the this cast speed name</returns>
        public String GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, this.DisplayName, gender);
        }

        public float Duration
        {
            get;
            private set;
        }

        protected override void InitEmptyComponent()
        {
            this.DisplayName = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("DisplayName"))
                    {
                        this.DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Duration"))
                    {
                        this.Duration = (float)jsonReader.ReadAsDecimal().Value;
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
