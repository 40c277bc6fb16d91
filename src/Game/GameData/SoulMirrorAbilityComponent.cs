/*
 * Holds a single reflect chance, read from game data JSON and stored as a float. Parse scans the
 * component's object for ReflectChance and returns at its closing brace. Empty yields one shared
 * instance, built on first use.
 */
using Newtonsoft.Json;
using Onyx;


namespace Game.GameData
{
    public class SoulMirrorAbilityComponent : GameDataComponent
    {
        #region Singleton Empty Object
        private static SoulMirrorAbilityComponent s_empty;
        #endregion
        
        #region Constructors
        public SoulMirrorAbilityComponent()
            : base()
        {
        }
        #endregion Constructors
        
        
        #region Properties
        public static SoulMirrorAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new SoulMirrorAbilityComponent();
                    s_empty.InitEmptyComponent();
                }
                
                return s_empty;
            }
        }


        /// <summary>
        /// Only Parse sets this, so it stays 0 when the key is absent.
        /// </summary>
        public float ReflectChance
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
                    
                    if (propertyName.Equals("ReflectChance"))
                    {
                        // The number is read as decimal and narrowed to float, so 0.1, for
                        // example, becomes the nearest float. A JSON null makes .Value throw.
                        ReflectChance = (float)jsonReader.ReadAsDecimal().Value;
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
