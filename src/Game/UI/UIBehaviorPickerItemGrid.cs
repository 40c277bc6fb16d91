/*
 * Rebuilds the picker grid each time it is enabled, activating one grid item clone for each
 * behaviour that is valid for the picker window's current character.
 */
using UnityEngine;



namespace Game.UI
{
    public class UIBehaviorPickerItemGrid : UIPopulator
    {
        CustomAIBehavior[] m_behaviors;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // Reads SourceCharacter, which Show assigns before it activates the window.
            m_behaviors = CustomAIBehaviorManager.GetValidBehaviorsForCharacter(UIBehaviorPickerWindow.Instance.SourceCharacter);
            this.Populate(0);
            for (int i = 0; i < m_behaviors.Length; i++)
            {
                var button = this.ActivateClone<UIBehaviorPickerGridItem>();
                button.SetBehavior(m_behaviors[i]);
            }
        }
    }
}
