/*
 * Renders a single tutorial page: a page counter, the tutorial text, a divider, and either a short
 * movie, a localized picture or no media. Load and Clear only set the display, index and length
 * fields and then call Reload. Reload derives every widget's visibility from those three values. A
 * null display hides the whole page.
 */
namespace Game.UI
{
    using Game.GameData;
    using TMPro;
    using UnityEngine;

    public class UIJournalTutorialPage : MonoBehaviour
    {
        public TextMeshPro ContentLabel;
        public TextMeshPro HeaderLabel;
        private int m_index;
        private int m_length;
        public UISprite LineBreak;
        public MiniMovieManager MovieManager;
        public UIDynamicLoadTexture Picture;
        private TutorialDisplay m_currentDisplay;

        public void Clear()
        {
            this.m_currentDisplay = null;
            // -1 marks "no position"; the cleared path in Reload never reads these values.
            this.m_index = -1;
            this.m_length = -1;
            this.Reload();
        }

        public void Load(TutorialDisplay display, int index, int length)
        {
            this.m_currentDisplay = display;
            this.m_index = index;
            this.m_length = length;
            this.Reload();
        }

        private void Reload()
        {
            if (this.m_currentDisplay != null)
            {
                base.gameObject.SetActive(true);
                // The counter only appears for tutorials with more than one page. Index 0 of 3
                // reads "1/3", while a single page shows no header.
                if (this.m_length > 1)
                {
                    this.HeaderLabel.text = (this.m_index + 1) + "/" + this.m_length;
                    this.HeaderLabel.gameObject.SetActive(true);
                }
                else
                {
                    this.HeaderLabel.gameObject.SetActive(false);
                }
                this.ContentLabel.text = Glossary.AddUrlTags(this.m_currentDisplay.GetText());
                // The divider separates this page from the next, so it shows on every page but the
                // last. With length 3, indices 0 and 1 get it and index 2 does not.
                this.LineBreak.gameObject.SetActive(this.m_index < (this.m_length - 1));
                // A movie takes priority over a picture. When GameState.BackerBetaMode is set, the
                // movie is skipped and the picture check decides the media instead.
                if (!string.IsNullOrEmpty(this.m_currentDisplay.Movie) && !GameState.BackerBetaMode)
                {
                    this.Picture.gameObject.SetActive(false);
                    this.MovieManager.gameObject.SetActive(true);
                    this.MovieManager.SetDimensions(this.m_currentDisplay.MovieRenderWidth, this.m_currentDisplay.MovieRenderHeight);
                    this.MovieManager.SetPath(this.m_currentDisplay.Movie);
                }
                else if (!string.IsNullOrEmpty(UITutorialBox.GetLocalizedImageForDisplay(this.m_currentDisplay)))
                {
                    // The localized image path is only used when it is non-empty; otherwise both
                    // media widgets are hidden.
                    this.Picture.gameObject.SetActive(true);
                    this.Picture.SetPath(UITutorialBox.GetLocalizedImageForDisplay(this.m_currentDisplay));
                    this.MovieManager.gameObject.SetActive(false);
                }
                else
                {
                    this.MovieManager.gameObject.SetActive(false);
                    this.Picture.gameObject.SetActive(false);
                }
            }
            else
            {
                base.gameObject.SetActive(false);
                this.HeaderLabel.text = string.Empty;
                this.Picture.gameObject.SetActive(false);
                this.ContentLabel.text = string.Empty;
                this.LineBreak.gameObject.SetActive(false);
            }
        }
    }
}
