using Game.GameData;
using System.Collections.Generic;

namespace Game.UI
{
    public class ArenaTreeListCategoryPage : ITreeListContentWithChildren
    {
        private Dictionary<ArenaCategoryGameData, List<WorldMapEncounterGameData>> categoryContent = new Dictionary<ArenaCategoryGameData, List<WorldMapEncounterGameData>>();
        private List<ArenaCategoryGameData> arenaCategories = new List<ArenaCategoryGameData>();

        public string GetTreeListDisplayName()
        {
            return string.Empty;
        }

        public void LoadTreeListChildren(UITreeListItem intoItem)
        {
            categoryContent.Clear();
            arenaCategories.Clear();

            List<WorldMapEncounterGameData> arenaEncounters = ArenaEncounterManager.Instance.ArenaEncounterList;                          //pull Arena Encounter list from Arena Encounter Manager          
            for (int k = 0; k < arenaEncounters.Count; ++k)                                                                                 //loop through this list for all of the encounters
            {
                if (ScriptManager.EvaluateExpression(arenaEncounters[k].ValidityConditions) == false)                                       //if given encounter is not valid
                {
                    continue;                                                                                                               //move to next encounter
                }
                ArenaEncounterComponent arenaComponent = arenaEncounters[k].GetComponent(typeof(ArenaEncounterComponent)) as ArenaEncounterComponent;
                if (arenaComponent == null)                                                                                                     //if this encounter has no arena component
                {
                    continue;                                                                                                                   //move to next encounter
                }
                ArenaCategoryGameData category = arenaComponent.Category;
                List<WorldMapEncounterGameData> encounterList;
                if (categoryContent.TryGetValue(category, out encounterList))                                                                   //if we find this category in the encounter dictionary
                {
                    encounterList.Add(arenaEncounters[k]);                                                                                              //add this encounter data to the end of the list
                }
                else                                                                                                                            //category was not found in encounter dictionary
                {
                    encounterList = new List<WorldMapEncounterGameData>();                                                                          //create new list
                    encounterList.Add(arenaEncounters[k]);                                                                                          //add this encounter data to the new list
                    categoryContent[category] = encounterList;
                    arenaCategories.Add(category);
                }
            }

            arenaCategories.Sort();
            foreach(ArenaCategoryGameData category in arenaCategories)                                                                                  //loop through arena category list
            {   
                category.LoadEncounters(categoryContent[category]);                                                                                          //load encounters for this category
                intoItem.AddChild(category);                                                                                                            //add this category to the TreeList
            }
        }
    }
}
