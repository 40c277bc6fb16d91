/*
 * A pop-up search box. Clicking the search button or submitting the field hides it and raises
 * OnSearchTextAccepted with the field's text; the clear/cancel button only hides it. Every path
 * then removes all OnSearchTextAccepted listeners, so a caller must subscribe again before each
 * Show.
 */
namespace Game.UI
{
    using Onyx;
    using TMPro;
    using UnityEngine;

    public class UIJournalFilterSearchWindow : MonoBehaviour
    {
        public UIMultiSpriteImageButton ButtonSearch;
        public UIMultiSpriteImageButton ButtonClearCancel;
        public TMP_InputField           InputField;

        public OnyxEvent<string> OnSearchTextAccepted = new OnyxEvent<string>();
        public OnyxEvent OnSearchTextCleared = new OnyxEvent();

        private void Start()
        {
            ButtonSearch.onClick += OnSearchClicked;
            ButtonClearCancel.onClick += OnClearCancelClicked;
            InputField.onSubmit.AddListener(SearchText);
        }

        public void Show(string startingName)
        {
            InputField.text = startingName;
            gameObject.SetActive(true);
            InputField.ActivateInputField();
        }

        private void SearchText(string inputString)
        {
            // The submitted string is written back to the field first, so the event gets the same
            // text the field shows.
            InputField.text = inputString;
            gameObject.SetActive(false);
            OnSearchTextAccepted.Trigger(InputField.text);
            OnSearchTextAccepted.Clear();
        }

        public void OnSearchClicked(GameObject sender)
        {
            gameObject.SetActive(false);
            OnSearchTextAccepted.Trigger(InputField.text);
            OnSearchTextAccepted.Clear();
        }

        public void OnClearCancelClicked(GameObject sender)
        {
            gameObject.SetActive(false);
            OnSearchTextAccepted.Clear();
        }
    }
}
