/*
 * The ability bar at the bottom of the HUD: the main row of the selected character's button sets
 * and the rows that open above it from submenu buttons (spells of a level, items, weapon sets...).
 * A submenu opens one row higher than its button's row; hiding a row hides every row above it.
 * The main row is rebuilt whenever the party selection changes. Buttons are pooled and reused as
 * the sets change.
 */
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIAbilityBar : SingletonBehavior<UIAbilityBar>, ISelectAnObject<CharacterStats>
	{
		[Tooltip("The main row first, then the rows that open above it.")]
		public UIAbilityBarRow[] Rows = new UIAbilityBarRow[0];
		public UIAbilityBarButton ButtonPrefab;
		public UIAbilityBarSubmenuButton SubmenuButtonPrefab;
		public GameObject ActiveVfxPrefab;

		private readonly List<UIAbilityBarButton> m_pool = new List<UIAbilityBarButton>();
		private readonly OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
		private CharacterStats m_selected;

		/// The character the rows below show (the one selected party member).
		public CharacterStats SelectedObject { get { return m_selected; } }

		public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

		/// The one selected party member the bar shows, or null with none or several selected.
		public static PartyMember GetSelectedPartyMemberForBars()
		{
			if (PartyManager.Instance == null)
				return null;
			List<PartyMember> selected = PartyManager.Instance.GetSelectedPartyMembers();
			return selected.Count == 1 ? selected[0] : null;
		}

		public static GameObject GetSelectedForBars()
		{
			PartyMember member = GetSelectedPartyMemberForBars();
			return member != null ? member.gameObject : null;
		}

		/// Opens the row above the button's row for it, unless it is already open for it.
		public UIAbilityBarRow ShowSubrowIfNew(UIAbilityBarSubmenuButton owner)
		{
			UIAbilityBarRow ownerRow = owner.GetComponentInParent<UIAbilityBarRow>();
			int level = ownerRow != null ? ownerRow.SubLevel + 1 : 1;
			if (level >= Rows.Length || Rows[level] == null)
				return null;
			UIAbilityBarRow row = Rows[level];
			if (row.SubrowOwner == owner && row.gameObject.activeSelf)
				return row;
			HideSubrow(level);
			row.SubLevel = level;
			row.SubrowOwner = owner;
			row.gameObject.SetActive(true);
			return row;
		}

		public void HideSubrow(int level)
		{
			for (int i = Mathf.Max(1, level); i < Rows.Length; ++i)
			{
				if (Rows[i] != null && Rows[i].gameObject.activeSelf && !Rows[i].Locked)
					Rows[i].gameObject.SetActive(false);
			}
		}

		public void UnlockSubrow(int level)
		{
			if (level >= 0 && level < Rows.Length && Rows[level] != null)
				Rows[level].Locked = false;
		}

		public bool IsSubrowActive(int level)
		{
			return level >= 0 && level < Rows.Length && Rows[level] != null && Rows[level].gameObject.activeSelf;
		}

		/// Whether the pointer is over the row; there is no pointer to test without a screen.
		public bool RaycastSubrow(int level)
		{
			return false;
		}

		public UIAbilityBarRowBg GetRowBackground(int level)
		{
			return level >= 0 && level < Rows.Length && Rows[level] != null ? Rows[level].Background : null;
		}

		public UIAbilityBarRowBg GetHighestRowBackground()
		{
			for (int i = Rows.Length - 1; i >= 0; --i)
			{
				if (IsSubrowActive(i))
					return Rows[i].Background;
			}
			return null;
		}

		/// A button for the set: from the pool when one of the right kind is free.
		public UIAbilityBarButton AllocateButton(UIAbilityBarButtonSet set, AbilityBarButtonType action, object target)
		{
			bool submenu = action.ToString().StartsWith("Submenu");
			UIAbilityBarButton button = m_pool.FirstOrDefault(b => b && (b is UIAbilityBarSubmenuButton) == submenu);
			if (button != null)
				m_pool.Remove(button);
			else
			{
				UIAbilityBarButton prefab = submenu && SubmenuButtonPrefab ? SubmenuButtonPrefab : ButtonPrefab;
				button = prefab ? Instantiate(prefab, set.transform) : (submenu ? new GameObject("Button").AddComponent<UIAbilityBarSubmenuButton>() : new GameObject("Button").AddComponent<UIAbilityBarButton>());
			}
			button.transform.SetParent(set.transform, false);
			button.gameObject.SetActive(true);
			return button;
		}

		public void PoolButton(UIAbilityBarButton button)
		{
			if (button == null)
				return;
			button.gameObject.SetActive(false);
			button.transform.SetParent(transform, false);
			m_pool.Add(button);
		}

		public GameObject InstantiateActiveVfx(Transform parent, Vector3 localPosition)
		{
			GameObject vfx = ActiveVfxPrefab ? Instantiate(ActiveVfxPrefab, parent) : new GameObject("ActiveVfx");
			vfx.transform.SetParent(parent, false);
			vfx.transform.localPosition = localPosition;
			return vfx;
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			PartyManager.OnAnySelectionChanged.Subscribe(RefreshAbilities);
			RefreshAbilities();
		}

		protected override void OnyxDisable()
		{
			PartyManager.OnAnySelectionChanged.UnsubscribeSafe(RefreshAbilities);
			base.OnyxDisable();
		}

		/// Rebuilds the main row for the selection (one character's sets, or the shared sets of
		/// several) and closes the rows above it.
		public void RefreshAbilities()
		{
			if (Rows.Length == 0 || Rows[0] == null)
				return;
			HideSubrow(1);
			PartyMember member = GetSelectedPartyMemberForBars();
			CharacterStats selected = member != null ? member.GetComponent<CharacterStats>() : null;
			if (selected != m_selected)
			{
				m_selected = selected;
				m_onSelectedObjectChanged.Trigger();
			}
			UIAbilityBarRow main = Rows[0];
			main.Populate(0);
			if (m_selected != null)
				main.AddBaseSets();
			else if (PartyManager.Instance != null && PartyManager.Instance.GetSelectedPartyMembers().Count > 1)
				main.AddMultiselectionBaseSets();
		}
	}
}
