namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using Game.GameData;
    using System;
    using Newtonsoft.Json.Linq;

    public class BestiaryEntryComponent : GameDataComponent
    {
        static BestiaryEntryComponent s_empty;

        /// <summary>
        /// while there is not base component assigned to a class (e.g. Mage), we can return the empty component.
        /// </summary>
        public static BestiaryEntryComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BestiaryEntryComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Gets the character stats for this monster.
        /// </summary>
        public CharacterStatsGameData CharacterStats
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the ID of the character stats for this monster.
        /// </summary>
        public Guid CharacterStatsID
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the kills to master for this monster.
        /// </summary>
        public int KillsToMaster
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the experience multiplier for this monster.
        /// </summary>
        public float ExperienceMultiplier
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the bestiary entry this is a copy of.
        /// </summary>
        public BestiaryEntryGameData ParentObject
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the ID of the bestiary entry this is a copy of.
        /// </summary>
        public Guid ParentObjectID
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the original art for the pic on how this monster is used/drawn for the bestiary.
        /// </summary>
        public string PicturePath
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the LOC table index of the bestiary description.
        /// </summary>
        public int Description
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the string table containing the bestiary description.
        /// </summary>
        public StringTableType DescriptionStringTable
        {
            get
            {
                return StringTableType.Cyclopedia;
            }
        }

        /// <summary>
        /// Gets the description from the string table.
        /// </summary>
        /// <returns>The bestiary entry's description.</returns>
        public String GetDescription()
        {
            return StringTableManager.GetText(StringTableType.Cyclopedia, this.Description);
        }

        /// <summary>
        /// Gets the description for the given gender from the string table.
        /// </summary>
        /// <param name="gender">The gender of the object receiving the text.</param>
        /// <returns>the bestiary entry's description</returns>
        public String GetDescription(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Cyclopedia, this.Description, gender);
        }


        /// <summary>
        /// Defines whether this should use token damage or the primary/secondary attack damage as imported here.
        /// </summary>
        public bool OverrideDamage
        {
            get;
            private set;
        }

        /// <summary>
        /// Primary damage definition, in case OverrideDamage is true.
        /// </summary>
        public DamageData PrimaryDamage
        {
            get;
            set;
        }

        /// <summary>
        /// Secondary damage definition, in case OverrideDamage is true.
        /// </summary>
        public DamageData SecondaryDamage
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the override reveal points.
        /// </summary>
        /// <value>
        /// The override reveal points.
        /// </value>
        public BestiaryRevealPointOverride[] OverrideRevealPoints
        {
            get;
            set;
        }


        /// <summary>
        /// Updates the component's references after all objects have been loaded.
        /// </summary>
        /// <param name="gameDataManager">Game data manager.</param>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            this.CharacterStats = gameDataManager.GetGameDataObject(this.CharacterStatsID) as CharacterStatsGameData;
            if (this.CharacterStats == null)
            {
                this.CharacterStats = CharacterStatsGameData.Empty;
            }

            this.ParentObject = gameDataManager.GetGameDataObject(this.ParentObjectID) as BestiaryEntryGameData;
            if (this.ParentObject == null)
            {
                this.ParentObject = BestiaryEntryGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            this.CharacterStats = CharacterStatsGameData.Empty;
            this.ParentObject = BestiaryEntryGameData.Empty;
            this.Description = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    String propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("CharacterStatsID"))
                    {
                        this.CharacterStatsID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("KillsToMaster"))
                    {
                        this.KillsToMaster = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("ExperienceMultiplier"))
                    {
                        this.ExperienceMultiplier = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("ParentObjectID"))
                    {
                        this.ParentObjectID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("PicturePath"))
                    {
                        this.PicturePath = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("Description"))
                    {
                        this.Description = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("OverrideDamage"))
                    {
                        this.OverrideDamage = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("PrimaryDamage"))
                    {
                        this.PrimaryDamage = new DamageData();
                        GameDataStructure.Parse(jsonReader, this.PrimaryDamage);
                    }
                    else if (propertyName.Equals("SecondaryDamage"))
                    {
                        this.SecondaryDamage = new DamageData();
                        GameDataStructure.Parse(jsonReader, this.SecondaryDamage);
                    }
                    else if (propertyName.Equals("OverrideRevealPoints"))
                    {
                        this.OverrideRevealPoints = GameDataObject.ParseArray<BestiaryRevealPointOverride>(jsonReader);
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
