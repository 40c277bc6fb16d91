/*
 * Wraps an input widget and re-raises its submit and text-change callbacks as events carrying the
 * text. It also offers setters for the text, placeholder text and enabled state. The handlers are
 * attached in Start, so InputField must be assigned by then.
 */
namespace Game.UI
{
    using Onyx;
    using UnityEngine;

    public class UIInputField : MonoBehaviour
    {
        public UIInput InputField;
        public OnyxEvent<string> OnInputSet = new OnyxEvent<string>();
        public OnyxEvent<string> OnInputChanged = new OnyxEvent<string>();

        private void Start()
        {
            // Submit raises OnInputSet; each text edit raises OnInputChanged.
            this.InputField.onSubmit += OnAccept;
            this.InputField.OnTextChanged += OnTextChanged;
        }

        private void OnAccept(string inputString)
        {
            this.OnInputSet.Trigger(inputString);
        }

        private void OnTextChanged(UIInput sender, string inputString)
        {
            this.OnInputChanged.Trigger(inputString);
        }

        public void SetDefaultText(string text)
        {
            this.InputField.defaultText = text;
        }

        public void SetText(string text)
        {
            this.InputField.text = text;
        }

        public string GetText()
        {
            return this.InputField.text;
        }

        public void SetEnabled(bool enabled)
        {
            this.InputField.enabled = enabled;
        }
    }
}
