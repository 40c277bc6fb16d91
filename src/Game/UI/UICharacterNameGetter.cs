/*
 * Fills the attached TextMeshPro with the selected character's formatted name, optionally wrapped
 * in a format string set in the inspector.
 */
using TMPro;
using UnityEngine;
using Onyx;

namespace Game.UI
{
    /// <summary>
    /// Component that populates the attached label with the name of the selected character.
    /// </summary>
    [RequireComponent(typeof(TextMeshPro))]
    [ClassTooltip("Component that populates the attached label with the name of the selected character.")]
    public class UICharacterNameGetter : UIParentCharacterSelectorListener
    {
        #region Fields
        /// <summary>
        /// The label attached to the current GameObject.
        /// </summary>
        private TextMeshPro m_label;
        /// <summary>
        /// Optional template that receives the name as {0}. When null or empty, the name is shown
        /// alone.
        /// </summary>
        public string FormatString;
        #endregion
        

        /// <summary>
        /// Sets the current label's content to the name of the selected character.
        /// </summary>
        protected override void ReloadCharacter()
        {
            base.ReloadCharacter();
            
            // Initialize the label if it hasn't already been
            if (m_label == null)
            {
                m_label = GetComponent<TextMeshPro>();
            }

            // No loaded character gives an empty name, which still passes through FormatString if
            // one is set. For example, "Name: {0}" becomes "Name: ".
            string name = CharacterObject != null ? CharacterFormatProvider.Instance.FormatName(CharacterObject) : string.Empty;

            if (!string.IsNullOrEmpty(FormatString))
                m_label.text = StringUtility.Format(FormatString, name);
            else
                m_label.text = name;
        }
    }
}
