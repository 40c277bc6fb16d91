/*
 * Holds which special generic ability this component stands for, read from game data JSON as an
 * enum name. Parse converts the text with Enum.Parse and returns at the end of the object. Empty
 * gives one shared instance, built on first use.
 */
using Newtonsoft.Json;
using Onyx;


namespace Game.GameData
{
    public class SpecialGenericAbilityComponent : GameDataComponent
    {
        #region Singleton Empty Object
        private static SpecialGenericAbilityComponent s_empty;
        #endregion
        
        #region Constructors
        public SpecialGenericAbilityComponent()
            : base()
        {
        }
        #endregion Constructors
        
        
        #region Properties
        public static SpecialGenericAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new SpecialGenericAbilityComponent();
                    s_empty.InitEmptyComponent();
                }
                
                return s_empty;
            }
        }

        /// <summary>
        /// Stays at the enum's default value until Parse finds the key.
        /// </summary>
        public SpecialGenericAbilityType SpecialGenericAbilityType
        {
            get;
            private set;
        }


        #endregion
        
        #region Methods
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    
                    if (propertyName.Equals("SpecialGenericAbilityType"))
                    {
                        // The property shares its type's name, so this call resolves to the static
                        // Enum.Parse for that type. An unknown name throws ArgumentException, and
                        // a JSON null throws ArgumentNullException.
                        SpecialGenericAbilityType = (SpecialGenericAbilityType)SpecialGenericAbilityType.Parse(typeof(SpecialGenericAbilityType), jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
        #endregion
    }
}
