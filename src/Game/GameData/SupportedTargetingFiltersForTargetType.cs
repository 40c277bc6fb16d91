using System;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json;

using OEIFormats.FlowCharts;

using Onyx;

using OEIFormats;

namespace Game.GameData
{
    /// <summary>
    /// Structure providing the TargetingFilters supported by a target type value in the Gbs.
    /// </summary>
    public class SupportedTargetingFiltersForTargetType : GameDataStructure
    {
        /// <summary>
        /// Constructor for the struct
        /// </summary>
        public SupportedTargetingFiltersForTargetType()
        {

        }

        /// <summary>
        /// The Game Data's Target Type value which the supported Targeting Filters 
        /// in this struct can be assigned to
        /// </summary>
        public TargetType TargetTypeValue { get; private set; }

        /// <summary>
        /// The CustomAITargetingFilterGameData that can be assigned with the TargetingType 
        /// value in this struct
        /// </summary>
        public List<CustomAITargetingFilterGameData> SupportedTargetingFilters { get; private set; }
        
        /// <summary>
        /// The CustomAITargetingFilterGameData Guids that are associated with this combination
        /// in this struct. 
        /// </summary>
        public List<Guid> SupportedTargetingFiltersIDs { get; private set; }

        #region GameDataStructure Overridden Functions

        /// <summary>
        /// Updates all references
        /// </summary>
        /// <param name="gameDataManager"></param>
        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            SupportedTargetingFilters = new List<CustomAITargetingFilterGameData>();
            if (SupportedTargetingFiltersIDs != null)
            {
                for (int i = 0; i < SupportedTargetingFiltersIDs.Count; i++)
                {
                    if (SupportedTargetingFiltersIDs[i] != Guid.Empty)
                    {
                        CustomAITargetingFilterGameData filterGameData = gameDataManager.GetGameDataObject(SupportedTargetingFiltersIDs[i]) as CustomAITargetingFilterGameData;
                        if (filterGameData != null)
                        {
                            SupportedTargetingFilters.Add(filterGameData);
                        }
                        else
                        {
                            SupportedTargetingFilters.Add(CustomAITargetingFilterGameData.Empty);
                        }
                    }
                    else
                    {
                        SupportedTargetingFilters.Add(CustomAITargetingFilterGameData.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes this structure with empty values 
        /// </summary>
        protected override void InitEmptyComponent()
        {
            SupportedTargetingFilters = new List<CustomAITargetingFilterGameData>();
        }

        /// <summary>
        /// Parses the json text and fill in all the data member variables for this instance.
        /// </summary>
        /// <param name="jsonReader">The jsonTextReader containing the json string.</param>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("TargetTypeValue"))
                    {
                        TargetTypeValue = (TargetType)Enum.Parse(typeof(TargetType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("SupportedTargetingFiltersIDs"))
                    {
                        SupportedTargetingFiltersIDs = ParseGuidArray(jsonReader);
                    }
                    
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return; // Go 1 level back before exiting
                }
            }
        }
        #endregion
    }
}
