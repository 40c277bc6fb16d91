/*
 * Text prompt for renaming. Show fills the input field and focuses it. The entered name is
 * delivered through OnRenameAccepted, either when the user submits in the field or when Accept is
 * clicked. Listeners are cleared every time the prompt closes, so callers must subscribe again
 * after each Show.
 */
using UnityEngine;
using TMPro;
using Onyx;

namespace Game.UI
{
    public class UIBehaviorEditorRenameWindow : MonoBehaviour
    {
        private void Start()
        {
            ButtonAccept.onClick += OnAcceptClicked;
            ButtonCancel.onClick += OnCancelClicked;
            InputField.onSubmit.AddListener(AcceptName);
        }

        public void Show(string startingName)
        {
            InputField.text = startingName;
            gameObject.SetActive(true);
            InputField.ActivateInputField();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            OnRenameAccepted.Clear();
        }

        private void AcceptName(string inputString)
        {
            InputField.text = inputString;
            gameObject.SetActive(false);
            OnRenameAccepted.Trigger(InputField.text);
            // Trigger runs before Clear, so the current listeners receive the name once and none
            // of them carry over to the next rename.
            OnRenameAccepted.Clear();
        }

        public void OnAcceptClicked(GameObject sender)
        {
            OnRenameAccepted.Trigger(InputField.text);
            // Hide runs after Trigger, so listeners are cleared only once they have received the
            // name.
            Hide();
        }

        public void OnCancelClicked(GameObject sender)
        {
            Hide();
        }

        public UIMultiSpriteImageButton ButtonAccept;
        public UIMultiSpriteImageButton ButtonCancel;
        public TMP_InputField InputField;
        public OnyxEvent<string> OnRenameAccepted = new OnyxEvent<string>();
    }
}
