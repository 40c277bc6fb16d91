/*
 * Gives this object a tooltip about the selected character. The tooltip trigger is fetched or
 * added on the first selection change and reused afterwards, and every new selection is passed to
 * it as content.
 */
namespace Game.UI
{
	public class UICharacterTooltipGetter : UIParentSelectorListener<CharacterStats>
	{
		UITooltipContentTrigger m_tooltipTrigger;

		protected override void NotifySelectionChanged(CharacterStats selection)
		{
			base.NotifySelectionChanged(selection);

			if(m_tooltipTrigger == null)
			{
				m_tooltipTrigger = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(gameObject); 
			}
			m_tooltipTrigger.SetTooltipContent(selection);
		}
	}
}
