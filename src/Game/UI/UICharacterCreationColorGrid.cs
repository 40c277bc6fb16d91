/*
 * Drives one colour-picker grid for one colour type of the character being created. On awake it
 * loads and draws the colour list and subscribes to the picker's change event, which writes the
 * picked colour to the character and signals a Color change so that colour getters retint. The
 * subscription is removed on destroy. Major and minor colours come from one shared list; the other
 * types come from the character's subrace list, which is reloaded whenever the subrace changes.
 */
namespace Game.UI
{
    using Game.GameData;
    using Onyx;
    using System;
    using UnityEngine;

    public class UICharacterCreationColorGrid : UICharacterCreationElement
    {
        [SerializeField]
        private UIColorListPopulator m_colorPopulator;
        public CharacterColorType m_pickerType;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            this.RefreshColorList();
            this.m_colorPopulator.RefreshVisuals();
            this.m_colorPopulator.OnColorChanged.Subscribe(new Action<Color>(this.HandleColorChanged));
        }

        protected override void OnyxDestroy()
        {
            // This removes the same handler that was subscribed in OnyxAwake.
            OnyxEventUtility.UnsubscribeSafe<Action<Color>>(this.m_colorPopulator.OnColorChanged, new Action<Color>(this.HandleColorChanged));
            base.OnyxDestroy();
        }

        public override void SignalValueChanged(CharacterCreationValueType type)
        {
            base.SignalValueChanged(type);
            if ((type & CharacterCreationValueType.Subrace) != CharacterCreationValueType.None)
            {
                this.RefreshColorList();
            }
        }

        private void RefreshColorList()
        {
            // Major and minor use the list for the empty subrace, so they stay the same whatever
            // the subrace.
            switch (this.m_pickerType)
            {
                case CharacterColorType.Major:
                case CharacterColorType.Minor:
                    this.m_colorPopulator.Set(ColorListManager.GetColorList(this.m_pickerType, SubraceGameData.Empty));
                    return;
            }
            ColorList colorList = ColorListManager.GetColorList(this.m_pickerType, this.m_character.Subrace);
            // With no list for the subrace, an on-screen warning appears for ten seconds and the
            // grid keeps its previous list.
            if (colorList == null)
            {
                UIDebug.LogOnScreenWarning("Subrace '" + this.m_character.Subrace.DebugName + "' does not have any " + this.m_pickerType.ToString() + " colors defined!", UIDebug.Department.Design, 10f);
            }
            else
            {
                this.m_colorPopulator.Set(colorList);
            }
        }

        private void HandleColorChanged(Color color)
        {
            this.m_character.SetColor(this.m_pickerType, color);
            // The colour is stored before the signal, so listeners read the new value.
            base.Owner.SignalValueChanged(CharacterCreationValueType.Color);
        }
    }
}
