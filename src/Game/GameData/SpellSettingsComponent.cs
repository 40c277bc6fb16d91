/*
 * Holds global spell limits read from game data JSON: the highest spell level, the number of
 * spells a grimoire may hold per level, and a ConsumableUsageType for spells. Parse fills these
 * from the component's object and returns at its closing brace. Empty returns one shared instance,
 * built on first use.
 */
using Newtonsoft.Json;
using Onyx;


namespace Game.GameData
{
    public class SpellSettingsComponent : GameDataComponent
    {
        #region Singleton Empty Object
        private static SpellSettingsComponent s_empty;
        #endregion
        
        #region Constructors
        public SpellSettingsComponent()
            : base()
        {
        }
        #endregion Constructors
        
        
        #region Properties
        public static SpellSettingsComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new SpellSettingsComponent();
                    s_empty.InitEmptyComponent();
                }
                
                return s_empty;
            }
        }

        /// <summary>
        /// Stays 0 unless Parse reads the key; nothing here checks its range.
        /// </summary>
        public int MaxSpellLevel
        {
            get;
            private set;
        }

        public int GrimoireMaxSpellsPerLevel
        {
            get;
            private set;
        }

        public ConsumableUsageType SpellUsageType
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
                    
                    if (propertyName.Equals("MaxSpellLevel"))
                    {
                        // A JSON null makes .Value throw, so whenever these keys appear their
                        // values must be numbers.
                        MaxSpellLevel = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("GrimoireMaxSpellsPerLevel"))
                    {
                        GrimoireMaxSpellsPerLevel = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("SpellUsageType"))
                    {
                        // Enum.Parse matches the member name case-sensitively; an unknown name
                        // throws ArgumentException.
                        SpellUsageType = (ConsumableUsageType)ConsumableUsageType.Parse(typeof(ConsumableUsageType), jsonReader.ReadAsString());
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
