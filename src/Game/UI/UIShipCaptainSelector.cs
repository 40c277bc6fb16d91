/*
 * Passes the parent ship's captain stats on as a selectable object for listeners beneath it.
 * SelectedObject is read from the parent on each access, and each parent selection change triggers
 * this selector's own change event.
 */
using Onyx;

namespace Game.UI
{
	[ClassTooltip("Selects the instanced captain character from the parent ship.")]
	public class UIShipCaptainSelector : UIParentSelectorListener<ShipConfiguration>, ISelectAnObject<CharacterStats>, IMonoBehaviour
	{
		private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		public CharacterStats SelectedObject
		{
			get
			{
				return ParentSelector.SelectedObject == null ? null : ParentSelector.SelectedObject.GetCaptainStats();
			}
		}

		public OnyxEvent OnSelectedObjectChanged
		{
			get { return m_onSelectedObjectChanged; }
		}

		protected override void NotifySelectionChanged(ShipConfiguration selection)
		{
			base.NotifySelectionChanged(selection);
			OnSelectedObjectChanged.Trigger();
		}
	}
}
