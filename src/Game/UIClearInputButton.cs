/*
 * Empties the assigned TextMeshPro input field when this object is clicked; with no field
 * assigned, a click does nothing.
 */
namespace Game
{
    using TMPro;
    using UnityEngine;

    public class UIClearInputButton : MonoBehaviour
    {
        public TMP_InputField Input = null;

        private void OnClick()
        {
            if (this.Input)
            {
                this.Input.text = string.Empty;
            }
        }
    }
}
