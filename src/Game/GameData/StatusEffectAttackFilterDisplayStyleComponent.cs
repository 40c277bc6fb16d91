/*
 * Holds a display format for status effect attack filters: an ID into the GUI string table and an
 * array of intrinsic attack filter strings. GetFormatString looks the ID up through
 * StringTableManager, with or without a gender. Parse fills both values from the component's
 * object. The shared Empty instance sets the ID to -1 instead of 0.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class StatusEffectAttackFilterDisplayStyleComponent : GameDataComponent
    {
        #region Singleton Empty Object
        private static StatusEffectAttackFilterDisplayStyleComponent s_empty;
        #endregion
        
        #region Constructors
        public StatusEffectAttackFilterDisplayStyleComponent()
            : base()
        {
        }
        #endregion Constructors
        
        
        #region Properties
        public static StatusEffectAttackFilterDisplayStyleComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new StatusEffectAttackFilterDisplayStyleComponent();
                    s_empty.InitEmptyComponent();
                }
                
                return s_empty;
            }
        }

        /// <summary>
        /// An integer string ID, not text. It is always looked up in the table that
        /// FormatStringStringTable names.
        /// </summary>
        public int FormatString
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Always the Gui table; no data can change it.
        /// </summary>
        public StringTableType FormatStringStringTable
        {
            get
            {
                return StringTableType.Gui;
            }
        }
        public string GetFormatString()
        {
            return StringTableManager.GetText(FormatStringStringTable, FormatString);
        }
        
        /// <summary>
        /// The same lookup as above, with gender passed on to StringTableManager.GetText.
        /// </summary>
        public string GetFormatString(Gender gender)
        {
            return StringTableManager.GetText(FormatStringStringTable, FormatString, gender);
        }

        public GuiDatabaseString[] IntrinsicAttackFilters
        {
            get;
            set;
        }

        #endregion
        
        #region Methods
        /// <summary>
        /// Sets the empty instance's FormatString to -1 instead of the default 0;
        /// IntrinsicAttackFilters stays unset.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            FormatString = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    
                    if (propertyName.Equals("FormatString"))
                    {
                        // ReadAsInt32 gives null for a JSON null, and .Value then throws.
                        FormatString = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("IntrinsicAttackFilters"))
                    {
                        IntrinsicAttackFilters = GameDataObject.ParseArray<GuiDatabaseString>(jsonReader);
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
