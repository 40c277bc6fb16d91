using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
    /// <summary>
    /// Stores specialization skill information for a WeaponMetaTypeGameData
    /// </summary>
    public class WeaponMetaTypeComponent : GameDataComponent
    {
        private static WeaponMetaTypeComponent s_empty;

        #region Properties

        /// <summary>
        /// Returns an empty instance of this class.
        /// </summary>
        public static WeaponMetaTypeComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeaponMetaTypeComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Gets the weapon types that belong to this meta type.
        /// </summary>
        public List<WeaponTypeGameData> WeaponTypes { get; private set; }

        /// <summary>
        /// This is used as a temporary variable on the serverside until references are updated
        /// </summary>
        public List<Guid> WeaponTypesIDs { get; private set; }

        /// <summary>
        /// Name string token for the UI string table
        /// </summary>
        public int DisplayName { get; private set; }

        /// <summary>
        /// Returns the StringTableType used for DisplayName
        /// </summary>
        public StringTableType DisplayNameStringTable
        {
            get { return StringTableType.Gui; }
        }

        /// <summary>
        /// Returns the corresponding DisplayName string for the default language.
        /// </summary>
        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName);
        }

        /// <summary>
        /// Returns the corresponding DisplayName string for the specified gender.
        /// </summary>
        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Gui, DisplayName, gender);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Updates all gamedata object references
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            WeaponTypes = new List<WeaponTypeGameData>();
            if (WeaponTypesIDs != null)
            {
                for (int i = 0; i < WeaponTypesIDs.Count; i++)
                {
                    if (WeaponTypesIDs[i] != Guid.Empty)
                    {
                        var weaponType = gameDataManager.GetGameDataObject(WeaponTypesIDs[i]) as WeaponTypeGameData;
                        if (weaponType != null)
                        {
                            WeaponTypes.Add(weaponType);
                        }
                        else
                        {
                            WeaponTypes.Add(WeaponTypeGameData.Empty);
                        }
                    }
                    else
                    {
                        WeaponTypes.Add(WeaponTypeGameData.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes the properties of the component to Empty
        /// </summary>
        protected override void InitEmptyComponent()
        {
            WeaponTypes = new List<WeaponTypeGameData>();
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
                    if (propertyName.Equals("WeaponTypesIDs"))
                    {
                        this.WeaponTypesIDs = GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if (propertyName.Equals("DisplayName"))
                    {
                        this.DisplayName = jsonReader.ReadAsInt32().Value;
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
