namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using Game.GameData;
    using System;

    public class ChallengeComponent : GameDataComponent
    {
        static ChallengeComponent s_empty;

        /// <summary>
        /// while there is not base component assigned to a class (e.g. Mage), we can return the empty component.
        /// </summary>
        public static ChallengeComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ChallengeComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Gets the LOC table index of the display name for this challenge.
        /// </summary>
        /// <value>
        /// The LOC table index of the display name for this challenge.
        /// </value>
        public int DisplayName
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the string table containing the this challenge.
        /// </summary>
        public StringTableType DisplayNameStringTable
        {
            get
            {
                return StringTableType.Achievements;
            }
        }

        /// <summary>
        /// Gets the name for this challenge from the string table.
        /// </summary>
        /// <returns>The this challenge name.</returns>
        public String GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Achievements, this.DisplayName);
        }

        /// <summary>
        /// Gets the name for this challenge for the give gender from the string table.
        /// </summary>
        /// <param name="gender">The gender of the object receiving the text.</param>
        /// <returns>the this challenge name</returns>
        public String GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Achievements, this.DisplayName, gender);
        }

        /// <summary>
        /// Gets the LOC table index of the display description for this challenge.
        /// </summary>
        /// <value>
        /// The LOC table index of the display description for this challenge.
        /// </value>
        public int DisplayDescription
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the string table containing the this challenge.
        /// </summary>
        public StringTableType DisplayDescriptionStringTable
        {
            get
            {
                return StringTableType.Achievements;
            }
        }

        /// <summary>
        /// Gets the description for this challenge from the string table.
        /// </summary>
        /// <returns>The this challenge description.</returns>
        public String GetDisplayDescription()
        {
            return StringTableManager.GetText(StringTableType.Achievements, this.DisplayDescription);
        }

        /// <summary>
        /// Gets the description for this challenge for the give gender from the string table.
        /// </summary>
        /// <param name="gender">The gender of the object receiving the text.</param>
        /// <returns>the this challenge description</returns>
        public String GetDisplayDescription(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Achievements, this.DisplayDescription, gender);
        }

        /// <summary>
        /// Gets the when to check this challenge's flag.
        /// </summary>
        /// <value>
        /// The when to check flag.
        /// </value>
        public AchievementCheckFlag WhenToCheckFlag
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the conditions.
        /// </summary>
        /// <value>
        /// The conditions.
        /// </value>
        public AchievementCondition[] Conditions
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the condition logical operator.
        /// </summary>
        /// <value>
        /// The condition logical operator.
        /// </value>
        public LogicalOperator ConditionLogicalOperator
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the new game bonus point count.
        /// </summary>
        /// <value>
        /// The new game bonus point count.
        /// </value>
        public int NewGameBonusPoints
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ChallengeComponent"/> is hidden.
        /// </summary>
        /// <value>
        ///   <c>true</c> if hidden; otherwise, <c>false</c>.
        /// </value>
        public bool Hidden
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public String Icon
        {
            get;
            private set;
        }

        protected override void InitEmptyComponent()
        {
            this.DisplayName = -1;
            this.DisplayDescription = -1;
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
                    else if (propertyName.Equals("DisplayDescription"))
                    {
                        this.DisplayDescription = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("WhenToCheckFlag"))
                    {
                        this.WhenToCheckFlag = (AchievementCheckFlag)Enum.Parse(typeof(AchievementCheckFlag), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("Conditions"))
                    {
                        this.Conditions = GameDataObject.ParseArray<AchievementCondition>(jsonReader);
                    }
                    else if (propertyName.Equals("ConditionLogicalOperator"))
                    {
                        this.ConditionLogicalOperator = (LogicalOperator)Enum.Parse(typeof(LogicalOperator), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("NewGameBonusPoints"))
                    {
                        this.NewGameBonusPoints = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Hidden"))
                    {
                        this.Hidden = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("Icon"))
                    {
                        this.Icon = jsonReader.ReadAsString();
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
