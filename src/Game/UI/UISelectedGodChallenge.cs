/*
 * Shows the selected challenge's name and effects, or empty text when nothing is selected. It
 * refreshes on enable and on each selection change.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UISelectedGodChallenge : UISelectAnObject<GodChallengeGameData>
    {
        [SerializeField]
        private TMP_Text m_label;

        private Color m_initialColor;
        [SerializeField]
        private Color m_defaultColor = Color.white;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            Refresh();
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // Records the color set in the editor, so the label can return to it after a default
            // challenge recolors it. Awake runs before the first enable, so this is set before the
            // first Refresh.
            m_initialColor = m_label.color;
        }

        protected override void NotifySelectionChanged(GodChallengeGameData selection)
        {
            base.NotifySelectionChanged(selection);
            Refresh();
        }

        private void Refresh()
        {
            m_label.text = SelectedObject != null ? SelectedObject.GetDisplayName() + "\n" + SelectedObject.GetEffectsList() : string.Empty;

            if(SelectedObject != null && SelectedObject.Type == GodChallengeType.Default)
            {
                // Default-type challenges are shown in italics and in m_defaultColor. The bit
                // operations add or remove only the italic flag and keep other font styles.
                m_label.fontStyle |= TMPro.FontStyles.Italic;
                m_label.color = m_defaultColor;
            }
            else
            {
                m_label.fontStyle &= ~FontStyles.Italic;
                m_label.color = m_initialColor;
            }
        }
    }
}
