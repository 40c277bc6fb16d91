/*
 * Feeds a subclass populator for one of the character's two class picks. On Class signals it hands
 * the populator the class at m_classIndex, if that many classes exist. On Subclass signals it
 * gives the populator a list of subclasses that may not be offered. Only the second class builds a
 * real ban list, taken from every subclass already selected, so the same subclass cannot be gained
 * through both classes.
 */
using System.Collections.Generic;
using UnityEngine;

using Game.GameData;

namespace Game.UI
{
    /// <summary>
    /// Sets up the subclass populator for one of the character's class selections.
    /// </summary>
    [RequireComponent(typeof(UICharacterClassSubclassPopulator))]
    public class UICharacterCreationSubclassPopulator : UICharacterCreationElement
    {
        /// <summary>
        /// Only the value 1 produces a ban list, and an index past the end of ClassSelections skips
        /// the class assignment.
        /// </summary>
        [Tooltip("Which class this populator should look at - the first class (0), or the second (1).")]
        [SerializeField] private int m_classIndex;
        
        /// <summary>
        /// The populator this uses to, well, populate.
        /// </summary>
        private UICharacterClassSubclassPopulator m_subclassPopulator;

        /// <summary>
        /// Used to ensure that this one doesn't collide with the earlier subclass, if selected.
        /// </summary>
        private static List<CharacterSubClassGameData> s_banList = new List<CharacterSubClassGameData>();

        public override void SignalValueChanged(CharacterCreationValueType type)
        {
            base.SignalValueChanged(type);

            if(m_subclassPopulator == null)
            {
                // The RequireComponent attribute on the class guarantees this component; it is
                // looked up on the first signal.
                m_subclassPopulator = GetComponent<UICharacterClassSubclassPopulator>();
            }

            //If it's the class type, set it up.
            if((type & CharacterCreationValueType.Class) != 0)
            {
                //Also define the class to know in setting up the subclass repopulate (since you can only have one subclass per class)
                if(m_classIndex < Owner.SelectedObject.ClassSelections.Length)
                {
                    m_subclassPopulator.OverrideClass = Owner.SelectedObject.ClassSelections[m_classIndex];
                }
            }
            
            //If it's the subclass type, we must also assign a list of banned subclasses to this object.
            //This is because you cannot gain the same subclass from both classes.
            if((type & CharacterCreationValueType.Subclass) != 0)
            {
                // The static list is shared by every instance and is emptied on each Subclass
                // signal before being refilled, so for the first class it is assigned empty.
                s_banList.Clear();
                if (m_classIndex == 1)  //This only makes sense for the second class, because the first doesn't know about the second.
                {
                    for (int x = 0; x < m_character.SubclassSelections.Count; x++)
                    {
                        //Get the ban list for the subclass.
                        s_banList.AddRange(CharacterSubClassGameData.GetBannedSubclasses(m_character.SubclassSelections[x]));
                    }
                }
                m_subclassPopulator.BannedSubclasses = s_banList;
            }
        }
    }
}
