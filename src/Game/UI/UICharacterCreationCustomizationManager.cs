/*
 * Sits between the creation window and the category steps. On enable it shows or hides the face
 * button according to the character's subrace, then selects and shows the starting step. It also
 * loads the large portrait that matches a small portrait path into the preview texture. It
 * releases the previous large texture first, so only one is held at a time.
 */
using UnityEngine;
using Game.GameData;

namespace Game.UI
{
    /// <summary>
    /// This class works like an intermediate between the window and the different subcategory controllers to properly show and hide elements as categories change.
    /// </summary>
    [AddComponentMenu("Scripts/Game/UI/CharacterCreation/UICharacterCreationCustomizationManager")]
    public class UICharacterCreationCustomizationManager: UICharacterCreationSubcontrollerManager
    {
        [SerializeField] UITexture m_portraitPreview;

        public UICharacterCreationCustomizationCategory StartingSubcontroller;

        //Used to set or clear the portrait
        private Texture m_largeTexture;
        public GameObject FaceButton;

        public override ISubcontroller FirstSubcontroller 
        {
            get { return StartingSubcontroller; }
            set 
            {
                // A value that is not a customization category becomes null here.
                StartingSubcontroller = value as UICharacterCreationCustomizationCategory;
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            if (FaceButton)
            {
                bool enabled = m_character.Subrace.HasFaceCustomization;
                FaceButton.SetActive(enabled);
            }

            StartingSubcontroller.Set();
            StartingSubcontroller.Show();
        }

        public void ShowPreviewPortrait(string smallPath)
        {
            if (m_largeTexture != null)
            {
                ResourceManager.DestroyTexture(m_largeTexture);
            }

            m_portraitPreview.mainTexture = m_largeTexture = ResourceManager.LoadTextureFromPath(Portrait.GetLargePath(smallPath));
        }

        protected override void OnyxDestroy()
        {
            if (m_largeTexture != null)
            {
                ResourceManager.DestroyTexture(m_largeTexture);
            }
            base.OnyxDestroy();
        }
    }
}
