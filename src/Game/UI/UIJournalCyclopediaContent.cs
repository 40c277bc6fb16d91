/*
 * Shows one encyclopedia entry's text. When the entry has an image, it shows the picture and
 * narrows the text to MaxWidthWithImage; otherwise it hides the picture and restores the width
 * captured at Start.
 */
namespace Game.UI
{
    using TMPro;
    using UnityEngine;

    public class UIJournalCyclopediaContent : MonoBehaviour
    {
        public TextMeshPro   DescriptionLabel;
        public UITexture     Image;
        public int           MaxWidthWithImage;

        int m_DefaultMaxWidth;

        void Start()
        {
            m_DefaultMaxWidth = DescriptionLabel.lineWidth;
        }

        public void Load(CyclopediaEntry entry)
        {
            DescriptionLabel.text = entry.Text.GetText();

            if (entry.Image)
            {
                Image.mainTexture = entry.Image;
                Image.alpha = 1;

                DescriptionLabel.lineWidth = MaxWidthWithImage;
            }
            else
            {
                // Alpha zero hides the picture without changing mainTexture, so the last entry's
                // texture stays assigned.
                Image.alpha = 0;

                DescriptionLabel.lineWidth = m_DefaultMaxWidth;
            }
        }
    }
}
