/*
 * Shows the number of injured crew on the selected ship's crew layout, or 0 when nothing is
 * selected. The count refreshes on first level load, on any injury or recovery reported by
 * SevereInjuryManager, on crew changes in the selected layout and on selection changes. The global
 * subscriptions last from enable to disable. The layout handler moves with the selection and is
 * detached on disable.
 */
using System;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Shows the number of injured crew in the selected ship.")]
	[RequireComponent(typeof(TMP_Text))]
	public class UIShipInjuredCrewCountGetter : UIParentSelectorListener<ShipConfiguration>
	{
		private TMP_Text m_label;
		private ShipCrewLayout m_subscribedLayout;

		protected override void OnyxAwake()
		{
			m_label = GetComponent<TMP_Text>();
			base.OnyxAwake();
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();

			GameState.OnFirstLevelLoaded.Subscribe(OnFirstLevelLoad);
			SevereInjuryManager.OnCharacterInjured.Subscribe(OnCharacterInjuredStateChange);
			SevereInjuryManager.OnCharacterRecovered.Subscribe(OnCharacterInjuredStateChange);

			// Re-running the selection logic reattaches the layout handler that disable removed
			// and refreshes the text.
			NotifySelectionChanged(ParentSelector.SelectedObject);
		}

		protected override void OnyxDisable()
		{
			base.OnyxDisable();

			GameState.OnFirstLevelLoaded.UnsubscribeSafe(OnFirstLevelLoad);
			SevereInjuryManager.OnCharacterInjured.UnsubscribeSafe(OnCharacterInjuredStateChange);
			SevereInjuryManager.OnCharacterRecovered.UnsubscribeSafe(OnCharacterInjuredStateChange);

			// The field keeps the layout after detaching; the next enable removes the handler
			// again, which does nothing for a delegate that is not attached, and then re-adds it.
			if (m_subscribedLayout != null)
			{
				m_subscribedLayout.OnCrewChanged -= OnCrewChanged;
			}
		}

		private void OnFirstLevelLoad(string scene)
		{
			UpdateText();
		}

		/// <summary>
		/// The guid is ignored, so any character's injury or recovery triggers a recount, even a
		/// character not on this ship.
		/// </summary>
		private void OnCharacterInjuredStateChange(Guid guid)
		{
			UpdateText();
		}

		private void OnCrewChanged(ShipCrewLayout sender)
		{
			UpdateText();
		}

		protected override void NotifySelectionChanged(ShipConfiguration selection)
		{
			base.NotifySelectionChanged(selection);

			if (m_subscribedLayout != null)
			{
				m_subscribedLayout.OnCrewChanged -= OnCrewChanged;
			}

			m_subscribedLayout = selection == null ? null : selection.CrewLayout;
			if (m_subscribedLayout != null)
			{
				m_subscribedLayout.OnCrewChanged += OnCrewChanged;
			}
			UpdateText();
		}

		private void UpdateText()
		{
			if (ParentSelector.SelectedObject == null)
			{
				// Zero is formatted the same way as real counts.
				m_label.text = IntUtils.ToStringObfuscate(0);
			}
			else
			{
				m_label.text = ParentSelector.SelectedObject.CrewLayout.GetInjuredCrewCount().ToStringObfuscate();
			}
		}
	}
}
