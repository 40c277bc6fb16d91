/*
 * One toggle in the race list. It shows a race's name and icon, and it reports itself as selected
 * when the character's race matches. When picked, it writes the race and then the subrace the
 * manager remembers for it. While selected, it moves its subrace panel so the panel sits directly
 * after it among its siblings. On race changes it shows the body-type panel only for Godlike
 * characters, and it ignores signals without the Race flag.
 */
using System.Collections.Generic;
using System;
using TMPro;
using UnityEngine;

using Game.GameData;

namespace Game.UI
{
    public class UICharacterCreationRaceSetter : UICharacterCreationToggleSetter
    {
        #region Serialized Fields
        [SerializeField] private GameObject m_subracePanel;
        [SerializeField] private TextMeshPro m_label;
        [SerializeField] private UISprite m_icon;
        [SerializeField] private GameObject m_bodyTypePanel;
        #endregion // Serialized Fields

        #region Private Storage
        /// <summary>
        /// A list of temporary siblings so we can resort them quickly.
        /// </summary>
        private static List<GameObject> s_siblings = new List<GameObject>();

        /// <summary>
        /// The race that this UI represents.
        /// </summary>
        private RaceGameData m_selectedRace = RaceGameData.Empty;
        #endregion // Private Storage

        /// <summary>
        /// Setting the race at once rewrites the label and icon, so m_label and m_icon must be
        /// assigned before the first assignment.
        /// </summary>
        public RaceGameData Race
        {
            get
            {
                return m_selectedRace;
            }
            set
            {
                m_selectedRace = value;
                m_label.text = m_selectedRace.GetDisplayName();
                m_selectedRace.GetSpriteIcon().CopyDataToSprite(m_icon);
            }
        }

        /// <summary>
        /// Helper method to insert one gameobject after another one in the hierarchy (because this doesn't exist by default).
        /// </summary>
        /// <param name="staticSibling">The gameobject this repositions itself around.</param>
        /// <param name="newSibling">The gameobject to be placed.</param>
        private void InsertSiblingAfter(GameObject staticSibling, GameObject newSibling)
        {
            // Rejected because removing newSibling would also remove the anchor; IndexOf would
            // then return -1 and the object would be placed first.
            if(staticSibling.Equals(newSibling))
            {
                throw new ArgumentException("Cannot insert a gameobject in the hierarchy after itself.");
            }

            //Get the list of siblings. Remove the object to be inserted (not strictly necessary).
            s_siblings.Clear();
            // Only children of this object's parent are collected, so staticSibling must be one of
            // them; otherwise IndexOf yields -1 and newSibling goes to the front.
            for (int x = 0; x < transform.parent.childCount; x++)
            {
                s_siblings.Add(transform.parent.GetChild(x).gameObject);
            }
            s_siblings.Remove(newSibling);
            // Example: children [Panel, X, Me, Y] with Me as the anchor become [X, Me, Y] after
            // the removal and [X, Me, Panel, Y] after the insert.
            s_siblings.Insert(s_siblings.IndexOf(staticSibling) + 1, newSibling);

            //Reposition everything. Done this way to avoid errors that can arise from moving an object before the destination index has initialized.
            for (int x = 0; x < s_siblings.Count; x++)
            {
                // Sending each object to the end in list order leaves the hierarchy in exactly the
                // list's order, provided newSibling shares this parent.
                s_siblings[x].transform.SetAsLastSibling();
            }
        }

        #region UICharacterCreationToggleSetter Implementation
        protected override bool GetIsSelected()
        {
            // The character's stored race is cast to the Race enum before it is compared with this
            // entry's type.
            return (Game.GameData.Race)m_character.Race == Race.Type;
        }

        public override void Set()
        {
            UICharacterCreationEnumSetter.SetRace(Owner, Race);
            // The race is written first, then the subrace the manager reports as last picked for
            // this race.
            UICharacterCreationEnumSetter.SetSubRace(Owner, UISingletonHudWindow<UICharacterCreationManager>.Instance.GetLastPickedSubraceForRace(Race));
            Owner.DescriptionWindow.Set(Race);
        }
        #endregion UICharacterCreationToggleSetter Implementation

        protected override void UpdateButtonVisuals()
        {
            base.UpdateButtonVisuals();;
            // Only the selected entry moves the panel, so the subrace options appear directly
            // beneath the chosen race.
            if (m_subracePanel != null && GetIsSelected())
            {
                //Ensure that the subrace panel always shows below this one in the hierarchy.
                InsertSiblingAfter(this.gameObject, m_subracePanel);
            }
        }

        public override void SignalValueChanged(CharacterCreationValueType type)
        {
            // Flags are tested bitwise, so a combined signal that includes Race is handled. Other
            // signals skip this toggle entirely, including the base update.
            if ((type & CharacterCreationValueType.Race) != 0)
            {
                base.SignalValueChanged(type);

                if (m_bodyTypePanel != null)
                {
                    // The body-type options show only when the character's race is Godlike,
                    // whichever race this entry represents.
                    m_bodyTypePanel.SetActive((Game.GameData.Race)m_character.Race == Game.GameData.Race.Godlike);
                }
            }
        }

    }
}
