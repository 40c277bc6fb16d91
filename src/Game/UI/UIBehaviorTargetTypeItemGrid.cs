/*
 * Fills the target type picker each time it is enabled. It creates one button per targeting filter
 * that the picker window reports as supported for its source action set, ordered by display
 * string. The list itself keeps the order it arrived in.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using System.Linq;

namespace Game.UI
{
    
    public class UIBehaviorTargetTypeItemGrid : UIPopulator
    {
        private List<CustomAITargetingFilterGameData> m_targetingFilters = new List<CustomAITargetingFilterGameData>();
        
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // This relies on Show having set the source row before the window was activated.
            m_targetingFilters = UIBehaviorTargetTypePickerWindow.Instance.GetSupportedTargetingFilters();
            Populate();
            //sort alphabetically
            foreach (var targetingFilter in m_targetingFilters.OrderBy(a => a.GetDisplayString()))
            {
                UIBehaviorTargetTypeGridItem clone = ActivateClone<UIBehaviorTargetTypeGridItem>();
                clone.SetTargetingFilter(targetingFilter);
            }
        }
    }
}
