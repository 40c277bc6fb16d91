using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
    /// <summary>
    /// Weapon focus ability component, specifies the weapon specialization category for this ability
    /// </summary>
    public class WeaponFocusAbilityComponent : GameDataComponent
    {
        private static WeaponFocusAbilityComponent s_empty;

        #region Properties

        /// <summary>
        /// Returns an empty instance of this class.
        /// </summary>
        public static WeaponFocusAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponFocusAbilityComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Specialization category for the ability
        /// </summary>
        public WeaponSpecializationCatagory SpecializationCategory { get; private set; }
        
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
