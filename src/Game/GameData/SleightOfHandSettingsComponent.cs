/*
 * Holds sleight-of-hand tuning read from game data JSON: two integer modifiers plus arrays of
 * per-level and per-item modifier entries. Parse fills the properties from a reader positioned
 * inside the component's object, and it hands each array to GameDataObject.ParseArray. Empty
 * supplies one shared instance, built on first use, for callers that have no data.
 */
using Newtonsoft.Json;
using Onyx;


namespace Game.GameData
{
    public class SleightOfHandSettingsComponent : GameDataComponent
    {
        #region Singleton Empty Object
        /// <summary>
        /// Backing store for Empty; it stays null until Empty is first read.
        /// </summary>
        private static SleightOfHandSettingsComponent s_empty;
        #endregion
        
        #region Constructors
        public SleightOfHandSettingsComponent()
            : base()
        {
        }
        #endregion Constructors
        
        
        #region Properties
        public static SleightOfHandSettingsComponent Empty
        {
            get
            {
                // The instance is built only on first access, and every later read returns the
                // same object. Anything stored into its settable arrays is therefore seen by every
                // user of Empty.
                if (s_empty == null)
                {
                    s_empty = new SleightOfHandSettingsComponent();
                    s_empty.InitEmptyComponent();
                }
                
                return s_empty;
            }
        }

        public int VisionModifier
        {
            get;
            private set;
        }

        public int DetectionModifier
        {
            get;
            private set;
        }

        public SleightOfHandLevelModifier[] LevelModifiers
        {
            get;
            set;
        }
        
        public SleightOfHandItemModifier[] ItemModifiers
        {
            get;
            set;
        }

        #endregion
        
        #region Methods
        public override void Parse(JsonTextReader jsonReader)
        {
            // Walks tokens until the first EndObject, which closes this component's object. This
            // relies on ParseArray consuming each nested array through its closing token;
            // otherwise an inner EndObject would end parsing early.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    
                    if (propertyName.Equals("VisionModifier"))
                    {
                        // ReadAsInt32 returns a nullable int, so a JSON null here makes .Value
                        // throw InvalidOperationException instead of giving zero.
                        VisionModifier = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("DetectionModifier"))
                    {
                        DetectionModifier = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("LevelModifiers"))
                    {
                        LevelModifiers = GameDataObject.ParseArray<SleightOfHandLevelModifier>(jsonReader);
                    }
                    else if (propertyName.Equals("ItemModifiers"))
                    {
                        ItemModifiers = GameDataObject.ParseArray<SleightOfHandItemModifier>(jsonReader);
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
