/*
 * Shared base for the game's tooltips. It shows one tooltip either by anchoring it to a widget or
 * by placing it at a world rect, and hides it by setting its panel alpha to 0. Anchoring goes
 * through a UIAnchor that is enabled only while a target is set, and the tooltip hides itself if
 * that target is disabled. Each frame a visible tooltip follows the advanced-tooltips control,
 * switching between basic and advanced content objects. The static helpers send a content object
 * to the matching tooltip singleton by its type, or hide every known tooltip.
 */
using System;
using Game.UI;
using UnityEngine;

namespace Game.UI
{
	public abstract class UIBaseTooltip : Onyx.OnyxBehavior, IAdvancedModeCapable
	{
		[SerializeField]
		protected UIWidget m_background;

		[SerializeField]
		private GameObject m_basicContent;

		[SerializeField]
		private GameObject m_advancedContent;

		/// <summary>
		/// Cached on first use by the Panel and Anchor getters.
		/// </summary>
		private UIPanel m_panel;

		private UIAnchor m_anchor;

		private IUIWidget m_anchoredTo;

		private Rect m_unanchoredPosition;

		public UIWidget Background => this.m_background;

		protected UIPanel Panel
		{
            get
            {
                if (this.m_panel == null)
                {
                    this.m_panel = this.GetComponent<UIPanel>();
                }

                return this.m_panel;
            }
		}

		protected UIAnchor Anchor
		{
            get
            {
                if (this.m_anchor == null)
                {
                    this.m_anchor = this.GetComponent<UIAnchor>();
                }

                return this.m_anchor;
            }
		}

		private IUIWidget AnchoredTo
		{
			get { return this.m_anchoredTo; }
			// Moves the DisabledEvent subscription from the old target to the new one, so only the
			// current anchor target can hide this tooltip. Setting null also disables the
			// UIAnchor, which leaves the position to UnanchoredPosition.
			set
			{
				if (this.m_anchoredTo is Onyx.OnyxBehavior)
				{
					(this.m_anchoredTo as Onyx.OnyxBehavior).DisabledEvent.Unsubscribe(this.OnAnchorTargetDisabled);
				}

				this.m_anchoredTo = value;
				if (this.m_anchoredTo is Onyx.OnyxBehavior)
				{
					(this.m_anchoredTo as Onyx.OnyxBehavior).DisabledEvent.Subscribe(this.OnAnchorTargetDisabled);
				}

				if (this.Anchor != null)
				{
					this.Anchor.enabled = (this.m_anchoredTo != null);
					this.Anchor.LayoutContainer = this.m_anchoredTo;
				}
			}
		}

		public Rect UnanchoredPosition
		{
			get { return this.m_unanchoredPosition; }
			// Disables the anchor so it won't override the manual position, then moves the
			// transform to the point of the rect on the anchor's AnchorSide. The current z is kept
			// so draw depth doesn't change.
			set
			{
				this.m_unanchoredPosition = value;
				if (this.Anchor)
				{
					this.Anchor.enabled = false;

					var point = (Vector3)this.m_unanchoredPosition.GetPoint(this.Anchor.AnchorSide);
					point.z = this.Anchor.transform.position.z;

					this.Anchor.transform.position = point;
				}
			}
		}

		public bool IsVisible
		{
			get; private set;
		}

		public bool IsAdvancedMode
		{
			get; private set;
		}

		public static bool WasVisibleRecently
		{
			// The window is pushed to now + 0.2 on each visible frame, so this stays true for up
			// to 0.4 s after the last one. Example: last visible frame at t=10.0 gives a window of
			// 10.2, true while time is under 10.4.
			get { return s_TooltipRepeatWindow + TooltipRepeatDelay > UnityEngine.Time.realtimeSinceStartup; }
		}

		private const float TooltipRepeatDelay = 0.2f;
		private static float s_TooltipRepeatWindow = 0f;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			// Hidden on awake, so every tooltip starts invisible and unanchored.
			this.Hide();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();

			// Alpha is the visibility test. While visible, the advanced mode is only rechecked (no
			// force), so content switches only when the control state changes.
			if (this.Panel.alpha > 0)
			{
			    this.UpdateAdvancedMode(false);
				s_TooltipRepeatWindow = UnityEngine.Time.realtimeSinceStartup + TooltipRepeatDelay;
			}
		}

		public virtual void Reposition()
		{
			// Only unanchored tooltips are re-placed; an enabled anchor keeps positioning an
			// anchored one.
			if (this.Anchor == null || !this.Anchor.enabled)
			{
				this.UnanchoredPosition = this.m_unanchoredPosition;
			}
		}

		private void OnAnchorTargetDisabled(Onyx.OnyxBehavior sender)
		{
			this.Hide();
		}

		public void Show() { this.Show(this.m_unanchoredPosition); }

		public void Show(IUIWidget anchorTo)
		{
			this.IsVisible = true;
			// The anchor is set before alpha goes to 1, so the tooltip becomes visible already
			// attached.
			this.AnchoredTo = anchorTo;

			this.Panel.alpha = 1;

			// Forced so the basic or advanced content objects match the control state each time
			// the tooltip opens, whatever the cached IsAdvancedMode says.
			this.UpdateAdvancedMode(true);
		}

