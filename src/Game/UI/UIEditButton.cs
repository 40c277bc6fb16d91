/*
 * Turns a sprite button into one of five list-editing actions chosen by Type. The action picks the
 * pressed and normal sprites and the localized name shown in the tooltip. OnValidate refreshes the
 * sprites when Type is edited in the inspector, and Start does it again at run time and hooks up
 * the click. A click raises OnEditButtonClicked carrying Type. SetEnabled can run before Start
 * because it looks up the button itself when needed.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Onyx;

namespace Game.UI
{
    [RequireComponent(typeof(UIMultiSpriteImageButton))]
    public class UIEditButton : MonoBehaviour, IAbilityTooltipContent, IDisplayName, IIcon
    {
        /// <summary>
        /// Listeners receive the button's Type, so a single handler can serve every edit button in
        /// a row.
        /// </summary>
        public OnyxEvent<EditButtonType> OnEditButtonClicked = new OnyxEvent<EditButtonType>();

        /// <summary>
        /// Keeps values that were saved under the field's earlier name "Sprite".
        /// </summary>
        [FormerlySerializedAs("Sprite")]
        public UIImageButtonRevised SpriteButton;
        public EditButtonType Type;

        private UIMultiSpriteImageButton m_button;

        public enum EditButtonType
        {
            Duplicate,
            MoveUp,
            MoveDown,
            Delete,
            Rename,
        };

        private void OnValidate()
        {
            RefreshButtonSprites();
        }

        /// <summary>
        /// Each case sets a pressed and a normal sprite; Rename uses the same sprite for both, so
        /// it looks unchanged when pressed. A Type with no case keeps its current sprites, but
        /// resizing and the image update run in every case.
        /// </summary>
        private void RefreshButtonSprites()
        {
            switch (Type)
            {
                case EditButtonType.Duplicate:
                    SpriteButton.pressedSprite = "diamondBtn_copyDown";
                    SpriteButton.ChangeNormalSprite("diamondBtn_copyUp");
                    break;
                
                case EditButtonType.MoveUp:
                    SpriteButton.pressedSprite = "diamondBtn_moveUpDown";
                    SpriteButton.ChangeNormalSprite("diamondBtn_moveUpUp");
                    break;

                case EditButtonType.MoveDown:
                    SpriteButton.pressedSprite = "diamondBtn_moveDownDown";
                    SpriteButton.ChangeNormalSprite("diamondBtn_moveDownUp");
                    break;

                case EditButtonType.Delete:
                    SpriteButton.pressedSprite = "diamondBtn_deleteDown";
                    SpriteButton.ChangeNormalSprite("diamondBtn_deleteUp");
                    break;

                case EditButtonType.Rename:
                    SpriteButton.pressedSprite = "ic_edit";
                    SpriteButton.ChangeNormalSprite("ic_edit");
                    break;

            }

            SpriteButton.ResizeSprite = true;
            SpriteButton.UpdateImage();
        }

        private void Start()
        {
            RefreshButtonSprites();

            m_button = GetComponent<UIMultiSpriteImageButton>();
            // m_button is first assigned here, unless SetEnabled ran earlier; the tooltip handler
            // depends on it.
            m_button.onClick += OnSpriteButtonClicked;
        }

        private void OnTooltip(bool over)
        {
            if (over)
            {
                // Anchors the tooltip on the first UISprite under the button and passes this
                // object as the content provider, so GetName supplies the text.
                UIBaseTooltip.GlobalShowGeneric(m_button.GetComponentInChildren<UISprite>(), this);
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }

        private void OnSpriteButtonClicked(GameObject obj)
        {
            OnEditButtonClicked.Trigger(Type);
        }

        /// <summary>
        /// The button is required on this same GameObject, so disabling it also deactivates this
        /// component's object.
        /// </summary>
        public void SetEnabled(bool enabled)
        {
            if (!m_button)
            {
                m_button = GetComponent<UIMultiSpriteImageButton>();
            }

            if (m_button)
            {
                m_button.gameObject.SetActive(enabled);
            }
        }

        /// <summary>
        /// No body text; the tooltip shows only the name from GetName.
        /// </summary>
        public string GetTooltipContent(UnityEngine.GameObject owner, bool advancedMode)
        {
            return string.Empty;
        }

        /// <summary>
        /// Gender is ignored; each Type maps to one fixed string-table entry, and an unlisted Type
        /// gets an empty name.
        /// </summary>
        public string GetName(Game.GameData.Gender gender)
        {
            switch (Type)
            {
                case EditButtonType.Duplicate:
                    return GuiStringTable.GetText(1231);
                case EditButtonType.MoveUp:
                    return GuiStringTable.GetText(4131);
                case EditButtonType.MoveDown:
                    return GuiStringTable.GetText(4132);
                case EditButtonType.Delete:
                    return GuiStringTable.GetText(1453);
                case EditButtonType.Rename:
                    return GuiStringTable.GetText(3688);
                default:
                    return string.Empty;
            }
        }

        public SpriteKey GetSpriteIcon()
        {
            // These buttons supply no tooltip icon.
            return SpriteKey.Empty;
        }
    }
}
