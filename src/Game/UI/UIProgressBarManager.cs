/*
 * Fills a HUD window showing a title, a text label and a fill bar for progress. Callers set each
 * piece on its own.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UIProgressBarManager : UIHudWindow
    {
        [SerializeField]
        DatabaseStringLabel m_titleLabel;

        [SerializeField]
        UISprite m_progressBar;

        [SerializeField]
        TMP_Text m_progressLabel;

        public void SetTitle(DatabaseString dbString)
        {
            // The title always uses the neuter gender form of the database string.
            m_titleLabel.SetString(dbString, Game.GameData.Gender.Neuter);
        }

        public void SetProgressLabel(string text)
        {
            m_progressLabel.text = text;
        }

        public void SetProgress(float progress)
        {
            // Sets NGUI's sprite fill amount, which is expected to be between 0 and 1.
            m_progressBar.fillAmount = progress;
        }
    }
}
