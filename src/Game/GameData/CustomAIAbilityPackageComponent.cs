/*
 * Describes a custom AI ability package: a list of ability GUIDs plus one base ability GUID. Parse
 * reads them from a JSON object, and UpdateReferences resolves them into GenericAbilityGameData
 * objects. The resolved list keeps one entry per ID, in the same order, and any blank or
 * unresolvable ID gets GenericAbilityGameData.Empty in its slot. The base reference likewise falls
 * back to Empty, so after UpdateReferences neither property is null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
    public class CustomAIAbilityPackageComponent : GameDataComponent
    {
        #region Empty

        /// <summary>
        /// Created on first read of Empty and shared afterwards.
        /// </summary>
        private static CustomAIAbilityPackageComponent s_empty;
        public CustomAIAbilityPackageComponent() : base()
        {

        }

        public static CustomAIAbilityPackageComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CustomAIAbilityPackageComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        #endregion Empty

        #region Fields

        /// <summary>
        /// Rebuilt by every UpdateReferences call; entry i matches AbilitiesIDs[i].
        /// </summary>
        public List<GenericAbilityGameData> Abilities { get; private set; }
        /// <summary>
        /// Null if the JSON has no AbilitiesIDs key, which leaves Abilities empty.
        /// </summary>
        public List<Guid> AbilitiesIDs { get; private set; }

        public GenericAbilityGameData BaseAbilityReference { get; private set; }

        public Guid BaseAbilityReferenceID { get; private set; }

        #endregion Fields

        #region Functions

        /// <summary>
        /// Resolves the base reference first, then rebuilds the ability list. For example, IDs [A,
        /// Guid.Empty] with A found give [ability A, Empty].
        /// </summary>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            BaseAbilityReference = gameDataManager.GetGameDataObject(BaseAbilityReferenceID) as GenericAbilityGameData;
            if (BaseAbilityReference == null)
            {
                BaseAbilityReference = GenericAbilityGameData.Empty;
            }
            //abilities
            Abilities = new List<GenericAbilityGameData>();
            if (AbilitiesIDs != null)
            {
                for (int i = 0; i < AbilitiesIDs.Count; ++i)
                {
                    // Guid.Empty skips the lookup but still adds a placeholder, so indexes stay
                    // aligned.
                    if (AbilitiesIDs[i] != Guid.Empty)
                    {
                        GenericAbilityGameData ability = gameDataManager.GetGameDataObject(AbilitiesIDs[i]) as GenericAbilityGameData;
                        if (ability != null)
                        {
                            Abilities.Add(ability);
                        }
                        else
                        {
                            // Unknown IDs and objects of another type also become Empty rather
                            // than being dropped.
                            Abilities.Add(GenericAbilityGameData.Empty);
                        }
                    }
                    else
                    {
                        Abilities.Add(GenericAbilityGameData.Empty);
                    }
                }
            }
        }

        protected override void InitEmptyComponent()
        {
            BaseAbilityReference = GenericAbilityGameData.Empty;
            // An empty list, so the Empty instance can be iterated without a null check.
            Abilities = new List<GenericAbilityGameData>();
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Move through the JSON data until we reach the end of the current object
            while (jsonReader.Read())
            {
                // Only process the property names - we skip over any other token
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    // Get the name of the JSON property
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("AbilitiesIDs"))
                    {
                        // Replaces any earlier list; these IDs are resolved only when
                        // UpdateReferences runs.
                        AbilitiesIDs = ParseGuidArray(jsonReader);
                    }
                    else if (propertyName.Equals("BaseAbilityReferenceID"))
                    {
                        // new Guid throws FormatException on a malformed string and
                        // ArgumentNullException on a JSON null.
                        BaseAbilityReferenceID = new Guid(jsonReader.ReadAsString());
                    }
                }
                // Stop when we have reached the end of the entry
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
        #endregion Functions
    }
}
