/*
 * Whenever the parent selector's selection changes, shows the level step that the pending class
 * pick will make, as a prefix followed by "previous > new". The text is cleared when nothing is
 * selected.
 */
namespace Game.UI
{
    using Game.GameData;
    using TMPro;
    using UnityEngine;

    [RequireComponent(typeof(TextMeshPro)), ClassTooltip("Populates the attached label with the pending character level of this character.")]
    public class UICharacterCreationClassLevelLabel : UIParentSelectorListener<CharacterCreationCharacter>
    {
        private TextMeshPro m_label;

        protected override void NotifySelectionChanged(CharacterCreationCharacter selection)
        {
            base.NotifySelectionChanged(selection);
            // The label component is fetched once and cached.
            if (this.m_label == null)
            {
                this.m_label = base.GetComponent<TextMeshPro>();
            }
            if (selection != null)
            {
                int characterLevel = IHasCharacterClassesUtility.GetCharacterLevel(selection);
                // The previous level is one below the computed level. Example: a computed level of
                // 4 shows "3 > 4".
                int previousLevel = characterLevel - 1;
                this.m_label.text = GuiStringTable.GetText(0xb58) + " " + previousLevel + " > " + characterLevel;
            }
            else
            {
                this.m_label.text = string.Empty;
            }
        }
    }
}
