/*
 * Shows the selected character's gender through a DatabaseStringLabel. By default this is
 * localized text. When m_useSymbol is set, the label component is disabled and a tinted sprite tag
 * for the gender icon is written straight into the TextMeshPro on the same object.
 */
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UICharacterGenderLabel : UIParentCharacterSelectorListener
    {
        #region Fields
        /// <summary>
        /// The label attached to the current GameObject.
        /// </summary>
        private DatabaseStringLabel m_label;
        #endregion


        #region Exposed Service Parameters
        /// <summary>
        /// When true, the gender is shown as an icon sprite tag instead of localized text.
        /// </summary>
        public bool m_useSymbol;
        #endregion
        

        /// <summary>
        /// Sets the current label's content to the gender of the selected character.
        /// </summary>
        protected override void ReloadCharacter()
        {
            base.ReloadCharacter();

            // Initialize the label if it hasn't already been
            if (m_label == null)
            {
                // Adds a DatabaseStringLabel if the GameObject lacks one, so the component needs
                // no setup in the scene.
                m_label = ResourceManager.GetOrAddComponent<DatabaseStringLabel>(gameObject);
            }
            
            // Set the string.  If no character is loaded, display the neuter default.  If a character is loaded,
            // display its gender as text or as a symbol
            if (CharacterObject == null)
            {
                // With no character, the neuter form of a fixed GUI string is shown, whatever
                // m_useSymbol is set to.
                m_label.SetString(StringTableType.Gui, 321, Game.GameData.Gender.Neuter);
            }
            else
            {
                Game.GameData.Gender gender = CharacterObject.Gender;

                // The database label is switched off in symbol mode so that only the sprite tag
                // path writes the text.
                m_label.enabled = !m_useSymbol;
                if (!m_useSymbol)
                {
                    m_label.SetString(StringTableType.Gui, GuiStringTable.GetGenderStringId(gender), gender);
                }
                else
                {
                    // The TextMeshPro is looked up on the label's object; without one, symbol mode
                    // writes nothing.
                    TextMeshPro text = m_label.GetComponent<TextMeshPro>();
                    if (text)
                    {
                        text.text = TextTagging.CreateTintedSpriteTag(CustomGameDataLookup.GetGenderDataObject(gender).GetSpriteIcon().SpriteName);
                    }
                }
            }
        }
    }
}
