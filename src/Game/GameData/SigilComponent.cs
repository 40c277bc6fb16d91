/*
 * Describes a sigil: its range, pulse time, activation prerequisites, a linked ability, a ward
 * item, effects run on death, and whether it must die for combat to end. Parse reads the raw
 * values and the two linked IDs from JSON; UpdateReferences must run afterwards to turn those IDs
 * into objects and to let each death effect resolve its own references. After UpdateReferences, or
 * on the shared Empty instance, Ability, WardItem and DeathEffects are never null.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class SigilComponent : GameDataComponent
    {
        private static SigilComponent s_empty = null;

        public SigilComponent() { }

        public static SigilComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new SigilComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public float Range
        {
            get;
            private set;
        }

        public float PulseTime
        {
            get;
            private set;
        }

        public PrerequisiteData ActivationPrerequisites
        {
            get;
            set;
        }

        public GenericAbilityGameData Ability
        {
            get;
            private set;
        }

        /// <summary>
        /// Raw ID from Parse; Ability holds the object it resolves to. It stays Guid.Empty when the
        /// JSON has no AbilityID.
        /// </summary>
        public Guid AbilityID
        {
            get;
            private set;
        }

        public ItemGameData WardItem
        {
            get;
            private set;
        }

        /// <summary>
        /// Raw ID from Parse; WardItem holds the object it resolves to.
        /// </summary>
        public Guid WardItemID
        {
            get;
            private set;
        }

        public SigilEffects[] DeathEffects
        {
            get;
            set;
        }

        public bool MustDieForCombatToEnd
        {
            get;
            private set;
        }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as cast turns an object of another type into null, so an ID pointing at the
            // wrong kind of data ends up as Empty just like an unknown ID.
            Ability = gameDataManager.GetGameDataObject(AbilityID) as GenericAbilityGameData;
            if (Ability == null)
            {
                Ability = GenericAbilityGameData.Empty;
            }

            WardItem = gameDataManager.GetGameDataObject(WardItemID) as ItemGameData;
            if (WardItem == null)
            {
                WardItem = ItemGameData.Empty;
            }

            // Guarantees an array to iterate when the JSON had no DeathEffects property.
            if (DeathEffects == null)
            {
                DeathEffects = new SigilEffects[0];
            }

            for (int i = 0; i < DeathEffects.Length; i++)
            {
                DeathEffects[i].UpdateReferences(gameDataManager);
            }
        }

        protected override void InitEmptyComponent()
        {
            // The empty instance points at the Empty objects and an empty array, matching what
            // UpdateReferences yields when nothing resolves.
            Ability = GenericAbilityGameData.Empty;
            WardItem = ItemGameData.Empty;
            DeathEffects = new SigilEffects[0];
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("Range"))
                    {
                        // The number is read as a decimal and then narrowed to float; PulseTime
                        // below is read the same way.
                        Range = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("PulseTime"))
                    {
                        PulseTime = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("ActivationPrerequisites"))
                    {
                        ActivationPrerequisites = new PrerequisiteData();
                        // A new PrerequisiteData is created each time the property appears and is
                        // handed, with the reader, to the inherited two-argument Parse.
                        Parse(jsonReader, ActivationPrerequisites);
                    }
                    else if (propertyName.Equals("AbilityID"))
                    {
                        // The Guid constructor throws on a null or badly formatted string.
                        AbilityID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("WardItemID"))
                    {
                        WardItemID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("DeathEffects"))
                    {
                        DeathEffects = ParseArray<SigilEffects>(jsonReader);
                    }
                    else if (propertyName.Equals("MustDieForCombatToEnd"))
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws
                        // otherwise.
                        MustDieForCombatToEnd = bool.Parse(jsonReader.ReadAsString());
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
