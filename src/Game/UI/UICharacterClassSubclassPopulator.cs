using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game.UI
{
    /// <summary>
    /// Populates for each subclass of the selected class.
    /// </summary>
    [ClassTooltip("Populates for each subclass of the selected class.")]
    public class UICharacterClassSubclassPopulator : UIParentSelectorListenerPopulator<CharacterClassGameData>
    {
        private CharacterClassGameData m_lastSelection = null;
        private CharacterClassGameData m_overrideClass = null;
        private bool m_banListModified = false;

        /// <summary>
        /// Should the populated list include an entry for 'None'?
        /// </summary>
        [SerializeField, Tooltip("Should the populated list include an entry for 'None'?")]
        private bool m_includeNone = true;

        /// <summary>
        /// A list of all subclasses that should not allow selection in the populated list.
        /// </summary>
        private List<CharacterSubClassGameData> m_bannedSubclasses = new List<CharacterSubClassGameData>();

        protected override bool IsParentRequired
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The class for which to repopulate subclasses.
        /// </summary>
        public CharacterClassGameData OverrideClass
        {
            get
            {
                return m_overrideClass;
            }
            set
            {
                if (m_overrideClass != value)
                {
                    m_overrideClass = value;

                    Repopulate();
                }
            }
        }

        /// <summary>
        /// A list of subclasses that cannot be selected in the populated list.
        ///   This list must be set manually.
        /// </summary>
        public List<CharacterSubClassGameData> BannedSubclasses
        {
            get
            {
                return m_bannedSubclasses;
            }
            set
            {
                if (!AreBanListsEquivalent(m_bannedSubclasses, value))
                {
                    m_bannedSubclasses.Clear();
                    m_bannedSubclasses.AddRange(value);
                    m_banListModified = true;

                    Repopulate();

                    m_banListModified = false;
                }
            }
        }

        protected override void NotifySelectionChanged(CharacterClassGameData selection)
        {
            base.NotifySelectionChanged(selection);

            Repopulate();
        }

        private void Repopulate()
        {
            CharacterClassGameData selection = m_overrideClass;
            if (ParentSelector != null && DataObject.IsNullOrEmpty(selection))
            {
                selection = ParentSelector.SelectedObject;
            }

            m_lastSelection = selection;
            Populate(0);

            if (m_includeNone && selection != null && !selection.RequireSubclass)
            {
                ISelectAnObjectMutable<CharacterSubClassGameData> none = this.ActivateClone<ISelectAnObjectMutable<CharacterSubClassGameData>>();
                none.SelectedObject = GlobalReferencesGameData.Instance.NoneSubclass;
            }

            foreach (var subclass in CustomGameDataLookup.GetAllSubclasses())
            {
                if (subclass.ForClass == selection && !IsSubclassConflicting(subclass) && !subclass.HideInCharacterCreation)
                {
                    ISelectAnObjectMutable<CharacterSubClassGameData> populated = this.ActivateClone<ISelectAnObjectMutable<CharacterSubClassGameData>>();
                    populated.SelectedObject = subclass;
                }
            }
        }

        /// <summary>
        /// Are the given subclasses not to be selected in the populated list?
        /// </summary>
        /// <param name="subclass">The class to verify.</param>
        /// <returns>Whether the given subclass is conflicting or not.</returns>
        private bool IsSubclassConflicting(CharacterSubClassGameData subclass)
        {
            return BannedSubclasses.Contains(subclass);
        }

        /// <summary>
        /// Verifies that the equivalence of two ban lists.
        /// </summary>
        private bool AreBanListsEquivalent(List<CharacterSubClassGameData> listA, List<CharacterSubClassGameData> listB)
        {
            return listA.Count == listB.Count && listA.Except(listB).Count() < 1;
        }
    }
}
