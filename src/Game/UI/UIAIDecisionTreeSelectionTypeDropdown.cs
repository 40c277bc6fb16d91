/*
 * Keeps a dropdown of four decision-tree selection modes in step with the character chosen by a
 * parent selector, and writes the player's pick into that party member's behavior settings. Every
 * selection change reloads the options and shows the member's stored mode. Clearing the selection,
 * or choosing a character with no PartyMember, empties the list and falls back to RandomOrder.
 * Choices flow from the dropdown's change event into per-member settings held by the AI customizer
 * manager. Hovering shows the current mode's description as that manager's tooltip.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Pairs one selection mode with the string table and ID of its label, and with those of its
    /// description.
    /// </summary>
    public struct UIAIDecisionTreeSelectionTypeDropdownData
    {
        public AIDecisionTreeSelectionType Setting;
        public int NameStringID;
        public StringTableType NameStringTable;
        public int DescStringID;
        public StringTableType DescStringTable;

        public UIAIDecisionTreeSelectionTypeDropdownData(AIDecisionTreeSelectionType setting, StringTableType nameTableType, int nameStringID, StringTableType descTableType, int descStringID)
        {
            Setting = setting;
            NameStringID = nameStringID;
            NameStringTable = nameTableType;
            DescStringID = descStringID;
            DescStringTable = descTableType;
        }

        /// <summary>
        /// Returns the localized name, so turning an option into text gives the same label that
        /// GetDisplayString yields for its mode.
        /// </summary>
        public override string ToString()
        {
            return StringTableManager.GetText(NameStringTable, NameStringID);
        }
    }

    [RequireComponent(typeof(UIDropdownMenu))]
    public class UIAIDecisionTreeSelectionTypeDropdown : UIParentSelectorListener<CharacterStats>
    {
        public AIDecisionTreeSelectionType SelectedSelectionType { get; private set; }

        private PartyMember m_selectedPartyMember;
        private UIDropdownMenu m_Dropdown;

        /// <summary>
        /// Entries are typed as object and handed straight to the dropdown's Options. Each must be
        /// a UIAIDecisionTreeSelectionTypeDropdownData, because both lookups and the change handler
        /// cast to it. With duplicate modes, the first match wins.
        /// </summary>
        private static object[] s_SettingsList = {
            new UIAIDecisionTreeSelectionTypeDropdownData(AIDecisionTreeSelectionType.RandomOrder, StringTableType.Gui, 3211, StringTableType.CustomAI, 187),
            new UIAIDecisionTreeSelectionTypeDropdownData(AIDecisionTreeSelectionType.PriorityOrder, StringTableType.Gui, 3212, StringTableType.CustomAI, 188),
            new UIAIDecisionTreeSelectionTypeDropdownData(AIDecisionTreeSelectionType.HighestPowerLevel, StringTableType.Gui, 3213, StringTableType.CustomAI, 189),
            new UIAIDecisionTreeSelectionTypeDropdownData(AIDecisionTreeSelectionType.RoundRobin, StringTableType.Gui, 3214, StringTableType.CustomAI, 190),
        };

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // Handlers are wired once here, and the first sync runs right away so the dropdown
            // reflects whatever is already selected.
            m_Dropdown = GetComponent<UIDropdownMenu>();
            m_Dropdown.OnDropdownOptionChanged += OnDropdownOptionChanged;
            m_Dropdown.OnHovered += OnHovered;

            m_Dropdown.Options = s_SettingsList;

            NotifySelectionChanged(ParentSelector.SelectedObject);
        }

        protected override void OnyxEnable()
        {
            // Re-syncs on every enable, so the shown mode matches the current selection again
            // after the component was inactive.
            base.OnyxEnable();

            NotifySelectionChanged(ParentSelector.SelectedObject);
        }

        /// <summary>
        /// A character without a PartyMember is handled like no selection. For a party member, the
        /// shown item comes from AutoAttackSettings; for example, a stored PriorityOrder resolves
        /// to the second entry's name.
        /// </summary>
        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            // Uses Unity's object truth test, so a destroyed character also counts as no
            // selection.
            if (!selection)
            {
                m_selectedPartyMember = null;
                m_Dropdown.Options = null;
                m_Dropdown.SelectedItem = null;
                SelectedSelectionType = AIDecisionTreeSelectionType.RandomOrder;
                return;
            }

            m_selectedPartyMember = selection.GetComponent<PartyMember>();

            if (m_selectedPartyMember)
            {
                m_Dropdown.Options = s_SettingsList;
                SelectedSelectionType = m_selectedPartyMember.AutoAttackSettings.DecisionTreeSelectionType;
                m_Dropdown.SelectedItem = GetDisplayString(SelectedSelectionType);
            }
            else
            {
                m_Dropdown.Options = null;
                m_Dropdown.SelectedItem = null;
                SelectedSelectionType = AIDecisionTreeSelectionType.RandomOrder;
            }
        }

        /// <summary>
        /// Linear scan over the entries; returns null when no entry has the given mode.
        /// </summary>
        string GetDisplayString(AIDecisionTreeSelectionType type) {
            for(int i = 0; i < s_SettingsList.Length; i++)
            {
                var assignment = (UIAIDecisionTreeSelectionTypeDropdownData)s_SettingsList[i];
                if (assignment.Setting == type)
                {
                    return StringTableManager.GetText(assignment.NameStringTable, assignment.NameStringID);                        
                }
            }
            
            return null;
        }

        /// <summary>
        /// Same scan as GetDisplayString, but it reads the description table and ID.
        /// </summary>
        string GetDescriptionDisplayString(AIDecisionTreeSelectionType type)
        {
            for(int i = 0; i < s_SettingsList.Length; i++)
            {
                var assignment = (UIAIDecisionTreeSelectionTypeDropdownData)s_SettingsList[i];
                if (assignment.Setting == type)
                {
                    return StringTableManager.GetText(assignment.DescStringTable, assignment.DescStringID);                        
                }
            }
            
            return null;
        }

        /// <summary>
        /// The incoming object is one of the s_SettingsList entries, so the cast holds. The mode is
        /// stored locally and in the member's settings, fetched through the customizer manager.
        /// </summary>
        private void OnDropdownOptionChanged(object selection) {
            var assignment = (UIAIDecisionTreeSelectionTypeDropdownData)selection;

            SelectedSelectionType = assignment.Setting;

            var settings = UISingletonHudWindow<UIAiCustomizerManager>.Instance.GetOrInitializePartyMemberBehaviorSettings(m_selectedPartyMember.GetComponent<CharacterStats>());
            settings.TreeSelectionType = SelectedSelectionType;
        }

        private void OnHovered(GameObject go, bool hover) {
            // Acts only on hover-enter while the customizer is visible and an item is shown;
            // leaving the dropdown does not clear the tooltip here. The text follows
            // SelectedSelectionType, not the entry under the pointer.
            if (hover && UISingletonHudWindow<UIAiCustomizerManager>.Instance.IsVisible && m_Dropdown.SelectedItem != null){
                UISingletonHudWindow<UIAiCustomizerManager>.Instance.SetScriptTooltip(GetDescriptionDisplayString(SelectedSelectionType));
            }
        }
    }
}
