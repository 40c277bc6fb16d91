/*
 * Holds the links to eight skills: stealth, athletics, mechanics, survival, alchemy, herbalism,
 * arcana and sleight of hand. Parse reads one ID for each from JSON; UpdateReferences then looks
 * up each ID and keeps the skill data, or SkillGameData.Empty when the lookup fails or returns
 * another type. Empty is a lazily built shared instance whose eight skills are all
 * SkillGameData.Empty, so after UpdateReferences, or on Empty, no skill property is null.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class SkillManagerComponent : GameDataComponent
    {
        private static SkillManagerComponent s_empty = null;

        public SkillManagerComponent() { }

        public static SkillManagerComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new SkillManagerComponent();
                    // Runs once, when the cached instance is first created, filling all eight
                    // skill slots before the instance is returned.
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Each skill below comes as a pair: the resolved SkillGameData, set only by
        /// UpdateReferences or InitEmptyComponent, and the raw Guid that Parse reads.
        /// </summary>
        public SkillGameData StealthSkill
        {
            get;
            private set;
        }

        /// <summary>
        /// Stays Guid.Empty if the JSON has no StealthSkillID; the same holds for each of the other
        /// seven IDs.
        /// </summary>
        public Guid StealthSkillID
        {
            get;
            private set;
        }

        public SkillGameData AthleticsSkill
        {
            get;
            private set;
        }

        public Guid AthleticsSkillID
        {
            get;
            private set;
        }

        public SkillGameData MechanicsSkill
        {
            get;
            private set;
        }

        public Guid MechanicsSkillID
        {
            get;
            private set;
        }

        public SkillGameData SurvivalSkill
        {
            get;
            private set;
        }

        public Guid SurvivalSkillID
        {
            get;
            private set;
        }

        public SkillGameData AlchemySkill
        {
            get;
            private set;
        }

        public Guid AlchemySkillID
        {
            get;
            private set;
        }

        public SkillGameData HerbalismSkill
        {
            get;
            private set;
        }

        public Guid HerbalismSkillID
        {
            get;
            private set;
        }

        public SkillGameData ArcanaSkill
        {
            get;
            private set;
        }

        public Guid ArcanaSkillID
        {
            get;
            private set;
        }

        public SkillGameData SleightOfHandSkill
        {
            get;
            private set;
        }

        public Guid SleightOfHandSkillID
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads the IDs Parse stored, so it must run after Parse; each of the eight lookups is
        /// independent, and a failure in one leaves the others untouched.
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as cast gives null for any object that is not SkillGameData, so an ID that
            // points at another kind of data falls back to Empty just like an unknown ID.
            StealthSkill = gameDataManager.GetGameDataObject(StealthSkillID) as SkillGameData;
            if (StealthSkill == null)
            {
                StealthSkill = SkillGameData.Empty;
            }

            AthleticsSkill = gameDataManager.GetGameDataObject(AthleticsSkillID) as SkillGameData;
            if (AthleticsSkill == null)
            {
                AthleticsSkill = SkillGameData.Empty;
            }

            MechanicsSkill = gameDataManager.GetGameDataObject(MechanicsSkillID) as SkillGameData;
            if (MechanicsSkill == null)
            {
                MechanicsSkill = SkillGameData.Empty;
            }

            SurvivalSkill = gameDataManager.GetGameDataObject(SurvivalSkillID) as SkillGameData;
            if (SurvivalSkill == null)
            {
                SurvivalSkill = SkillGameData.Empty;
            }

            AlchemySkill = gameDataManager.GetGameDataObject(AlchemySkillID) as SkillGameData;
            if (AlchemySkill == null)
            {
                AlchemySkill = SkillGameData.Empty;
            }

            HerbalismSkill = gameDataManager.GetGameDataObject(HerbalismSkillID) as SkillGameData;
            if (HerbalismSkill == null)
            {
                HerbalismSkill = SkillGameData.Empty;
            }

            ArcanaSkill = gameDataManager.GetGameDataObject(ArcanaSkillID) as SkillGameData;
            if (ArcanaSkill == null)
            {
                ArcanaSkill = SkillGameData.Empty;
            }

            // The last of the eight lookups follows the same resolve-or-Empty pattern as the ones
            // above.
            SleightOfHandSkill = gameDataManager.GetGameDataObject(SleightOfHandSkillID) as SkillGameData;
            if (SleightOfHandSkill == null)
            {
                SleightOfHandSkill = SkillGameData.Empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            // Matches what UpdateReferences leaves when no ID resolves: all eight slots hold
            // SkillGameData.Empty.
            StealthSkill = SkillGameData.Empty;
            AthleticsSkill = SkillGameData.Empty;
            MechanicsSkill = SkillGameData.Empty;
            SurvivalSkill = SkillGameData.Empty;
            AlchemySkill = SkillGameData.Empty;
            HerbalismSkill = SkillGameData.Empty;
            ArcanaSkill = SkillGameData.Empty;
            SleightOfHandSkill = SkillGameData.Empty;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Reads tokens until the first EndObject; a scalar value under any property name not
            // listed below is read past and dropped.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    // Each property name sets exactly one ID; if a name appears twice, the later
                    // value overwrites the earlier.
                    if (propertyName.Equals("StealthSkillID"))
                    {
                        // The Guid constructor throws on a null or badly formatted string, and
                        // every one of the eight IDs is read this way.
                        StealthSkillID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AthleticsSkillID"))
                    {
                        AthleticsSkillID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("MechanicsSkillID"))
                    {
                        MechanicsSkillID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("SurvivalSkillID"))
                    {
                        SurvivalSkillID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AlchemySkillID"))
                    {
                        AlchemySkillID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("HerbalismSkillID"))
                    {
                        HerbalismSkillID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("ArcanaSkillID"))
                    {
                        ArcanaSkillID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("SleightOfHandSkillID"))
                    {
                        SleightOfHandSkillID = new Guid(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Parsing stops at the first EndObject, leaving the reader on that token.
                    break;
                }
            }
        }
    }
}
