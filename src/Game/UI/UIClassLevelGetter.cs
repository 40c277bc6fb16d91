/*
 * Shows a label followed by the level the selected character has in the class picked by a parent
 * class selector. A live character reports the level directly; during character creation it comes
 * from the creation character's per-class level data. The whole GameObject is deactivated when the
 * level is 0 and m_hideIfZero is set. Whether the character is an active party member decides how
 * the number is formatted.
 */
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    [ClassTooltip("Displays the Level of the selected Character Class for the selected Character.")]
    [RequireComponent(typeof(TMPro.TextMeshPro))]
    public class UIClassLevelGetter : UIParentCharacterSelectorListener
    {
        [SerializeField, Tooltip("If set, the widget will be hidden if the level is 0.")]
        private bool m_hideIfZero = true;

        private TMPro.TextMeshPro m_label;
        private ISelectAnObject<CharacterClassGameData> m_parentClassSelector;

        /// <summary>
        /// Removes the handler that FindParent subscribed; the selector reference itself is kept.
        /// </summary>
        protected override void OnyxDestroy()
        {
            if (m_parentClassSelector != null)
            {
                m_parentClassSelector.OnSelectedObjectChanged.UnsubscribeSafe(NotifySelectionChanged);
            }

            base.OnyxDestroy();
        }

        public override void FindParent()
        {
            UIParentSelectorListener<CharacterClassGameData>.FindAndSubscribe(ref m_parentClassSelector, transform, NotifySelectionChanged);

            base.FindParent();
        }

        private void NotifySelectionChanged()
        {
            ReloadCharacter();
        }

        protected override void ReloadCharacter()
        {
            base.ReloadCharacter();
            if (m_label == null)
            {
                m_label = GetComponent<TMPro.TextMeshPro>();
            }
            // The level stays 0 when no class is selected or a creation character has no data for
            // the class, which hides the widget when m_hideIfZero is set.
            int level = 0;
            bool was_player = false;
            if (ParentInstanceSelector != null) 
            {
                // Get Level for 'live' characters.
                if (m_parentClassSelector.SelectedObject != null)
                {
                    level = ParentInstanceSelector.SelectedObject.GetClassLevel(m_parentClassSelector.SelectedObject);
                }
                // Party membership is recorded here because it chooses the number formatting
                // below.
                was_player = PartyManager.Instance.IsActivePartyMember(ParentInstanceSelector.SelectedObject);
            }
            else if (ParentCreationSelector != null)
            {
                // Get Level for character creation.
                CharacterClassLevelData classLevel;
                if (m_parentClassSelector.SelectedObject != null && ParentCreationSelector.SelectedObject.AllClassLevelData.TryGetValue(
                    m_parentClassSelector.SelectedObject, out classLevel))
                {
                    level = classLevel.GetClassLevel();
                }
                // Creation characters always count as the player's, so their level is always shown
                // as a plain localized number.
                was_player = true;
            }
            // Deactivating the GameObject hides this widget together with its children rather than
            // just blanking the text.
            if (level == 0 && m_hideIfZero)
            {
                gameObject.SetActive(false);

            }
            else
            {
                gameObject.SetActive( true );
                // Party members get level.ToStringLocal(); anyone else goes through the IntUtils
                // formatter instead. Example: a party member at level 3 shows the string-table
                // text, a space, then the localized "3".
                m_label.text = GuiStringTable.GetText(2904) + " " + (was_player ? level.ToStringLocal() : IntUtils.ToStringObfuscate(level));
            }
        }
    }
}
