/*
 * The window in which the player picks a companion for a stronghold task; choosing one closes it.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIStrongholdCompanionPicker : UISingletonHudWindow<UIStrongholdCompanionPicker>
	{
		public UIStrongholdCompanionPicker()
		{
			WindowType = Game.GameData.WindowType.StrongholdCompanionPicker;
		}

		public event Action<GameObject> OnCompanionPicked;

		public GameObject Selected { get; private set; }

		public void Select(GameObject partyMember)
		{
			Selected = partyMember;
			if (OnCompanionPicked != null)
				OnCompanionPicked(partyMember);
			HideWindow(true);
		}
	}
}
