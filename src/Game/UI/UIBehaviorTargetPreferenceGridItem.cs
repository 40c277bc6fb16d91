/*
 * Button for one targeting preference in the preference picker. SetTargetPreference stores the
 * data and shows its display string. A click passes this item to the picker window singleton,
 * which applies the preference to the source action set and closes.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    
    public class UIBehaviorTargetPreferenceGridItem : MonoBehaviour
    {
        public UIMultiSpriteImageButton Button;
 
        [System.NonSerialized]
        public AITargetingPreferenceGameData TargetPreferenceData;

        void Start()
        {
            Button.onClick += OnButtonClicked;
        }

        public void SetTargetPreference(AITargetingPreferenceGameData targetPreferenceData)
        {
            TargetPreferenceData = targetPreferenceData;
            Button.TextLabel.text = targetPreferenceData.GetDisplayString();
        }

        public void OnButtonClicked(GameObject go)
        {
            UIBehaviorTargetPreferencePickerWindow.Instance.OnTargetPreferenceSelected(this);
        }
    }
}
