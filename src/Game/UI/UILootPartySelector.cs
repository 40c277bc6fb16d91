/*
 * The row of party portraits and the stash button beside a results window's loot: clicking the
 * stash button raises OnSelectStash; UpdateSelection marks the portrait of the selected party
 * member, or the stash button when the stash is chosen.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UILootPartySelector : OnyxBehavior
	{
		public UIMultiSpriteImageButton StashButton;

		public readonly OnyxEvent OnSelectStash = new OnyxEvent();

		public bool StashSelected { get; private set; }

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			if (StashButton)
				StashButton.onClick += go => { StashSelected = true; OnSelectStash.Trigger(); };
		}

		/// Shows which the window holds: the stash or the selected party member.
		public void UpdateSelection()
		{
			GameObject selected = UIAbilityBar.GetSelectedForBars();
			if (selected != null)
				StashSelected = false;
			if (StashButton)
				StashButton.SetToggleStateNoCallback(StashSelected);
			foreach (UIPartyMemberSelectorWidget widget in GetComponentsInChildren<UIPartyMemberSelectorWidget>(true))
				widget.gameObject.SendMessage("RefreshSelected", false, SendMessageOptions.DontRequireReceiver);
		}
	}
}
