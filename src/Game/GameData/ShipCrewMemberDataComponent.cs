/*
 * Describes a crew member template. Parse stores plain values and raw GUIDs from JSON.
 * UpdateReferences has to run after Parse: it looks up CharacterStatsID and each of PersonalityIDs
 * through an IGameDataProvider, and asks every default trait to resolve its own references.
 * Lookups that fail fall back to the matching Empty placeholders, so the resolved personality list
 * keeps one entry per id. Empty returns one shared instance prepared with the same fallbacks.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;
    using System.Collections.Generic;

    public class ShipCrewMemberDataComponent : GameDataComponent
    {
        /// <summary>
        /// Null until Empty is first read; after that every read returns this instance.
        /// </summary>
        private static ShipCrewMemberDataComponent s_empty = null;

        public ShipCrewMemberDataComponent() : base()
        {
        }

        public string CrewPrefab { get; private set; }

        /// <summary>
        /// Null after Parse alone; filled by UpdateReferences or, on the placeholder, by
        /// InitEmptyComponent.
        /// </summary>
        public CharacterStatsGameData CharacterStats { get; private set; }

        /// <summary>
        /// Raw id from Parse; it keeps the Guid default when the key is absent.
        /// </summary>
        public Guid CharacterStatsID { get; private set; }

        /// <summary>
        /// Null unless the JSON has a VisibilityConditions key.
        /// </summary>
        public PrerequisiteData VisibilityConditions { get; set; }

        public int HireCost { get; private set; }

        public int BaseWage { get; private set; }

        public int BaseFood { get; private set; }

        public int BaseDrink { get; private set; }

        public int OverrideSailorTales { get; private set; }

        /// <summary>
        /// Null after Parse when the key is absent; UpdateReferences replaces null with an empty
        /// array.
        /// </summary>
        public ShipCrewJobTraitStructure[] DefaultTraits { get; set; }

        /// <summary>
        /// Built by UpdateReferences with one entry per PersonalityIDs element, in the same order.
        /// </summary>
        public List<ShipCrewPersonalityGameData> Personality { get; private set; }

        public List<Guid> PersonalityIDs { get; private set; }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // The as-cast gives null when the provider's result is null or of another type; either
            // way the placeholder below is used.
            this.CharacterStats = gameDataManager.GetGameDataObject(this.CharacterStatsID) as CharacterStatsGameData;
            if (this.CharacterStats == null)
            {
                this.CharacterStats = CharacterStatsGameData.Empty;
            }
            // Replacing null lets the loop below and later readers use Length without a null
            // check.
            if (this.DefaultTraits == null)
            {
                this.DefaultTraits = new ShipCrewJobTraitStructure[0];
            }
            for (int i = 0; i < this.DefaultTraits.Length; i++)
            {
                // Each trait resolves its own references with the same provider.
                this.DefaultTraits[i].UpdateReferences(gameDataManager);
            }
            // A new list on each call, so running UpdateReferences again rebuilds it instead of
            // appending duplicates.
            this.Personality = new List<ShipCrewPersonalityGameData>();
            // Without PersonalityIDs the list stays empty.
            if (this.PersonalityIDs != null)
            {
                for (int j = 0; j < this.PersonalityIDs.Count; j++)
                {
                    // Guid.Empty and unresolved ids both get the placeholder, so indexes stay
                    // aligned. For example, ids [A, Guid.Empty, C] with C not found give [A's
                    // object, Empty, Empty].
                    if (this.PersonalityIDs[j] != Guid.Empty)
                    {
                        ShipCrewPersonalityGameData item = gameDataManager.GetGameDataObject(this.PersonalityIDs[j]) as ShipCrewPersonalityGameData;
                        if (item != null)
                        {
                            this.Personality.Add(item);
                        }
                        else
                        {
                            this.Personality.Add(ShipCrewPersonalityGameData.Empty);
                        }
                    }
                    else
                    {
                        this.Personality.Add(ShipCrewPersonalityGameData.Empty);
                    }
                }
            }
        }

        public static ShipCrewMemberDataComponent Empty
        {
            get
            {
                if (ShipCrewMemberDataComponent.s_empty == null)
                {
                    ShipCrewMemberDataComponent.s_empty = new ShipCrewMemberDataComponent();
                    ShipCrewMemberDataComponent.s_empty.InitEmptyComponent();
                }
                return ShipCrewMemberDataComponent.s_empty;
            }
        }

        protected override void InitEmptyComponent()
        {
            // The shared placeholder gets the same fallbacks that UpdateReferences gives a record
            // with no resolvable references.
            this.CharacterStats = CharacterStatsGameData.Empty;
            this.DefaultTraits = new ShipCrewJobTraitStructure[0];
            this.Personality = new List<ShipCrewPersonalityGameData>();
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Stops at the first EndObject. Names are compared case-sensitively, and a repeated
            // name overwrites the earlier value.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string str = jsonReader.Value as string;
                    if (str.Equals("CrewPrefab"))
                    {
                        this.CrewPrefab = jsonReader.ReadAsString();
                    }
                    else if (str.Equals("CharacterStatsID"))
                    {
                        // new Guid throws FormatException for a malformed string and
                        // ArgumentNullException for a JSON null.
                        this.CharacterStatsID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (str.Equals("VisibilityConditions"))
                    {
                        this.VisibilityConditions = new PrerequisiteData();
                        // A fresh PrerequisiteData is made for each occurrence and filled from the
                        // nested JSON value by GameDataStructure.Parse.
                        GameDataStructure.Parse(jsonReader, this.VisibilityConditions);
                    }
                    else if (str.Equals("HireCost"))
                    {
                        // This and the other integer reads below throw InvalidOperationException
                        // on a JSON null, because .Value is taken from an empty int?.
                        this.HireCost = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("BaseWage"))
                    {
                        this.BaseWage = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("BaseFood"))
                    {
                        this.BaseFood = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("BaseDrink"))
                    {
                        this.BaseDrink = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("OverrideSailorTales"))
                    {
                        this.OverrideSailorTales = jsonReader.ReadAsInt32().Value;
                    }
                    else if (str.Equals("DefaultTraits"))
                    {
                        this.DefaultTraits = GameDataObject.ParseArray<ShipCrewJobTraitStructure>(jsonReader);
                    }
                    else if (str.Equals("PersonalityIDs"))
                    {
                        // Only ids are kept here; UpdateReferences turns them into Personality.
                        this.PersonalityIDs = GameDataObject.ParseGuidArray(jsonReader);
                    }
                    else if (str.Equals("Portrait"))
                    {
                        this.Portrait = jsonReader.ReadAsString();
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Set from the Portrait key in Parse; null when absent.
        /// </summary>
        public string Portrait { get; private set; }
    }
}
