/*
 * Refills the attached colour list whenever the parent selector's character changes. It chooses
 * the source by priority: a customize manager's pending colour first, then a live character's
 * appearance, then a creation entry's colour. Data-only entries come last and get a list with no
 * new selection.
 */
using Game.GameData;

namespace Game.UI
{
    [ClassTooltip("Sets the list in the attached UIColorListPopulator based on the selected character.")]
    [UnityEngine.RequireComponent(typeof(UIColorListPopulator))]
    public class UIColorListPopulatorCharacterConfig : UIParentCharacterSelectorListener
    {
        public CharacterColorType ColorType = CharacterColorType.Major;

        private UIColorListPopulator m_populator;
        private UICharacterCustomizeManager m_customizeParent;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // Looked up once. When present, it takes precedence over every parent selector in
            // ReloadCharacter.
            m_customizeParent = GetComponentInParent<UICharacterCustomizeManager>();
        }

        public override void CacheComponents()
        {
            base.CacheComponents();
            m_populator = GetComponent<UIColorListPopulator>();
        }

        protected override void ReloadCharacter()
        {
            base.ReloadCharacter();
            
            if (m_customizeParent != null)
            {
                m_populator.Set(ColorType, m_customizeParent.SelectedObject.SubraceData);
                // The pending colour reflects edits made in the customizer rather than the
                // character's stored appearance.
                m_populator.SelectedColor = m_customizeParent.GetPendingColor(ColorType);
            }
            else if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
            {
                m_populator.Set(ColorType, ParentInstanceSelector.SelectedObject.SubraceData);
                NPCAppearance appearance = ParentInstanceSelector.SelectedObject.GetComponent<NPCAppearance>();
                // Without an NPCAppearance, the list is rebuilt but the populator keeps its
                // previous SelectedColor.
                if (appearance != null)
                {
                    m_populator.SelectedColor = appearance.GetColor(ColorType);
                }
            }
            else if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
            {
                m_populator.Set(ColorType, ParentCreationSelector.SelectedObject.Subrace);
                m_populator.SelectedColor = ParentCreationSelector.SelectedObject.GetColor(ColorType);
            }
            else if (ParentDataSelector != null && ParentDataSelector.SelectedObject != null)
            {
                // Data entries carry no colour here, so only the list is set and the populator
                // keeps its old selection.
                m_populator.Set(ColorType, ParentDataSelector.SelectedObject.Subrace);
            }
        }
    }
}
