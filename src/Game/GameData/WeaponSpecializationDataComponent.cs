using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// Weapon specialization data component
    /// </summary>
    public class WeaponSpecializationDataComponent : GameDataComponent
    {
        private static WeaponSpecializationDataComponent s_empty;

        #region Properties

        /// <summary>
        /// Returns an empty instance of this class.
        /// </summary>
        public static WeaponSpecializationDataComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponSpecializationDataComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Adventurer weapon types for this gamedata object
        /// </summary>
        public WeaponTypeStructure[] AdventurerWeaponTypes { get; set; }

        /// <summary>
        /// Knight weapon types for this gamedata object
        /// </summary>
        public WeaponTypeStructure[] KnightWeaponTypes { get; set; }

        /// <summary>
        /// Noble weapon types for this gamedata object
        /// </summary>
        public WeaponTypeStructure[] NobleWeaponTypes { get; set; }

        /// <summary>
        /// Peasant weapon types for this gamedata object
        /// </summary>
        public WeaponTypeStructure[] PeasantWeaponTypes { get; set; }

        /// <summary>
        /// Ruffian weapon types for this gamedata object
        /// </summary>
        public WeaponTypeStructure[] RuffianWeaponTypes { get; set; }

        /// <summary>
        /// Soldier weapon types for this gamedata object
        /// </summary>
        public WeaponTypeStructure[] SoldierWeaponTypes { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Parses the gamedata component from the json file
        /// </summary>
        /// <param name="jsonReader">The json file to parse the gamedata component from</param>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("AdventurerWeaponTypes"))
                    {
                        this.AdventurerWeaponTypes = GameDataObject.ParseArray<WeaponTypeStructure>(jsonReader);
                    }
                    else if (propertyName.Equals("KnightWeaponTypes"))
                    {
                        this.KnightWeaponTypes = GameDataObject.ParseArray<WeaponTypeStructure>(jsonReader);
                    }
                    else if (propertyName.Equals("NobleWeaponTypes"))
                    {
                        this.NobleWeaponTypes = GameDataObject.ParseArray<WeaponTypeStructure>(jsonReader);
                    }
                    else if (propertyName.Equals("PeasantWeaponTypes"))
                    {
                        this.PeasantWeaponTypes = GameDataObject.ParseArray<WeaponTypeStructure>(jsonReader);
                    }
                    else if (propertyName.Equals("RuffianWeaponTypes"))
                    {
                        this.RuffianWeaponTypes = GameDataObject.ParseArray<WeaponTypeStructure>(jsonReader);
                    }
                    else if (propertyName.Equals("SoldierWeaponTypes"))
                    {
                        this.SoldierWeaponTypes = GameDataObject.ParseArray<WeaponTypeStructure>(jsonReader);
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
