/*
 * A toggle for one racial body type. The populator assigns the race data, which fills the label.
 * Set hands the body type to the shared enum-setter routine, and the toggle counts as selected
 * when the character's body type equals this race's type.
 */
namespace Game.UI
{
    using Game.GameData;
    using Onyx;
    using System;
    using TMPro;
    using UnityEngine;

    public class UICharacterCreationBodyTypeSetter : UICharacterCreationToggleSetter
    {
        [SerializeField]
        private TextMeshPro m_bodyTypeLabel;
        private RaceGameData m_selectedBodyType;

        protected override bool GetIsSelected()
        {
            // Empty or unassigned race data is never selected.
            return (!DataObject.IsNullOrEmpty(this.RacialBodyType) && (this.m_character.RacialBodyType == this.RacialBodyType.Type));
        }

        public override void Set()
        {
            UICharacterCreationEnumSetter.SetBodyType(base.Owner, this.RacialBodyType.Type);
        }

        public override void SignalValueChanged(CharacterCreationValueType type)
        {
            // Signals other than race and body type are dropped before the base handler, so
            // unrelated changes do not refresh this toggle.
            if ((type & (CharacterCreationValueType.Race | CharacterCreationValueType.BodyType)) != CharacterCreationValueType.None)
            {
                base.SignalValueChanged(type);
            }
        }

        public RaceGameData RacialBodyType
        {
            get
            {
                return this.m_selectedBodyType;
            }
            // Assigning also writes the label, so the label must be wired up and the value must
            // not be null.
            set
            {
                this.m_selectedBodyType = value;
                this.m_bodyTypeLabel.text = this.m_selectedBodyType.GetDisplayName();
            }
        }
    }
}
