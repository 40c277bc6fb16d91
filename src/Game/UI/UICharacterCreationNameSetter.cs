/*
 * Keeps a text input and the active creation character's name in step, for the hero or the animal
 * companion as NameType chooses. On enable, the field is filled from the owner's selected
 * character and focused. Every edit is trimmed, written back and signalled to the owner, and the
 * manager's next buttons are refreshed. Submitting commits the name and ends the stage.
 */
using Onyx;
using UnityEngine;
using TMPro;

namespace Game.UI
{
    public class UICharacterCreationNameSetter : UICharacterCreationElement
    {
        public enum CharacterCreationNameType
        {
            Character,
            AnimalCompanion
        }

        public CharacterCreationNameType NameType;
        private TMP_InputField m_input;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_input = GetComponent<TMP_InputField>();
            // Submit commits and advances, while value changes only store the name, so typing
            // never ends the stage.
            m_input.onSubmit.AddListener(AcceptName);
            m_input.onValueChanged.AddListener(SetName);
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            switch (NameType)
            {
                case CharacterCreationNameType.Character:
                    m_input.text = Owner.SelectedObject.Name;
                    break;
                case CharacterCreationNameType.AnimalCompanion:
                    m_input.text = Owner.SelectedObject.AnimalName;
                    break;
            }

            // Gives the field focus so the player can type at once without clicking it.
            m_input.ActivateInputField();
        }

        private void SetName(string inputString)
        {
            switch (NameType)
            {
                case CharacterCreationNameType.Character:
                    // Trimming means a name made only of spaces is stored as an empty string.
                    m_character.Name = inputString.Trim();
                    Owner.SignalValueChanged(CharacterCreationValueType.Name);
                    break;
                case CharacterCreationNameType.AnimalCompanion:
                    m_character.AnimalName = inputString.Trim();
                    Owner.SignalValueChanged(CharacterCreationValueType.AnimalCompanionName);
                    break;
            }

            UICharacterCreationManager.Instance.RefreshNextButtons();
        }

        private void AcceptName(string inputString)
        {
            // Do not accept the name if editing has been canceled.
            if (m_input.wasCanceled)
            {
                return;
            }

            SetName(inputString);
            UICharacterCreationManager.Instance.EndStage();
        }

        public override void OnNextPressed()
        {
            // Unity's object test is false when the field was never found or has been destroyed,
            // so Next then leaves the name untouched.
            if (m_input)
            {
                SetName(m_input.text);
            }
        }
    }
}
