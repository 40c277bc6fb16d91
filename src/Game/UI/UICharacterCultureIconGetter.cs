/*
 * Writes a tinted sprite tag for the selected character's culture icon into the attached
 * TextMeshPro label, followed by a space and the culture's display name. On each reload it caches
 * the label and takes the culture from the first parent selector with a selection. It clears the
 * label when the culture is empty.
 */
using Game.GameData;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Fills the attached Label with the icon of the selected character's culture.
    /// </summary>
    [RequireComponent(typeof(TextMeshPro))]
    [ClassTooltip("Fills the attached Label with the icon of the selected character's culture.")]
    public class UICharacterCultureIconGetter : UIParentCharacterSelectorListener
    {
        #region Fields
        /// <summary>
        /// The label attached to the current GameObject.
        /// </summary>
        private TextMeshPro m_label;
        
        /// <summary>
        /// The culture of the currently selected character in this UI.
        /// </summary>
        private CultureGameData m_culture { get; set; }
        #endregion


        /// <summary>
        /// Fills the attached label with the icon and name of the selected character's culture.
        /// </summary>
        protected override void ReloadCharacter()
        {
            base.ReloadCharacter();

            if (m_label == null)
            {
                m_label = GetComponent<TextMeshPro>();
            }

            // Instance, creation and data selectors are tried in that order, and the first with a
            // selected object supplies the culture.
            if(ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
            {
                m_culture = ParentInstanceSelector.SelectedObject.Culture;
            }
            else if(ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
            {
                m_culture = ParentCreationSelector.SelectedObject.Culture;
            }
            else if(ParentDataSelector != null && ParentDataSelector.SelectedObject != null)
            {
                m_culture = ParentDataSelector.SelectedObject.Culture;
            }
            else
            {
                m_culture = default(CultureGameData);
            }

            // The label is tested with Unity's implicit bool conversion, so a missing or destroyed
            // component skips both writes.
            if (m_label && !m_culture.IsNullOrEmpty())
            {
                m_label.text = TextTagging.CreateTintedSpriteTag(m_culture.GetSpriteIcon().SpriteName) + " " + m_culture.GetDisplayName();
            }
            else if (m_label)
            {
                m_label.text = string.Empty;
            }
        }
    }
}
