/*
 * Each instance is one step of the appearance sequence. It shows or hides its own panel and
 * reports whether it is the manager's current step. It links to the next step through a serialized
 * chain. Set asks the customization manager to move to this step and then tells the owning
 * controller which category is active. Enabling repeats that when this step is already current.
 * Advancing skips the Face step when the character's subrace has no face customization. Showing
 * the Personality or Voice step fills in a default when the character has none yet.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [AddComponentMenu("Scripts/Game/UI/CharacterCreation/UICharacterCreationCustomizationCategory")]
    public class UICharacterCreationCustomizationCategory : UICharacterCreationToggleSetter, ISubcontroller
    {
        public enum CustomizationCategory
        {
            None = 0,
            Portrait,
            Colors,
            Face,
            Voice,
            Personality,
            Count
        }

        [SerializeField] private UICharacterCreationCustomizationManager m_customizationManager;
        /// <summary>
        /// Serialized link that forms a chain of steps; null marks the last step.
        /// </summary>
        [SerializeField] private UICharacterCreationCustomizationCategory m_nextSubController;

        public UnityEngine.GameObject CategoryParent;
        public CustomizationCategory Category = CustomizationCategory.Portrait;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            if (GetIsSelected())
            {
                Set();
            }
        }

        public override void SignalCustomizationCategoryChanged(CustomizationCategory category)
        {
            base.SignalCustomizationCategoryChanged(category);
        }

        public override void Set()
        {
            m_customizationManager.MoveTo(this);
            Owner.SignalCustomizationCategoryChanged(Category);
        }

        protected override bool GetIsSelected()
        {
            return (m_customizationManager.GetCurrentSubcontroller().Equals(this));
        }
        public bool TryGetNext(out ISubcontroller nextSubController)
        {
            // Example: with a chain Colors, Face, Voice and a subrace without face customization,
            // Colors hands back Voice. The return value only tells whether a direct next step is
            // assigned.
            if (m_nextSubController != null && m_nextSubController.Category == CustomizationCategory.Face && !m_character.Subrace.HasFaceCustomization)
            {
                nextSubController = m_nextSubController.m_nextSubController;
            }
            else
            {
                nextSubController = m_nextSubController;
            }

            return m_nextSubController != null;
        }

        public void Show()
        {
            CategoryParent.SetActive(true);
            // When no personality is chosen yet, the first active pose setter that carries a pose
            // is applied, so the step opens with a selection.
            if(Category == CustomizationCategory.Personality && DataObject.IsNullOrEmpty(m_character.Personality))
            {
                UICharacterCreationPoseSetter[] items = CategoryParent.GetComponentsInChildren<UICharacterCreationPoseSetter>();
                foreach(UICharacterCreationPoseSetter i in items)
                {
                    if(i.gameObject.activeSelf && !DataObject.IsNullOrEmpty(i.Pose))
                    {
                        i.Set();
                        break;
                    }
                }
            }
            else if (Category == CustomizationCategory.Voice && DataObject.IsNullOrEmpty(m_character.Speaker))
            {
                UISingletonHudWindow <UICharacterCreationManager>.Instance.InitializeVoice();
            }
        }

        public void Hide()
        {
            CategoryParent.SetActive(false);
        }
    }
}
