/*
 * Writes the selected character's level into the attached TextMeshPro using a localized GUI
 * template, and clears the label when no character is loaded.
 */
using System;
using TMPro;
using UnityEngine;
using Onyx;

namespace Game.UI
{
    /// <summary>
    /// Fills the attached label with the selected character's character level.
    /// </summary>
    [RequireComponent(typeof(TextMeshPro))]
    [ClassTooltip("Fills the attached label with the selected character's character level.")]
    public class UICharacterLevelGetter : UIParentCharacterSelectorListener
    {
        #region Fields
        /// <summary>
        /// The label attached to the current GameObject.
        /// </summary>
        private TextMeshPro m_label;
        #endregion


        /// <summary>
        /// Fills the attached label with the selected character's character level.
        /// </summary>
        protected override void ReloadCharacter()
        {
            base.ReloadCharacter();
            CheckFindParent();
            if(m_label == null)
            {
                m_label = GetComponent<TextMeshPro>();
            }
            if (CharacterObject != null)
            {
                // The template's plain {0} placeholder is rewritten to {0:CharacterLevel}, so
                // CharacterFormatProvider receives the CharacterLevel format for the character
                // argument.
                m_label.text = StringUtility.Format(CharacterFormatProvider.Instance, GuiStringTable.GetText(1763).Replace("{0}", "{0:CharacterLevel}"), CharacterObject);
            }
            else
            {
                m_label.text = string.Empty;
            }
        }
    }
}
