/*
 * Button for one targeting filter in the target type picker. SetTargetingFilter stores the data
 * and shows its display string. A click passes this item to the picker window singleton, which
 * applies the filter to the source action set and closes.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    
    public class UIBehaviorTargetTypeGridItem : MonoBehaviour
    {
        public UIMultiSpriteImageButton Button;
 
        [System.NonSerialized]
        public CustomAITargetingFilterGameData TargetFilterData;

        void Start()
        {
            Button.onClick += OnButtonClicked;
        }

        public void SetTargetingFilter(CustomAITargetingFilterGameData targetTypeData)
        {
            TargetFilterData = targetTypeData;
            Button.TextLabel.text = targetTypeData.GetDisplayString();
        }

        public void OnButtonClicked(GameObject go)
        {
            UIBehaviorTargetTypePickerWindow.Instance.OnTargetFilterSelected(this);
        }
    }
}
