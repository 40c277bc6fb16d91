/*
 * Colors a pip for one topic by how the selected companion stands on it, and fills the character
 * sheet's reputation description box on hover. At start it subscribes to a parent topic selector
 * and a parent character selector, and either change triggers Reload. Reload finds the companion
 * data behind the character's GameObject and that companion's entry for the topic. Only a positive
 * or negative axis sets a color; any other axis leaves the pip as it was.
 */
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game.UI
{
    public class UICompanionTopicWidget : OnyxBehavior, IParentDependentBehaviour
    {
        private ISelectAnObject<TopicGameData> m_topicSelector;
        private ISelectAnObject<CharacterStats> m_characterStatsSelector;
        [SerializeField] private UISprite m_pipSprite;
        [SerializeField] private Color m_positiveColor = Color.black;
        [SerializeField] private Color m_negativeColor = Color.black;

        /// <summary>
        /// FindParent runs from OnyxStart, so the selectors are not subscribed before start.
        /// </summary>
        protected override void OnyxStart()
        {
            base.OnyxStart();
            FindParent();
        }

        public void FindParent()
        {
            UIParentSelectorListener<TopicGameData>.FindAndSubscribe(ref m_topicSelector, transform, NotifyTopicChanged);
            UIParentSelectorListener<CharacterStats>.FindAndSubscribe(ref m_characterStatsSelector, transform, NotifyCharacterStatsChanged);
        }

        private void NotifyTopicChanged()
        {
            Reload();
        }

        private void NotifyCharacterStatsChanged()
        {
            Reload();
        }

        private void Reload()
        {
            // Both selectors must have been found before any lookup; until then Reload simply
            // returns.
            if (m_characterStatsSelector == null || m_topicSelector == null)
            {
                return;
            }
            CompanionGameData companionData = CompanionManager.GetCompanionData(ComponentUtils.GetGameObject(m_characterStatsSelector.SelectedObject));
            // A character with no companion data yields no topic entry, and the pip keeps its
            // current color.
            CompanionTopic data = companionData == null ? null : companionData.GetDataForTopic(m_topicSelector.SelectedObject);
            if (data != null)
            {
                if (data.Axis == Axis.Positive)
                {
                    m_pipSprite.color = m_positiveColor;
                }
                else if (data.Axis == Axis.Negative)
                {
                    m_pipSprite.color = m_negativeColor;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the description box instance exists. The box always gets the topic's
        /// name; the description stays empty unless the companion's axis is positive or negative
        /// and the matching description value is 0 or more, in which case the gendered text is
        /// formatted with the character as the argument.
        /// </summary>
        private void OnHover(bool over)
        {
            if (UICharacterSheetReputationDescriptionBox.Instance != null)
            {
                TopicGameData widgetTopic = m_topicSelector.SelectedObject;
                string topicName = widgetTopic.GetDisplayName();
                string topicDescription = string.Empty;
                Gender gender = CharacterStatsUtility.GetGender(m_characterStatsSelector.SelectedObject);
                CompanionGameData companionData = CompanionManager.GetCompanionData(ComponentUtils.GetGameObject(m_characterStatsSelector.SelectedObject));
                CompanionTopic reputation = companionData.GetDataForTopic(widgetTopic);
                if (reputation != null)
                {
                    if (reputation.Axis == Axis.Positive)
                    {
                        if (widgetTopic.PositiveDescription >= 0)
                        {
                            topicDescription = StringUtility.Format(CharacterFormatProvider.Instance, widgetTopic.GetPositiveDescription(gender), m_characterStatsSelector.SelectedObject);
                        }
                    }
                    else if (reputation.Axis == Axis.Negative)
                    {
                        if (widgetTopic.NegativeDescription >= 0)
                        {
                            topicDescription = StringUtility.Format(CharacterFormatProvider.Instance, widgetTopic.GetNegativeDescription(gender), m_characterStatsSelector.SelectedObject);
                        }
                    }
                }
                UICharacterSheetReputationDescriptionBox.Instance.Set(topicName, topicDescription);
            }
        }
    }
}
