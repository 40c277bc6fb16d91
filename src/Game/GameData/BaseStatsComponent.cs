namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using Game.GameData;
    using System;

    public class BaseStatsComponent : GameDataComponent
    {
        static BaseStatsComponent s_empty;

        /// <summary>
        /// while there is not base component assigned to a class (e.g. Mage), we can return the empty component.
        /// </summary>
        public static BaseStatsComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BaseStatsComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is player class.
        /// </summary>
        public bool IsPlayerClass
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the base deflection.
        /// </summary>
        public int BaseDeflection
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the base fortitude.
        /// </summary>
        public int BaseFortitude
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the base reflexes.
        /// </summary>
        public int BaseReflexes
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the base will.
        /// </summary>
        public int BaseWill
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the melee accuracy bonus.
        /// </summary>
        public int MeleeAccuracyBonus
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the ranged accuracy bonus.
        /// </summary>
        public int RangedAccuracyBonus
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the max health for level 0.
        /// </summary>
        public int MaxHealth
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the health per level-up.
        /// </summary>
        public int HealthPerLevel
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

                    if (propertyName.Equals("IsPlayerClass"))
                    {
                        this.IsPlayerClass = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("BaseDeflection"))
                    {
                        this.BaseDeflection = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("BaseFortitude"))
                    {
                        this.BaseFortitude = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("BaseReflexes"))
                    {
                        this.BaseReflexes = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("BaseWill"))
                    {
                        this.BaseWill = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("MeleeAccuracyBonus"))
                    {
                        this.MeleeAccuracyBonus = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("RangedAccuracyBonus"))
                    {
                        this.RangedAccuracyBonus = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("MaxHealth"))
                    {
                        this.MaxHealth = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("HealthPerLevel"))
                    {
                        this.HealthPerLevel = jsonReader.ReadAsInt32().Value;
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
