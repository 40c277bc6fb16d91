/*
 * Creates one child per topic that the selected companion has an entry for and whose condition
 * currently evaluates true. On each selection change it reloads every TopicGameData from the
 * resource manager, removes existing children with Populate(0), then activates one clone per
 * qualifying topic in the order the list holds them. A character with no companion data leaves the
 * list empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    [ClassTooltip("Populates the child for each TopicGameData the selected companion cares about.")]
    public class UICompanionTopicsPopulator : UIParentSelectorListenerPopulator<CharacterStats>
    {
        private List<TopicGameData> m_allTopics = new List<TopicGameData>();

        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);

            m_allTopics.Clear();
            ResourceManager.GetGameDataObjects(m_allTopics);

            Populate(0);
            CompanionGameData companionData = CompanionManager.GetCompanionData(ComponentUtils.GetGameObject(selection));
            if (companionData != null)
            {
                foreach (TopicGameData topic in m_allTopics)
                {
                    CompanionTopic reputation = companionData.GetDataForTopic(topic);
                    if (reputation != null && reputation.EvaluateConditional(companionData))
                    {
                        ISelectAnObjectMutable<TopicGameData> populated = this.ActivateClone<ISelectAnObjectMutable<TopicGameData>>();
                        populated.SelectedObject = topic;
                    }
                }
            }
        }
    }
}
