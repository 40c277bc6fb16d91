/*
 * Draws one character sheet row with an attribute label and its effects text for the parent
 * selector's character. It listens to the parent CharacterStats selector and exposes its own
 * AttributeGameData as a selectable object. Setting a different attribute assigns it, fires
 * OnSelectedObjectChanged and refreshes. Refresh does nothing when no character is selected, so
 * the labels keep their earlier text.
 */
namespace Game.UI
{
    using Game.GameData;
    using Onyx;
    using TMPro;
    using UnityEngine;
    using UnityEngine.Serialization;

    [System.Serializable]
    public class UICharacterSheetStatLine : UIParentSelectorListener<CharacterStats>, ISelectAnObject<AttributeGameData>
    {
        public TMP_Text Label;
        public TMP_Text Bonus;
        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the field name Attribute.
        /// </summary>
        [FormerlySerializedAs("Attribute"), SerializeField]
        private AttributeGameDataReference m_attribute = new AttributeGameDataReference();
        [Header("Options"), SerializeField]
        private bool m_showAttributeIcon;
        [SerializeField]
        private bool m_abbreviateStatName = true;
        [SerializeField]
        private Color m_iconColor = Color.black;
        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        protected override void NotifySelectionChanged(CharacterStats stats)
        {
            this.Refresh();
        }

        private void Refresh()
        {
            CharacterStats selectedObject = base.ParentSelector.SelectedObject;
            if (selectedObject != null)
            {
                AttributeGameData data = this.m_attribute.Data;
                // The attribute value comes from casting the data to AttributeType and is then
                // turned into the effects text shown in Bonus.
                int rawValue = selectedObject.CalculateAttribute((AttributeType) data, null);
                // The label uses the short name by default, since m_abbreviateStatName starts
                // true. It is prefixed with a tinted sprite icon and a space only when the icon
                // option is on and the data is non-empty.
                this.Label.text = (((this.m_showAttributeIcon && !DataObject.IsNullOrEmpty(this.m_attribute.Data)) ? (TextTagging.CreateSpriteTag(this.m_attribute.Data.GetSpriteIcon().SpriteName, this.m_iconColor) + " ") : string.Empty) + (!this.m_abbreviateStatName ? this.m_attribute.Data.GetDisplayName() : this.m_attribute.Data.GetShortName()));
                this.Bonus.text = this.m_attribute.Data.GetEffectsString(rawValue);
            }
        }

        public AttributeGameData SelectedObject
        {
            get
            {
                return this.m_attribute.Data;
            }
            set
            {
                // Assigning an equal attribute does nothing: no event fires and no refresh
                // happens.
                if (!this.m_attribute.Data.Equals(value))
                {
                    this.m_attribute.Assign(value);
                    this.m_onSelectedObjectChanged.Trigger();
                    this.Refresh();
                }
            }
        }

        OnyxEvent ISelectAnObject<AttributeGameData>.OnSelectedObjectChanged
        {
            get
            {
                return this.m_onSelectedObjectChanged;
            }
        }
    }
}
