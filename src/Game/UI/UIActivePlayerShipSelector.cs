/*
 * Exposes the player's active ship, read from the ShipManager singleton on every access, as a
 * selectable object for listeners beneath it. It raises its own change event when enabled and
 * whenever ShipManager reports an active-ship change. Each frame it shows Bar only while a
 * QuestManager exists and reports that a ship has been obtained.
 */
using System;
using Game.GameData;
using Onyx;

namespace Game.UI
{
	[ClassTooltip("Select the player's active ship.")]
	public class UIActivePlayerShipSelector : OnyxBehavior, ISelectAnObject<ShipConfiguration>, IMonoBehaviour
	{
		public UnityEngine.GameObject Bar;
		private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		public ShipConfiguration SelectedObject
		{
			get
			{
				// With no ShipManager instance the selection is null rather than an exception.
				return !(SingletonBehavior<ShipManager>.Instance)
					? null
					: SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip();
			}
		}

		public OnyxEvent OnSelectedObjectChanged
		{
			get { return m_onSelectedObjectChanged; }
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			ShipManager.OnActiveShipChanged.Subscribe(OnActiveShipChanged);
			// The subscription is dropped on disable, so listeners are told to re-read here in
			// case the active ship changed while this was disabled.
			m_onSelectedObjectChanged.Trigger();
		}

		protected override void OnyxDisable()
		{
			base.OnyxDisable();
			ShipManager.OnActiveShipChanged.UnsubscribeSafe(OnActiveShipChanged);
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			Bar.SetActive(SingletonBehavior<QuestManager>.Instance != null &&
				SingletonBehavior<QuestManager>.Instance.HasObtainedShip());
		}

		private void OnActiveShipChanged(ShipGameData shipType)
		{
			m_onSelectedObjectChanged.Trigger();
		}
	}
}
