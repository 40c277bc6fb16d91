using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
    /// <summary>
    /// Weapon type components component, specifies the weapon type for this weapon
    /// </summary>
    public class WeaponTypeComponent : GameDataComponent
    {
        private static WeaponTypeComponent s_empty;

        #region Properties

        /// <summary>
        /// Returns an empty instance of this class.
        /// </summary>
        public static WeaponTypeComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponTypeComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Name string token for the UI string table
        /// </summary>
        public int DisplayName { get; private set; }

        /// <summary>
        /// Returns the StringTableType used for DisplayName
        /// </summary>
        public StringTableType DisplayNameStringTable
        {
            get { return StringTableType.Items; }
        }
        
        /// <summary>
        /// Returns the corresponding DisplayName string for the default language.
        /// </summary>
        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Items, DisplayName);
        }
        
        /// <summary>
        /// Returns the corresponding DisplayName string for the specified gender.
        /// </summary>
        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Items, DisplayName, gender);
        }

        /// <summary>
        /// The archetype of a weapon, ie, what will the props and appearance be
        /// </summary>
        public EquippableGameData Archetype { get; private set; }

        /// <summary>
        /// The ID of the archetype
        /// </summary>
        public Guid ArchetypeID { get; private set; }

        /// <summary>
        /// The weapon type
        /// </summary>
        public WeaponType Type { get; private set; }

        #endregion
        
        #region Methods
        
        /// <summary>
        /// Updates all gamedata object references
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            Archetype = gameDataManager.GetGameDataObject(ArchetypeID) as EquippableGameData;
            if (Archetype == null)
            {
                Archetype = EquippableGameData.Empty;
            }
        }

        /// <summary>
        /// Initializes the properties of the component to Empty
        /// </summary>
        protected override void InitEmptyComponent()
        {
            this.Archetype = EquippableGameData.Empty;
            DisplayName = -1;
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
                    if (propertyName.Equals("DisplayName"))
                    {
                        this.DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("ArchetypeID"))
                    {
                        this.ArchetypeID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("Type"))
                    {
                        Type = (WeaponType)Enum.Parse(typeof(WeaponType), jsonReader.ReadAsString());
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
