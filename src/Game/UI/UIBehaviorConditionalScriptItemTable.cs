/*
 * Builds the conditional script picker's category list each time the table is enabled. All
 * conditional script game data is loaded, and its distinct categories are sorted by category name.
 * The scripts are sorted by display name and grouped into a dictionary keyed by category ID. One
 * category clone is then activated per category in sorted order and filled with that category's
 * scripts. Every category is told to refresh its children last. The steps in OnyxEnable must run
 * in this order because each one reads the collections the step before it filled.
 */
using Game.GameData;
using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game.UI
{
    public class UIBehaviorConditionalScriptItemTable : UIPopulator
    {
        private List<CustomAIConditionalScriptSetGameData> m_conditionalScriptGameData = new List<CustomAIConditionalScriptSetGameData>();
        private List<CustomAIConditionalCategoryGameData> m_conditionalCategoryGameData = new List<CustomAIConditionalCategoryGameData>();
        private List<UIBehaviorConditionalScriptGridCategory> m_conditionalCategories = new List<UIBehaviorConditionalScriptGridCategory>();

        /// <summary>
        /// Maps a category ID to its scripts. Scripts are sorted before they are grouped, so each
        /// list is already alphabetical.
        /// </summary>
        private Dictionary<Guid, List<CustomAIConditionalScriptSetGameData>> m_orderedData = new Dictionary<Guid, List<CustomAIConditionalScriptSetGameData>>();

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            FillAndOrderData();
            Populate();
            AddCategoriesAndScripts();
            RefreshCategoryChildren();
        }

        /// <summary>
        /// All four collections are emptied first so that enabling the table again does not stack
        /// entries from the previous pass on top of the new ones.
        /// </summary>
        private void FillAndOrderData()
        {
            m_conditionalScriptGameData.Clear();
            m_conditionalCategoryGameData.Clear();
            m_conditionalCategories.Clear();
            m_orderedData.Clear();
            ResourceManager.GetGameDataObjects(m_conditionalScriptGameData);
            AlphabetizeScripts();
        }

        private void AlphabetizeScripts()
        {
            //Fill category list with all of the categories 
            for (int i = 0; i < m_conditionalScriptGameData.Count(); i++)
            {
                //Don't add duplicates
                if (!m_conditionalCategoryGameData.Contains(m_conditionalScriptGameData.ElementAt(i).AIConditionalCategory))
                {
                    // Contains compares by equality, so a category shared by several scripts is
                    // added only once.
                    m_conditionalCategoryGameData.Add(m_conditionalScriptGameData.ElementAt(i).AIConditionalCategory);
                }
            }
            //Then alphabetize the categories
            m_conditionalCategoryGameData = m_conditionalCategoryGameData.OrderBy(a => a.GetCategoryName()).ToList();
            //Now alphabetize the conditional scripts
            m_conditionalScriptGameData = m_conditionalScriptGameData.OrderBy(a => a.GetDisplayName()).ToList();

            // Example: scripts Zeta and Alpha in category X end up as [Alpha, Zeta] under X's ID,
            // because the list was sorted just above.
            for (int i = 0; i < m_conditionalScriptGameData.Count; i++)
            {
                if (!m_orderedData.ContainsKey(m_conditionalScriptGameData[i].AIConditionalCategoryID))
                {
                    m_orderedData.Add(m_conditionalScriptGameData[i].AIConditionalCategoryID, new List<CustomAIConditionalScriptSetGameData> { m_conditionalScriptGameData[i] });
                }
                else
                {
                    m_orderedData[m_conditionalScriptGameData[i].AIConditionalCategoryID].Add(m_conditionalScriptGameData[i]);
                }
            }
        }

        private void AddCategoriesAndScripts()
        {
            for (int i = 0; i < m_conditionalCategoryGameData.Count; i++)
            {
                UIBehaviorConditionalScriptGridCategory category = ActivateClone<UIBehaviorConditionalScriptGridCategory>();
                category.Initialize(m_conditionalCategoryGameData[i], false);
                m_conditionalCategories.Add(category);
                
                // Every category here came from some script, so this lookup expects that script's
                // AIConditionalCategoryID to equal the category's ID. If they differ, the key is
                // absent and the indexer throws.
                List<CustomAIConditionalScriptSetGameData> scripts = m_orderedData[m_conditionalCategoryGameData[i].ID];
                for (int j = 0; j < scripts.Count; j++)
                {
                    category.AddConditionalSet(scripts[j]);
                }
            }
        }

        /// <summary>
        /// Runs only after all scripts have been added, so each category refreshes with its
        /// complete set of scripts.
        /// </summary>
        private void RefreshCategoryChildren()
        {
            for (int i = 0; i < m_conditionalCategories.Count; i++)
            {
                m_conditionalCategories[i].RefreshChildren();
            }
        }
    }
}
