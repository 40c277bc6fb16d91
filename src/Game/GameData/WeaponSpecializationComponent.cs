using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
    /// <summary>
    /// Weapon specialization components component, specifies the weapon type for this weapon
    /// </summary>
    public class WeaponSpecializationComponent : GameDataComponent
    {
        private static WeaponSpecializationComponent s_empty;

        #region Properties

        /// <summary>
        /// Returns an empty instance of this class.
        /// </summary>
        public static WeaponSpecializationComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponSpecializationComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Specialization category for the ability
        /// </summary>
        public WeaponSpecializationCatagory SpecializationCategory { get; private set; }

        /// <summary>
        /// Value in decimal notation that is the percentage damage increase when using this weapon
        /// </summary>
        public Single BonusDamageMult { get; private set; }
        
        #endregion

        #region Methods
        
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
                    if (propertyName.Equals("SpecializationCategory"))
                    {
                        SpecializationCategory = (WeaponSpecializationCatagory)Enum.Parse(typeof(WeaponSpecializationCatagory), jsonReader.ReadAsString());  
                    }
                    else if (propertyName.Equals("BonusDamageMult"))
                    {
                        BonusDamageMult = (Single)jsonReader.ReadAsDecimal();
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
