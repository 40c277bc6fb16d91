/*
 * One toggle in the pose picker for a single personality. Set stores that personality on the
 * active character and signals the owner, and the label shows its name.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UICharacterCreationPoseSetter : UICharacterCreationToggleSetter
    {
        [SerializeField] 
        private TextMeshPro m_label = null;

        private PersonalityGameData m_pose;

        public PersonalityGameData Pose 
        { 
            get 
            { 
                return m_pose; 
            } 
            set
            {
                m_pose = value;
                UpdateLabel();
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            // Reapplying on enable pushes an already chosen pose back through the owner signal.
            if (GetIsSelected())
            {
                Set();
            }

            UpdateLabel();
        }

        private void UpdateLabel()
        {
            // An unset or empty pose shows a blank label rather than a name.
            m_label.text = !DataObject.IsNullOrEmpty(m_pose) ? m_pose.GetName() : string.Empty;
        }

        public override void Set()
        {
            m_character.Personality = Pose;
            Owner.SignalValueChanged(CharacterCreationValueType.Personality);
        }

        protected override bool GetIsSelected()
        {
            return Pose != null && m_character.Personality.Equals(Pose);
        }
    }
}
