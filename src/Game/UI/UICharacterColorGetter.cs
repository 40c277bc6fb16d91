/*
 * Tints an NGUI widget with one color slot, PickerType, of the character chosen by a parent
 * selector. That character is either one being created or an existing NPC's appearance. Clicking
 * the widget, unless ReadOnly is set, opens the shared color picker for that character and
 * subscribes to the picker's color and hide events. Hiding the picker removes both subscriptions.
 * Picked colors for this slot are written back to the character, the widget keeps its own alpha,
 * and the active paperdoll reloads its tints.
 */
using Game;
using Onyx;
using System.Collections;
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Colors the attached Widget using the specified color from the selected character. Clicking it opens a picker.")]
	[RequireComponent(typeof(UIWidget))]
	public class UICharacterColorGetter : UIParentCharacterSelectorListener
	{
		public CharacterColorType PickerType;

		public bool ReadOnly;

		private UIWidget m_widget;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_widget = GetComponent<UIWidget>();
		}

		private void OnClick()
		{
			if (!ReadOnly)
			{
				// The creation selector is checked first, so a character being created wins over
				// an instance.
				if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
				{
					UISingletonHudWindow<UICharacterColorPickerManager>.Instance.OnWindowHidden += OnPickerHide;
					UISingletonHudWindow<UICharacterColorPickerManager>.Instance.OnColorChanged.Subscribe(OnColorChanged);
					UISingletonHudWindow<UICharacterColorPickerManager>.Instance.ShowWindow(ParentCreationSelector.SelectedObject);
				}
				else if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
				{
					UISingletonHudWindow<UICharacterColorPickerManager>.Instance.OnWindowHidden += OnPickerHide;
					UISingletonHudWindow<UICharacterColorPickerManager>.Instance.OnColorChanged.Subscribe(OnColorChanged);
					UISingletonHudWindow<UICharacterColorPickerManager>.Instance.ShowWindow(ParentInstanceSelector.SelectedObject);
				}
			}
		}

		/// <summary>
		/// The picker raises changes for every color slot, so only changes for PickerType are
		/// applied here.
		/// </summary>
		private void OnColorChanged(CharacterColorType picker, Color color)
		{
			if (ReadOnly || picker != PickerType)
			{
				return;
			}
			if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
			{
				ParentCreationSelector.SelectedObject.SetColor(picker, color);
			}
			else if (ParentInstanceSelector != null)
			{
				NPCAppearance appearance = ComponentUtils.GetComponent<NPCAppearance>(ParentInstanceSelector.SelectedObject);
				if (appearance != null)
				{
					appearance.SetColor(picker, color);
					// ApplyTints is an iterator, and this loop steps it to the end, which runs all
					// of its steps within this call.
					IEnumerator enumerator = appearance.ApplyTints();
					while (enumerator.MoveNext())
					{
					}
				}
			}
			// Only the RGB comes from the picker; the widget's current alpha is copied over first,
			// so any transparency set on the widget is kept.
			color.a = m_widget.color.a;
			m_widget.color = color;
			Paperdoll.ActivePaperdollCharacter.ReloadTints();
		}

		private void OnPickerHide(UIHudWindow sender)
		{
			// The event passes the base window type, so it is cast back. This undoes both
			// subscriptions made in OnClick, so later picks no longer reach this widget.
			UICharacterColorPickerManager uICharacterColorPickerManager = (UICharacterColorPickerManager)sender;
			uICharacterColorPickerManager.OnWindowHidden -= OnPickerHide;
			uICharacterColorPickerManager.OnColorChanged.Unsubscribe(OnColorChanged);
		}

		/// <summary>
		/// Here the instance selector is checked before the creation selector, the reverse of
		/// OnClick. An NPC with no NPCAppearance shows white at the widget's alpha, and no
		/// character at all sets opaque white.
		/// </summary>
		protected override void ReloadCharacter()
		{
			base.ReloadCharacter();
			if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
			{
				NPCAppearance appearance = ParentInstanceSelector.SelectedObject.GetComponent<NPCAppearance>();
				Color characterColor = ((!(appearance != null)) ? Color.white : appearance.GetColor(PickerType));
				Color widgetColor = m_widget.color;
				characterColor.a = widgetColor.a;
				m_widget.color = characterColor;
			}
			else if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
			{
				Color creationColor = ParentCreationSelector.SelectedObject.GetColor(PickerType);
				creationColor.a = m_widget.color.a;
				m_widget.color = creationColor;
			}
			else
			{
				m_widget.color = Color.white;
			}
		}
	}
}
