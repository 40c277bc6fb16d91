using System.Collections.Generic;
namespace Game.GameData
{
    /// <summary>
    /// A collection of tables specifying character progression.
    /// </summary>
    public class CharacterProgressionDataComponent : Onyx.GameDataComponent
    {
        /// <summary>
        /// Max character classes a unit can have.
        /// </summary>
        public int MaxClasses { get; private set; }
        /// <summary>
        /// Number of super charges per character level.
        /// The list is indexed by character level.
        /// </summary>
        public List<int> SuperChargeCountByCharacterLevel { get; set; }
        /// <summary>
        /// WeaponProficiencyPoints per character level.
        /// The list is indexed by character level.
        /// </summary>
        public List<int> WeaponProficiencyPointsByCharacterLevel { get; set; }
        /// <summary>
        /// BaseMaxPowerPoolByPowerLevel.
        /// The list is indexed by power level.
        /// </summary>
        public List<int> BaseMaxPowerPoolByPowerLevel { get; set; }
        /// <summary>
        /// Valid races to select from when creating a character.
        /// </summary>
        public List<RaceGameData> CharacterCreationValidRaces { get; private set; }
        /// <summary>
        /// The unique identifiers for the valid races to select from when creating a character.
        /// </summary>
        public List<System.Guid> CharacterCreationValidRacesIDs { get; private set; }
        /// <summary>
        /// Valid cultures to select from when creating a character.
        /// </summary>
        public List<CultureGameData> CharacterCreationValidCultures { get; private set; }
        /// <summary>
        /// The unique identifiers for the valid cultures to select from when creating a character.
        /// </summary>
        public List<System.Guid> CharacterCreationValidCulturesIDs { get; private set; }
        /// <summary>
        /// Valid genders to select from when creating a character.
        /// </summary>
        public List<GenderGameData> CharacterCreationValidGenders { get; private set; }
        /// <summary>
        /// The unique identifiers for the valid genders to select from when creating a character.
        /// </summary>
        public List<System.Guid> CharacterCreationValidGendersIDs { get; private set; }
        /// <summary>
        /// PowerLevels based on character level if the character only has one class with ePowerLevelCalculation::CharacterLevel.
        /// The list is indexed by character level.
        /// </summary>
        public List<int> SingleClassPowerLevelByCharacterLevel { get; set; }
        /// <summary>
        /// PowerLevels based on character level if the character only has two classes with ePowerLevelCalculation::CharacterLevel.
        /// The list is indexed by character level.
        /// </summary>
        public List<int> MultiClassPowerLevelByCharacterLevel { get; set; }
         
        private static CharacterProgressionDataComponent s_empty = null;
        public static CharacterProgressionDataComponent Empty
        {
            get
            {
                if(s_empty == null)
                {
                    s_empty = new CharacterProgressionDataComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
        {
            CharacterCreationValidRaces = new List<RaceGameData>();
            if(CharacterCreationValidRacesIDs != null)
            {
                for(int i = 0; i < CharacterCreationValidRacesIDs.Count; ++i)
                {
                    if(CharacterCreationValidRacesIDs[i] != System.Guid.Empty)
                    {
                        RaceGameData gameData = gameDataManager.GetGameDataObject(CharacterCreationValidRacesIDs[i]) as RaceGameData;
                        if(gameData != null)
                        {
                            CharacterCreationValidRaces.Add(gameData);
                        }
                        else
                        {
                            CharacterCreationValidRaces.Add(RaceGameData.Empty);
                        }
                    }
                    else
                    {
                        CharacterCreationValidRaces.Add(RaceGameData.Empty);
                    }
                }
            }
            CharacterCreationValidCultures = new List<CultureGameData>();
            if(CharacterCreationValidCulturesIDs != null)
            {
                for(int i = 0; i < CharacterCreationValidCulturesIDs.Count; ++i)
                {
                    if(CharacterCreationValidCulturesIDs[i] != System.Guid.Empty)
                    {
                        CultureGameData gameData = gameDataManager.GetGameDataObject(CharacterCreationValidCulturesIDs[i]) as CultureGameData;
                        if(gameData != null)
                        {
                            CharacterCreationValidCultures.Add(gameData);
                        }
                        else
                        {
                            CharacterCreationValidCultures.Add(CultureGameData.Empty);
                        }
                    }
                    else
                    {
                        CharacterCreationValidCultures.Add(CultureGameData.Empty);
                    }
                }
            }
            CharacterCreationValidGenders = new List<GenderGameData>();
            if(CharacterCreationValidGendersIDs != null)
            {
                for(int i = 0; i < CharacterCreationValidGendersIDs.Count; ++i)
                {
                    if(CharacterCreationValidGendersIDs[i] != System.Guid.Empty)
                    {
                        GenderGameData gameData = gameDataManager.GetGameDataObject(CharacterCreationValidGendersIDs[i]) as GenderGameData;
                        if(gameData != null)
                        {
                            CharacterCreationValidGenders.Add(gameData);
                        }
                        else
                        {
                            CharacterCreationValidGenders.Add(GenderGameData.Empty);
                        }
                    }
                    else
                    {
                        CharacterCreationValidGenders.Add(GenderGameData.Empty);
                    }
                }
            }
        }

        protected override void InitEmptyComponent()
        {
            CharacterCreationValidRaces = new List<RaceGameData>();
            CharacterCreationValidCultures = new List<CultureGameData>();
            CharacterCreationValidGenders = new List<GenderGameData>();
        }

        public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            while(jsonReader.Read())
            {
                if (Newtonsoft.Json.JsonToken.PropertyName == jsonReader.TokenType)
                {
                    string propName = jsonReader.Value as string;
                    if ("MaxClasses".Equals(propName))
                    {
                        MaxClasses = jsonReader.ReadAsInt32().Value;
                    }
                    else if ("SuperChargeCountByCharacterLevel".Equals(propName))
                    {
                        SuperChargeCountByCharacterLevel = Onyx.GameDataObject.ParseIntArray(jsonReader);
                    }
                    else if ("WeaponProficiencyPointsByCharacterLevel".Equals(propName))
                    {
                        WeaponProficiencyPointsByCharacterLevel = Onyx.GameDataObject.ParseIntArray(jsonReader);
                    }
                    else if ("BaseMaxPowerPoolByPowerLevel".Equals(propName))
                    {
                        BaseMaxPowerPoolByPowerLevel = Onyx.GameDataObject.ParseIntArray(jsonReader);
                    }
                    else if ("CharacterCreationValidRacesIDs".Equals(propName))
                    {
                        CharacterCreationValidRacesIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if ("CharacterCreationValidCulturesIDs".Equals(propName))
                    {
                        CharacterCreationValidCulturesIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if ("CharacterCreationValidGendersIDs".Equals(propName))
                    {
                        CharacterCreationValidGendersIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if ("SingleClassPowerLevelByCharacterLevel".Equals(propName))
                    {
                        SingleClassPowerLevelByCharacterLevel = Onyx.GameDataObject.ParseIntArray(jsonReader);
                    }
                    else if ("MultiClassPowerLevelByCharacterLevel".Equals(propName))
                    {
                        MultiClassPowerLevelByCharacterLevel = Onyx.GameDataObject.ParseIntArray(jsonReader);
                    }
                }
                else if (Newtonsoft.Json.JsonToken.EndObject == jsonReader.TokenType)
                {
                    return;
                }
            }
        }
    }
}