		public void Show(Rect world)
		{
			this.IsVisible = true;
			// Clearing the anchor drops the old target's subscription and disables the UIAnchor
			// before the manual position is applied.
			this.AnchoredTo = null;
			this.UnanchoredPosition = world;

			this.Panel.alpha = 1;
			this.UpdateAdvancedMode(true);
		}

		public virtual void Hide()
		{
			this.IsVisible = false;
			this.AnchoredTo = null;

			// Checked because Hide runs from OnyxAwake, and the Panel getter returns null when
			// there's no UIPanel on the object.
			if (this.Panel != null)
			{
				this.Panel.alpha = 0;
			}
		}

		private void UpdateAdvancedMode(bool force)
		{
			bool advanced = GameInput.GetControl(MappedControl.ADVANCED_TOOLTIPS);
			// Only acts when forced or when the control differs from the cached mode, so the
			// content objects aren't toggled every frame. The subclass hook runs after the objects
			// are switched.
			if (advanced && (force || !this.IsAdvancedMode))
			{
				if (this.m_advancedContent)
				{
					this.m_advancedContent.SetActive(true);
				}

				if (this.m_basicContent)
				{
					this.m_basicContent.SetActive(false);
				}

				this.IsAdvancedMode = advanced;

				this.EnterAdvancedMode();
			}
			else if (!advanced && (force || this.IsAdvancedMode))
			{
				if (this.m_advancedContent)
				{
					this.m_advancedContent.SetActive(false);
				}

				if (this.m_basicContent)
				{
					this.m_basicContent.SetActive(true);
				}

				this.IsAdvancedMode = advanced;

				this.EnterBasicMode();
			}
		}

        protected virtual void EnterAdvancedMode()
        {
        }

        protected virtual void EnterBasicMode()
        {
        }

		public static void GlobalShowGeneric(Rect world, object content)
		{
			if (content == null)
			{
				return;
			}

			// Type tests run in order and the first match wins. Null content does nothing, and any
			// unlisted type throws NotImplementedException.
			if (content is AssistBreakdown)
			{
				UISkillAssistTooltip.GlobalShow(world, (AssistBreakdown)content);
			}
			else if (content is ShipCrewMember)
			{
				UIShipCrewMemberTooltip.Instance.SelectedObject = (ShipCrewMember)content;
				UIShipCrewMemberTooltip.Instance.Show(world);
			}
			else if (content is ShipDuelTurnKey)
			{
				UIShipTurnTooltip.Instance.SelectedObject = (ShipDuelTurnKey)content;
				UIShipTurnTooltip.Instance.Show(world);
			}
			else if (content is IAbilityTooltipContent)
			{
				UIAbilityTooltip.GlobalShow(world, (IAbilityTooltipContent)content);
			}
			else
			{
				throw new NotImplementedException("No tooltip implemented for type '" + content.GetType().Name + "'.");
			}
		}

		/// <summary>
		/// Same type dispatch as the Rect overload, but the tooltip anchors to a widget instead of
		/// a fixed rect.
		/// </summary>
		public static void GlobalShowGeneric(IUIWidget anchor, object content)
		{
			if (content == null)
			{
				return;
			}

			if (content is AssistBreakdown)
			{
				UISkillAssistTooltip.GlobalShow(anchor, (AssistBreakdown)content);
			}
			else if (content is ShipCrewMember)
			{
				UIShipCrewMemberTooltip.Instance.SelectedObject = (ShipCrewMember)content;
				UIShipCrewMemberTooltip.Instance.Show(anchor);
			}
			else if (content is ShipDuelTurnKey)
			{
				UIShipTurnTooltip.Instance.SelectedObject = (ShipDuelTurnKey)content;
				UIShipTurnTooltip.Instance.Show(anchor);
			}
			else if (content is IAbilityTooltipContent)
			{
				UIAbilityTooltip.GlobalShow(anchor, (IAbilityTooltipContent)content);
			}
			else
			{
				throw new NotImplementedException("No tooltip implemented for type '" + content.GetType().Name + "'.");
			}
		}

		public static void GlobalHide()
		{
			// Each singleton is checked before use, so tooltip types missing from the scene are
			// skipped.
			if (UIAbilityTooltipManager.Instance)
			{
				UIAbilityTooltipManager.Instance.HideAll();
			}
			if (UIActionBarTooltip.Instance)
			{
				UIActionBarTooltip.Instance.Hide();
			}
			if (UICombatLogTooltip.Instance)
			{
				UICombatLogTooltip.Instance.Hide();
			}
			if (UILockedDoorTooltip.Instance)
			{
				UILockedDoorTooltip.Instance.Hide();
			}
			if (UISkillAssistTooltip.Instance)
			{
				UISkillAssistTooltip.Instance.Hide();
			}
			if (UIShipCrewMemberTooltip.Instance)
			{
				UIShipCrewMemberTooltip.Instance.Hide();
			}
			if (UIShipEventInstanceTooltip.Instance)
			{
				UIShipEventInstanceTooltip.Instance.Hide();
			}
			if (UIShipTurnTooltip.Instance)
			{
				UIShipTurnTooltip.Instance.Hide();
			}
			if (UIWorldMapNPCTooltip.Instance)
			{
				UIWorldMapNPCTooltip.Instance.Hide();
			}
		}
	}
}
