/*
 * A toggle that stands for one background choice. Assigning its background renames the game object
 * and updates the label and icon. Set writes the background onto the character, signals the owner
 * and shows the background's description.
 */
namespace Game.UI
{
    using Game.GameData;
    using UnityEngine;

    public class UICharacterCreationBackgroundSetter : UICharacterCreationToggleSetter
    {
        [SerializeField]
        private DatabaseStringLabel m_label;
        [SerializeField]
        private UISprite m_icon;
        private BackgroundGameData m_background;

        /// <summary>
        /// The setter dereferences the value at once, so a null background must not be assigned.
        /// </summary>
        public BackgroundGameData Background
        {
            get
            {
                return this.m_background;
            }
            set
            {
                this.m_background = value;
                base.name = this.m_background.GetDisplayName();
                if (this.m_label)
                {
                    this.m_label.DatabaseString.StringID = this.m_background.DisplayName;
                    this.m_label.RefreshText();
                }
                if (this.m_icon)
                {
                    this.m_background.GetSpriteIcon().CopyDataToSprite(this.m_icon);
                }
            }
        }

        protected override bool GetIsSelected()
        {
            // Selected only when the character's background is this exact object; a setter with no
            // background assigned is never selected.
            return ((this.m_background != null) && (this.m_character.Background == this.m_background));
        }

        public override void Set()
        {
            this.m_character.Background = this.m_background;
            // The signal comes after the assignment so that listeners read the new background.
            base.Owner.SignalValueChanged(CharacterCreationValueType.Background);
            base.Owner.DescriptionWindow.Set(this.m_background);
        }
    }
}
