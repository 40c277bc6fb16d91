/*
 * One toggle in the portrait picker, tied to one index of the customize manager's portrait
 * options. SetPortraitTexture binds the index and shows its small texture. Set writes that
 * option's path to the character, shows the preview and signals the owner. On a race or gender
 * change, only the setter at the newly linked index reselects itself, so the portrait follows
 * those choices.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UICharacterCreationPortraitSetter : UICharacterCreationToggleSetter
    {
        [SerializeField] 
        private UITexture m_portraitTexture = null;

        private Texture m_smallTexture;
        private UICharacterCreationCustomizationManager m_customizeManager;
        /// <summary>
        /// This stays -1 until SetPortraitTexture binds an index, and GetIsSelected reports false
        /// while it is -1.
        /// </summary>
        private int m_portraitIndex = -1;

        private Texture SmallTexture
        {
            get
            {
                if (m_smallTexture == null)
                {
                    // Loaded on first read from the option at m_portraitIndex, so the index has to
                    // be bound before this runs.
                    m_smallTexture = ResourceManager.LoadTextureFromPath(Portrait.GetTexturePath(UICharacterCustomizeManager.PortraitOptions[m_portraitIndex], Portrait.Style.Small));
                }
                return m_smallTexture;
            }
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_customizeManager = GetComponentInParent<UICharacterCreationCustomizationManager>();
        }
        
        public void SetPortraitTexture(string texturePath, int portraitIndex)
        {
            m_portraitIndex = portraitIndex;
            // Destroying the old texture and clearing the field makes the next SmallTexture read
            // load the newly bound option instead of reusing the previous one.
            UnloadTexture();

            m_portraitTexture.mainTexture = SmallTexture;

            if (GetIsSelected())
            {
                Set();
            }
        }

        protected override void OnyxDestroy()
        {
            UnloadTexture();
            base.OnyxDestroy();
        }

        private void UnloadTexture()
        {
            if (m_smallTexture != null)
            {
                ResourceManager.DestroyTexture(m_smallTexture);
                m_smallTexture = null;
            }
        }

        protected override bool GetIsSelected()
        {
            return m_portraitIndex >= 0 && UICharacterCustomizeManager.PortraitOptions != null && PathComparer.Instance.Equals(UICharacterCustomizeManager.PortraitOptions[m_portraitIndex], m_character.CharacterPortraitSmallPath);
        }
        
        public override void Set()
        {
            m_character.CharacterPortraitSmallPath = UICharacterCustomizeManager.PortraitOptions[m_portraitIndex];
            m_customizeManager.ShowPreviewPortrait(m_character.CharacterPortraitSmallPath);
            
            Owner.SignalValueChanged(CharacterCreationValueType.Portrait);
        }

        public override void SignalValueChanged(CharacterCreationValueType type)
        {
            base.SignalValueChanged(type);

            // Update if the selected race or gender is changed.
            if (type == CharacterCreationValueType.Race || type == CharacterCreationValueType.Gender)
            {
                int newLinkedPortraitIndex = UICharacterCustomizeManager.GetPortraitIndexFor((Gender)m_character.Gender, (Race)m_character.Race);
                // For example, if the new gender and race link to option 3, setter 3 calls Set and
                // every other setter does nothing.
                if (m_portraitIndex == newLinkedPortraitIndex)
                {
                    Set();
                }
            }
        }
    }
}
