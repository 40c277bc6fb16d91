/*
 * Holds one subclass choice as a toggle and, when set, writes it into the creation character for
 * the class slot at m_classIndex. SelectedObject is the subclass this button offers and drives its
 * label, while CurrentSubclass is what the character actually has for that slot, so the toggle
 * lights when the two match. Set writes SelectedObject into the character and signals the owner
 * controller. It also deselects the second class when slot 0 changes, and empties ability
 * selections made for the current class.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UICharacterCreationSubclassSetter : UICharacterCreationToggleSetter, ISelectAnObjectMutable<CharacterSubClassGameData>
    {
        /// <summary>
        /// Index into the character's ClassSelections that this setter reads and writes; slot 0
        /// also clears slot 1 in Set.
        /// </summary>
        [SerializeField]
        private int m_classIndex;

        [SerializeField]
        private TextMeshPro m_label;

        #region controller

        private CharacterSubClassGameData m_subclass;

        private readonly OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

        public CharacterSubClassGameData SelectedObject
        {
            get
            {
                return m_subclass;
            }
            set
            {
                // Only a real change fires OnSelectedObjectChanged and refreshes the label, so
                // reassigning the same subclass notifies no one.
                if (m_subclass != value)
                {
                    m_subclass = value;
                    OnSelectedObjectChanged.Trigger();
                    NotifySelectionChanged(m_subclass);
                }
            }
        }

        public OnyxEvent OnSelectedObjectChanged
        {
            get { return m_onSelectedObjectChanged; }
        }

        #endregion

        /// <summary>
        /// With no character, or an index past the end of ClassSelections, the getter returns
        /// CharacterSubClassGameData.Empty and the setter does nothing.
        /// </summary>
        private CharacterSubClassGameData CurrentSubclass
        {
            get
            {
                if (m_character != null && m_classIndex < m_character.ClassSelections.Length)
                {
                    CharacterClassGameData classData = m_character.ClassSelections[m_classIndex];
                    return m_character.GetSubClass(classData);
                }
                return CharacterSubClassGameData.Empty;
            }

            set
            {
                if (m_character != null && m_classIndex < m_character.ClassSelections.Length)
                {
                    CharacterClassGameData classData = m_character.ClassSelections[m_classIndex];
                    // Writes through AllClassLevelData keyed by the class, while the getter reads
                    // through GetSubClass.
                    m_character.AllClassLevelData[classData].CharacterSubClass = value;
                }
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            // The label is otherwise refreshed only when SelectedObject changes, so enabling
            // reapplies it.
            NotifySelectionChanged(SelectedObject);
        }

        protected override bool GetIsSelected()
        {
            // A null SelectedObject is never shown as selected, even when the character's subclass
            // is also null.
            return SelectedObject != null && CurrentSubclass == SelectedObject;
        }

        public override void SetIfUndefined()
        {
            // Leaves an existing choice alone and only fills an empty slot.
            if (DataObject.IsNullOrEmpty(CurrentSubclass))
            {
                Set();
            }
        }

        public override void Set()
        {
            // When the character already has this subclass, nothing is signalled and no abilities
            // are cleared.
            if (CurrentSubclass != SelectedObject)
            {
                UICharacterCreationController uiCharacterCreationController = Owner;

                // The character is updated before SignalValueChanged, so anything that reads it
                // during the signal sees the new subclass.
                CurrentSubclass = SelectedObject;
                uiCharacterCreationController.SignalValueChanged(CharacterCreationValueType.Subclass);
                uiCharacterCreationController.DescriptionWindow.Set(SelectedObject);
                // changing the first class's subclass clears the second class
                if (m_classIndex == 0)
                {
                    m_character.DeselectClass(1);
                    uiCharacterCreationController.SignalValueChanged(CharacterCreationValueType.Class);
                }

                // An empty class in this slot skips the ability clearing.
                CharacterClassGameData currentClass = m_character.ClassSelections[m_classIndex];
                if (!DataObject.IsNullOrEmpty(currentClass))
                {
                    for (int i = 0; i < m_character.AbilitySelectionStates.Count; i++)
                    {
                        if (m_character.AbilitySelectionStates[i].CharacterClass == currentClass)
                        {
                            // clear abilities if swapping subclasses
                            m_character.AbilitySelectionStates[i].SelectedAbilities.Clear();
                        }
                    }
                }
            }
        }

        private void NotifySelectionChanged(CharacterSubClassGameData subclassData)
        {
            // Null or empty data shows an empty label.
            m_label.text = !DataObject.IsNullOrEmpty(subclassData) ? subclassData.GetName() : string.Empty;
        }
    }
}
