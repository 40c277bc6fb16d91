/*
 * Lets the player pick the ship's ammo type from a dropdown of standard ammo types and shows the
 * chosen type's description. On awake it loads every ammo game data object, wraps the standard
 * ones as options and hands them to the sibling UIDropdownMenu. On enable it selects the option
 * matching the status manager's current ammo type. On change it writes the choice back to that
 * manager.
 */
using UnityEngine;
using Onyx;
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using TMPro;

namespace Game.UI
{
	public class UIShipAmmoTypeDropdown : OnyxBehavior
	{
		/// <summary>
		/// Wraps an ammo type so the dropdown, which holds plain objects, shows its display name
		/// through ToString.
		/// </summary>
		private class AmmoTypeDropdownOption
		{
			public readonly ShipDuelAmmoTypeGameData AmmoType;

			public AmmoTypeDropdownOption( ShipDuelAmmoTypeGameData ammoType )
			{
				AmmoType = ammoType;
			}

			public override string ToString()
			{
				return AmmoType.GetDisplayName();
			}
		}

		private UIDropdownMenu m_dropdown;
		private List<AmmoTypeDropdownOption> m_options = new List<AmmoTypeDropdownOption>();
		[SerializeField]
		private TMP_Text m_descriptionLabel;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_dropdown = GetComponent<UIDropdownMenu>();
			m_dropdown.OnDropdownOptionChanged += OnDropdownOptionChanged;

			List<ShipDuelAmmoTypeGameData> data = new List<ShipDuelAmmoTypeGameData>();
			ResourceManager.GetGameDataObjects( data );
			foreach ( ShipDuelAmmoTypeGameData ammo in data )
			{
				if ( ammo.IsStandard )
				{
					m_options.Add( new AmmoTypeDropdownOption( ammo ) );
				}
			}

			// Options are built once at awake; the list is not rebuilt on later enables.
			m_dropdown.Options = m_options.Cast<object>().ToArray();
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			// Compared by reference; if no option matches the current ammo type, the selection and
			// description keep their previous values.
			foreach ( AmmoTypeDropdownOption option in m_options )
			{
				if ( option.AmmoType == UISingletonHudWindow<UIShipStatusManager>.Instance.GetAmmoType() )
				{
					m_dropdown.SelectedItem = option;
					m_descriptionLabel.text = option.AmmoType.GetDescription();
					break;
				}
			}
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			// Unity's null check skips unsubscribing when the dropdown component is already
			// destroyed during teardown.
			if ( m_dropdown )
			{
				m_dropdown.OnDropdownOptionChanged -= OnDropdownOptionChanged;
			}
		}

		private void OnDropdownOptionChanged( object option )
		{
			// Options handed to the dropdown are all AmmoTypeDropdownOption instances, so the cast
			// yields an option for values taken from m_options.
			AmmoTypeDropdownOption ammoOption = option as AmmoTypeDropdownOption;
			UISingletonHudWindow<UIShipStatusManager>.Instance.SetAmmoType( ammoOption.AmmoType );
			m_descriptionLabel.text = ammoOption.AmmoType.GetDescription();
		}
	}
}
