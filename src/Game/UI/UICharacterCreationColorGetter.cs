/*
 * Each time a colour change is signalled, tints its NGUI widget with one of the character's
 * colours, chosen by Color. The widget is looked up once and cached.
 */
namespace Game.UI
{
    using Game.GameData;
    using Onyx;
    using UnityEngine;

    [RequireComponent(typeof(UIWidget))]
    public class UICharacterCreationColorGetter : UICharacterCreationElement
    {
        public CharacterColorType Color;
        private UIWidget m_widget;

        public override void SignalValueChanged(CharacterCreationValueType type)
        {
            base.SignalValueChanged(type);
            if ((type & CharacterCreationValueType.Color) != CharacterCreationValueType.None)
            {
                if (this.m_widget == null)
                {
                    this.m_widget = base.GetComponent<UIWidget>();
                }
                // The colour is read from the character, not from the signal, so any colour change
                // refreshes every getter.
                this.m_widget.color = this.m_character.GetColor(this.Color);
            }
        }
    }
}
