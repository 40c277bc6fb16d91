/*
 * One button of the ability bar, for the character chosen above it: it stands for an action (cast
 * an ability, use an item, open a submenu of spells or weapon sets...) on a target object, shows
 * the target's icon with a glow, a count and its hotkey, and acts on a click (Trigger). A radio
 * button is one of a group of which one shows as chosen. Hovering shows the target's tooltip.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIAbilityBarButton : UIParentSelectorListener<CharacterStats>
	{
		public UISprite IconSprite;
		public UIWidget Background;
		public UISprite GlowSprite;
		public UISprite RadioSprite;
		public TMP_Text CountLabel;
		public TMP_Text HotkeyLabel;

		protected AbilityBarButtonType m_Action = AbilityBarButtonType.Empty;
		protected object m_target;
		protected int m_targetIndex = -1;
		protected UIIsButton m_button;

		public UIAbilityBarButtonSet Owner { get; set; }
		public bool Hovered { get; private set; }
		public bool IsRadio { get; private set; }
		public int TargetIndex { get { return m_targetIndex; } }

		public override void CacheComponents()
		{
			base.CacheComponents();
			m_button = GetComponent<UIIsButton>();
		}

		public bool IsActionSubmenu()
		{
			switch (m_Action)
			{
				case AbilityBarButtonType.SubmenuSpells:
				case AbilityBarButtonType.SubmenuWeaponSets:
				case AbilityBarButtonType.SubmenuHotkeys:
				case AbilityBarButtonType.SubmenuAIState:
				case AbilityBarButtonType.SubmenuItems:
				case AbilityBarButtonType.SubmenuClassPoolAbilities:
				case AbilityBarButtonType.SubmenuChants:
				case AbilityBarButtonType.SubmenuModalGroup:
					return true;
				default:
					return false;
			}
		}

		public void SetAction(AbilityBarButtonType action, object target, int targetIndex)
		{
			m_Action = action;
			m_target = target;
			m_targetIndex = targetIndex;
			SetActionHelper();
		}

		protected virtual void SetActionHelper()
		{
			RefreshHotkey();
			if (m_button)
				m_button.SetEnabled(m_Action != AbilityBarButtonType.Empty && m_Action != AbilityBarButtonType.ReadOnlyAbility);
		}

		/// Shows the icon of the object (anything with an icon) and the glow of its kind.
		public void SetVisuals(object icon, UIInventoryBaseGridItem.GlowType glow)
		{
			if (IconSprite)
				InGameHUD.SetWidgetIcon(null, IconSprite, icon as IIcon);
			if (GlowSprite)
			{
				GlowSprite.spriteName = UIInventoryBaseGridItem.GetGlowSpriteName(glow);
				GlowSprite.alpha = glow == UIInventoryBaseGridItem.GlowType.None ? 0f : 1f;
			}
		}

		public void SetIsRadio(bool radio)
		{
			IsRadio = radio;
			if (RadioSprite)
				RadioSprite.alpha = radio ? 1f : 0f;
		}

		public void SetAlpha(float alpha)
		{
			foreach (UIWidget widget in GetComponentsInChildren<UIWidget>(true))
				widget.alpha = alpha;
		}

		/// Shows the hotkey bound to the button's place in its set.
		public void RefreshHotkey()
		{
			if (HotkeyLabel)
				HotkeyLabel.text = Owner != null && m_Action == AbilityBarButtonType.CastAbility ? (Owner.GetButtonIndex(this) + 1).ToString() : string.Empty;
		}

		/// The button was clicked: casts the ability or uses the item for the selected character.
		public virtual void Trigger()
		{
			CharacterStats character = ParentSelector != null ? ParentSelector.SelectedObject : null;
			PartyMember member = ComponentUtils.GetComponent<PartyMember>(character);
			GenericAbility ability = m_target as GenericAbility;
			if (member != null && ability != null)
				member.TriggerAbility(ability, null, false);
		}

		public virtual void TriggerHover(bool over)
		{
			Hovered = over;
			if (!over)
				OnTooltip(false);
		}

		protected void OnTooltip(bool show)
		{
			IAbilityTooltipContent content = m_target as IAbilityTooltipContent;
			if (show && content != null)
				UIAbilityTooltip.GlobalShow(IconSprite ? (IUIWidget)IconSprite : Background, content);
			else
				UIAbilityTooltip.GlobalHide();
		}

		private void OnClick()
		{
			if (m_button == null || m_button.enabled)
				Trigger();
		}

		private void OnHover(bool over)
		{
			TriggerHover(over);
		}

		public static string GetTacticalSpriteName(TacticalActionType type)
		{
			return type == TacticalActionType.None ? string.Empty : "ic_tactical_" + type.ToString().ToLowerInvariant();
		}
	}
}
