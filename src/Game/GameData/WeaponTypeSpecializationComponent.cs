using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
    /// <summary>
    /// Weapon specialization components component, specifies the weapon type for this weapon
    /// </summary>
    public class WeaponTypeSpecializationComponent : GameDataComponent
    {
        private static WeaponTypeSpecializationComponent s_empty;

        #region Properties

        /// <summary>
        /// Returns an empty instance of this class.
        /// </summary>
        public static WeaponTypeSpecializationComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponTypeSpecializationComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// What weapon type that are associated with this ability
        /// </summary>
        public WeaponTypeStructure[] WeaponType { get; set; }

        /// <summary>
        /// If this is true, people who do not use an ability for a focus will reveice this bonus when using these weapon types
        /// </summary>
        public bool DisallowUniversal { get; private set; }

        /// <summary>
        /// A hidden status effect that will only be applied when a person uses these weapon types
        /// </summary>
        public StatusEffectGameData BonusAccuracyStatusEffect { get; private set; }

        /// <summary>
        /// ID version for the BonusAccuracyStatusEffect
        /// </summary>
        public Guid BonusAccuracyStatusEffectID { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Updates all gamedata object references
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            BonusAccuracyStatusEffect = gameDataManager.GetGameDataObject(BonusAccuracyStatusEffectID) as StatusEffectGameData;
            if (BonusAccuracyStatusEffect == null)
            {
                BonusAccuracyStatusEffect = StatusEffectGameData.Empty;
            }
        }

        /// <summary>
        /// Initializes the properties of the component to Empty
        /// </summary>
        protected override void InitEmptyComponent()
        {
            this.BonusAccuracyStatusEffect = StatusEffectGameData.Empty;
        }

        /// <summary>
        /// Parses the component data using a json reader
        /// </summary>
        /// <param name="jsonReader">Reader for a formatted Json file</param>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("WeaponType"))
                    {
                        this.WeaponType = GameDataObject.ParseArray<WeaponTypeStructure>(jsonReader);
                    }
                    else if (propertyName.Equals("DisallowUniversal"))
                    {
                        DisallowUniversal = bool.Parse(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("BonusAccuracyStatusEffectID"))
                    {
                        this.BonusAccuracyStatusEffectID = new System.Guid(jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Reached the end of the component, so we are finished parsing it
                    return;
                }
            }
        }

        #endregion
    }
}
