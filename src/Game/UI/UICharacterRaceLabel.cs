/*
 * Fills the attached TextMeshPro with the selected character's race. Two inspector flags pick one
 * of four formats: race or subrace-or-race, each optionally followed by a slash and the culture.
 * ReloadCharacter caches the label, clears it when no character is loaded, then formats the text
 * through CharacterFormatProvider.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Fills the attached label with the selected character's race or subrace, optionally followed by culture.
    /// </summary>
    [RequireComponent(typeof(TextMeshPro))]
    public class UICharacterRaceLabel : UIParentCharacterSelectorListener
    {
        #region Fields
        /// <summary>
        /// The label attached to the current GameObject.
        /// </summary>
        private TextMeshPro m_label;
        #endregion


        #region Exposed Service Parameters
        /// <summary>
        /// If set, the character's subrace will be shown instead, if available.
        /// </summary>
        [Tooltip("If set, the character's subrace will be shown instead, if available.")]
        public bool SubstituteSubrace;

        /// <summary>
        /// If set, will include culture after race.
        /// </summary>
        [Tooltip("If set, will include culture after race.")]
        public bool IncludeCulture;
        #endregion


        /// <summary>
        /// Sets the current label's content to the race of the selected character.
        /// </summary>
        protected override void ReloadCharacter()
        {
            // Initialize the label if it hasn't already been
            if (m_label == null)
            {
                m_label = GetComponent<TextMeshPro>();
            }

            // Clear the label if no character is loaded
            if (CharacterObject == null)
            {
                // Returning early keeps the formatters from being called with a null character.
                m_label.text = string.Empty;
                return;
            }

            // SubstituteSubrace chooses the SubraceOrRace format over Race. IncludeCulture appends
            // " / " and the culture in either case.
            if (SubstituteSubrace)
            {
                if (IncludeCulture)
                {
                    // The same character argument is formatted twice with different format keys,
                    // giving text shaped like "subrace / culture".
                    m_label.text = StringUtility.Format(CharacterFormatProvider.Instance, "{0:SubraceOrRace} / {0:Culture}", CharacterObject);
                }
                else
                {
                    m_label.text = CharacterFormatProvider.Instance.FormatSubraceOrRace(CharacterObject);
                }
            }
            else
            {
                if (IncludeCulture)
                {
                    m_label.text = StringUtility.Format(CharacterFormatProvider.Instance, "{0:Race} / {0:Culture}", CharacterObject);
                }
                else
                {
                    // Without culture, the single-part formatter is called directly instead of
                    // going through a composite format string.
                    m_label.text = CharacterFormatProvider.Instance.FormatRace(CharacterObject);
                }
            }
        }
    }
}
