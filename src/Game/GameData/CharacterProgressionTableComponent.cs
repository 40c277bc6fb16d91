/*
 * Holds one character progression table: a default class, a multi-class, default skills, a list of
 * subclasses and a flag that turns off resource rules. Parse fills the ID fields and arrays from
 * one JSON object; UpdateReferences must run afterwards to turn those IDs into game data objects
 * through the provider. Any reference that cannot be resolved becomes the matching type's Empty
 * object rather than null. Empty is a shared placeholder instance built by InitEmptyComponent.
 */
using System.Collections.Generic;

namespace Game.GameData
{
    /// <summary>
    /// A character progression table.
    /// </summary>
    public class CharacterProgressionTableComponent : Onyx.GameDataComponent
    {
        /// <summary>
        /// The initial class when this unit is created.
        /// </summary>
        public CharacterClassGameData DefaultClass { get; private set; }
        /// <summary>
        /// Unique identifier for the initial class when this unit is created.
        /// </summary>
        public System.Guid DefaultClassID { get; private set; }
        /// <summary>
        /// The initial multi-class when this unit is created.
        /// </summary>
        public CharacterClassGameData MultiClass { get; private set; }
        /// <summary>
        /// Unique identifier for the initial multi-class when this unit is created.
        /// </summary>
        public System.Guid MultiClassID { get; private set; }
        /// <summary>
        /// Default Skills.
        /// </summary>
        public ProgressionSkillChoice[] Skills { get; set; }
        /// <summary>
        /// List of subclasses.
        /// </summary>
        public List<CharacterSubClassGameData> Subclasses { get; private set; }
        /// <summary>
        /// The unique identifiers for the list of subclasses.
        /// </summary>
        public List<System.Guid> SubclassesIDs { get; private set; }
        /// <summary>
        /// If true this character table ignores all Resource (ie. SuperCharge) rules.
        /// </summary>
        public bool IgnoreResources { get; private set; }

        /// <summary>
        /// Created on first read and then shared by every caller, so its Skills array and
        /// Subclasses list are a single instance for all users of Empty.
        /// </summary>
        private static CharacterProgressionTableComponent s_empty = null;
        public static CharacterProgressionTableComponent Empty
        {
            get 
            {
                if(s_empty == null)
                {
                    s_empty = new CharacterProgressionTableComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        
        public override void UpdateReferences(Onyx.IGameDataProvider gameDataManager)
        {
            // The 'as' cast gives null both when the lookup finds nothing and when it finds an
            // object of another type; either way the Empty fallback below means DefaultClass is
            // never null after this method.
            DefaultClass = gameDataManager.GetGameDataObject(DefaultClassID) as CharacterClassGameData;
            if(DefaultClass == null)
            {
                DefaultClass = CharacterClassGameData.Empty;
            }
            MultiClass = gameDataManager.GetGameDataObject(MultiClassID) as CharacterClassGameData;
            if(MultiClass == null)
            {
                MultiClass = CharacterClassGameData.Empty;
            }

            // Skills stays null when the JSON had no "Skills" key; an empty array here lets the
            // loop and later readers iterate without a null check.
            if(Skills == null)
            {
                Skills = new ProgressionSkillChoice[0];
            }
            for(int skillInd = 0; skillInd < Skills.Length; ++skillInd)
            {
                Skills[skillInd].UpdateReferences(gameDataManager);
            }

            // Rebuilt on every call, so repeated calls do not pile up entries. There is one entry
            // per ID, in order: for IDs [a, Guid.Empty, b] with b unknown, the result is [A,
            // Empty, Empty], so index i in both lists refers to the same slot.
            Subclasses = new List<CharacterSubClassGameData>();
            if(SubclassesIDs != null)
            {
                for(int i = 0; i < SubclassesIDs.Count; ++i)
                {
                    if(SubclassesIDs[i] != System.Guid.Empty)
                    {
                        CharacterSubClassGameData gameData = gameDataManager.GetGameDataObject(SubclassesIDs[i]) as CharacterSubClassGameData;
                        if(gameData != null)
                        {
                            Subclasses.Add(gameData);
                        }
                        else
                        {
                            Subclasses.Add(CharacterSubClassGameData.Empty);
                        }
                    }
                    else
                    {
                        Subclasses.Add(CharacterSubClassGameData.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Only the object references are set here; the IDs keep their default Guid.Empty,
        /// SubclassesIDs stays null and IgnoreResources stays false.
        /// </summary>
        protected override void InitEmptyComponent()
        {
            DefaultClass = CharacterClassGameData.Empty;
            MultiClass = CharacterClassGameData.Empty;
            Skills = new ProgressionSkillChoice[0];
            Subclasses = new List<CharacterSubClassGameData>();
        }

        public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            // Reads until the first EndObject token, which ends this component's object; for a
            // recognised name, the following Read call consumes that property's value.
            while(jsonReader.Read())
            {
                if (Newtonsoft.Json.JsonToken.PropertyName == jsonReader.TokenType)
                {
                    string propName = jsonReader.Value as string;
                    if ("DefaultClassID".Equals(propName))
                    {
                        // The Guid constructor throws on a null or malformed string, so a JSON
                        // null here stops parsing with an exception.
                        DefaultClassID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if ("MultiClassID".Equals(propName))
                    {
                        MultiClassID = new System.Guid(jsonReader.ReadAsString());
                    }
                    else if ("Skills".Equals(propName))
                    {
                        Skills = Onyx.GameDataObject.ParseArray<ProgressionSkillChoice>(jsonReader);
                    }
                    else if ("SubclassesIDs".Equals(propName))
                    {
                        SubclassesIDs = Onyx.GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if ("IgnoreResources".Equals(propName))
                    {
                        // bool.Parse accepts "true" or "false" in any letter case and throws on
                        // any other text.
                        IgnoreResources = bool.Parse(jsonReader.ReadAsString());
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
