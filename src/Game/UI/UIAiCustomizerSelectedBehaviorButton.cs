/*
 * Shows and edits one custom AI behaviour slot, at index AIIndex, for whichever character the
 * parent selector has picked. Clicking the button opens the behaviour picker and passes this
 * button along, so the picker can call SetBehavior on it. The delete button clears the slot the
 * same way. SetBehavior refreshes the label and up to two class icons, then writes the choice into
 * the party member's behaviour settings. A selection change reads the stored slot back through
 * that same path.
 */
using System;
using TMPro;
using UnityEngine;



namespace Game.UI
{
    public class UIAiCustomizerSelectedBehaviorButton : UIParentSelectorListener<CharacterStats>
    {

        public UIMultiSpriteImageButton BehaviorButton;
        public UISprite ClassIcon;
        public UISprite ClassIcon2;
        public UIEditButton DeleteButton;

        /// <summary>
        /// Index into the party member's Behaviors list that this button both reads and writes.
        /// </summary>
        public int AIIndex = 0;

        [NonSerialized]
        public CustomAIBehavior SelectedBehavior = null;

        /// <summary>
        /// Null when nothing is selected or the selected character has no PartyMember; then
        /// SetBehavior updates only the display.
        /// </summary>
        PartyMember m_selectedPartyMember = null;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            BehaviorButton.onClick += OnBehaviorButtonPressed;
            DeleteButton.OnEditButtonClicked += OnDeleteClicked;
            // Refreshing in both Awake and Enable makes the button match the current selection
            // when it is first created and every time it is re-enabled.
            NotifySelectionChanged(this.ParentSelector.SelectedObject);
        }
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            NotifySelectionChanged(this.ParentSelector.SelectedObject);
        }

        public void OnBehaviorButtonPressed(object obj)
        {
            // Passing this button as the source is what lets the picker later push its choice back
            // through SetBehavior.
            UISingletonHudWindow<UIAiCustomizerManager>.Instance.BehaviorPickerWindow.Show(ParentSelector.SelectedObject, this);
        }

        public void OnDeleteClicked(UIEditButton.EditButtonType type)
        {
            this.SetBehavior(null);
        }

        public void SetBehavior(CustomAIBehavior behavior)
        {
            if (behavior != null)
            {
                BehaviorButton.TextLabel.text = behavior.Name;
                // The first supported class drives the main icon, and a second class, if there is
                // one, drives ClassIcon2.
                var charClass = behavior.SupportedClasses[0];
                var SpriteKey = charClass.GetSpriteIcon();
                SpriteKey.CopyDataToSprite(this.ClassIcon);
                ClassIcon.gameObject.SetActive(true);

                if (behavior.SupportedClasses.Count > 1)
                {
                    charClass = behavior.SupportedClasses[1];
                    charClass.GetSpriteIcon().CopyDataToSprite(this.ClassIcon2);
                    ClassIcon2.gameObject.SetActive(true);
                }
                else //IF there is no second icon set it to false.
                {
                    ClassIcon2.gameObject.SetActive(false);
                }
            }
            else
            {
                BehaviorButton.TextLabel.text = GuiStringTable.GetText(4079); //NONE
                ClassIcon.gameObject.SetActive(false);
                ClassIcon2.gameObject.SetActive(false);
            }
            SelectedBehavior = behavior;

            // Only a selected party member gets the change written to its settings; otherwise the
            // button changes on screen alone.
            if (m_selectedPartyMember)
            {
                //Write To Party Member
                var behaviorSettings = UISingletonHudWindow<UIAiCustomizerManager>.Instance.GetOrInitializePartyMemberBehaviorSettings(m_selectedPartyMember.GetComponent<CharacterStats>());
                if (behaviorSettings.Behaviors.Count > AIIndex)
                {
                    behaviorSettings.Behaviors[AIIndex] = behavior;
                }
            }
        }

        protected override void NotifySelectionChanged(CharacterStats stats)
        {
            if (!stats)
            {
                m_selectedPartyMember = null;
                this.SetBehavior(null);
                return;
            }

            m_selectedPartyMember = stats.GetComponent<PartyMember>();
            if (m_selectedPartyMember)
            {
                var behaviorSettings = UISingletonHudWindow<UIAiCustomizerManager>.Instance.GetOrInitializePartyMemberBehaviorSettings(stats);
                // A null list, or one too short for this slot, shows an empty slot; for example,
                // AIIndex 2 with two entries counts as missing.
                if (behaviorSettings.Behaviors != null && behaviorSettings.Behaviors.Count > AIIndex)
                {
                    var behavior = behaviorSettings.Behaviors[AIIndex];
                    this.SetBehavior(behavior);
                }
                else
                {
                    this.SetBehavior(null);
                }
            }
            else
            {
                this.SetBehavior(null);
            }
        }

    }
}
