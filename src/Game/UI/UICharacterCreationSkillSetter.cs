/*
 * Holds the skill for one row of the skill list and exposes it as a selectable object, so child
 * listeners learn which skill to show and are told when it changes. Choosing the row signals a
 * Skill change on the owner and shows the skill in the description window. Skill signals are
 * passed down to every child adjustment button, so each one re-checks whether it may be pressed.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Sets the skill held by this object.
    /// </summary>
    public class UICharacterCreationSkillSetter : UICharacterCreationElementSetter, ISelectAnObjectMutable<SkillGameData>
    {
        #region Private Storage
        private SkillGameDataReference m_skill = new SkillGameDataReference();
        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
        #endregion // Private Storage

        #region ISelectAnObject Implementation
        /// <summary>
        /// The skill on this object.
        /// </summary>
        public SkillGameData SelectedObject
        {
            get
            {
                return (m_skill != null) ? m_skill.Data : SkillGameData.Empty;
            }
            set
            {
                // The reference is updated before the event fires, so subscribers reading
                // SelectedObject get the new skill.
                m_skill.Assign(value);
                m_onSelectedObjectChanged.Trigger();
            }
        }

        /// <summary>
        /// Fired when the skill on this object is changed.
        /// </summary>
        OnyxEvent ISelectAnObject<SkillGameData>.OnSelectedObjectChanged
        {
            // Implemented explicitly, so this event is reachable only through the ISelectAnObject
            // interface.
            get { return m_onSelectedObjectChanged; }
        }
        #endregion // ISelectAnObject Implementation

        private void NotifySelectionChanged(SkillGameData skill)
        {
            m_skill.Assign(skill);
        }

        #region UICharacterCreationElementSetter Implementation
        public override void Set()
        {
            Owner.SignalValueChanged(CharacterCreationValueType.Skill);
            Owner.DescriptionWindow.Set(SelectedObject);
        }
        #endregion // UICharacterCreationElementSetter Implementation

        public override void SignalValueChanged(CharacterCreationValueType type)
        {
            // The base handling runs for every signal; only the refresh of the child buttons is
            // limited to Skill signals.
            base.SignalValueChanged(type);

            if((type & CharacterCreationValueType.Skill) == 0)
            {
                return;
            }

            // GetComponentsInChildren runs on every Skill signal, so it covers this object and its
            // active descendants as they are at that moment.
            foreach(var adjustment in GetComponentsInChildren<UICharacterCreationSkillAdjustment>())
            {
                adjustment.SignalValueChanged();
            }
        }
    }
}
