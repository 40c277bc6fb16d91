/*
 * Fills the targeting preference picker each time it is enabled. It asks the picker window which
 * preferences its source action set supports and activates one button per preference, sorted by
 * display string.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using System.Linq;

namespace Game.UI
{
    
    public class UIBehaviorTargetPreferenceItemGrid : UIPopulator
    {
        private List<AITargetingPreferenceGameData> m_targetingPreferences = new List<AITargetingPreferenceGameData>();
        
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // This needs the picker's source row, which Show assigns before it activates the
            // window.
            m_targetingPreferences = UIBehaviorTargetPreferencePickerWindow.Instance.GetSupportedTargetingFilters();
            Populate();
            //sort alphabetically
            foreach (var targetingPreference in m_targetingPreferences.OrderBy(a => a.GetDisplayString()))
            {
                UIBehaviorTargetPreferenceGridItem clone = ActivateClone<UIBehaviorTargetPreferenceGridItem>();
                clone.SetTargetPreference(targetingPreference);
            }
        }
    }
}
