/*
 * A toggle for one subrace. Assigning Subrace updates its label, and GetIsSelected lights it when
 * the character has that subrace. Set applies the subrace through UICharacterCreationEnumSetter
 * and shows it in the description window.
 */
using Game.GameData;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UICharacterCreationSubraceSetter : UICharacterCreationToggleSetter
    {
        [SerializeField]
        private TextMeshPro m_subraceLabel;

        private SubraceGameData m_selectedSubrace;

        /// <summary>Gets or sets the data associated with this instance.</summary>
        public SubraceGameData Subrace
        {
            get { return m_selectedSubrace; }
            set
            {
                m_selectedSubrace = value;
                // The display name is read straight away, so the value must not be null.
                m_subraceLabel.text = m_selectedSubrace.GetDisplayName();
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            SignalValueChanged(CharacterCreationValueType.Subrace);
        }

        protected override bool GetIsSelected()
        {
            return !Onyx.DataObject.IsNullOrEmpty(Subrace) && m_character.Subrace == Subrace;
        }

        public override void Set()
        {
            // set the subrace
            UICharacterCreationEnumSetter.SetSubRace(Owner, Subrace);
            // set the description
            Owner.DescriptionWindow.Set(Subrace);
        }

        public override void SignalValueChanged(CharacterCreationValueType type)
        {
            // Only race and subrace changes can alter which subrace is selected, so other change
            // types skip the base refresh and the button update.
            const CharacterCreationValueType checks = CharacterCreationValueType.Race | CharacterCreationValueType.Subrace;

            // Example: a type with neither the Race nor the Subrace bit set leaves (type & checks)
            // at 0 and is ignored.
            if ((type & checks) != 0)
            {
                base.SignalValueChanged(type);
            }
        }
    }
}
