/*
 * Fills a simple bestiary journal panel from one bestiary entry by pointing the dynamic texture at
 * the entry's picture path and putting its description text in the label.
 */
namespace Game.UI
{
    using Game.GameData;
    using TMPro;
    using UnityEngine;

    public class UIJournalSimpleBestiary : MonoBehaviour
    {
        public TextMeshPro Description;
        public UIDynamicLoadTexture Picture;

        public void Load(BestiaryEntryGameData content)
        {
            this.Picture.SetPath(content.PicturePath);
            this.Description.text = content.GetDescription();
        }
    }
}
