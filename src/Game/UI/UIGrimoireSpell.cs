/*
 * Shows one spell slot of a spellbook. Assigning a different SelectedObject fires
 * OnSelectedObjectChanged and then calls Reload. Reload sets the tooltip, icon and name, and
 * lights a frame when the hero picked by an ancestor selector already has the spell permanently.
 * When no spell is assigned, Reload hides the icon and the name and disables the button.
 */
using System;
using UnityEngine;
using Onyx;

namespace Game.UI
{
	public class UIGrimoireSpell : UIParentSelectorListener<Item>, ISelectAnObjectMutable<GameData.GenericAbilityGameData>
	{
		[SerializeField] public UISprite m_sprite;
		[SerializeField] public TMPro.TMP_Text m_label;
		[SerializeField] public GameObject m_alreadyHaveFrame;
		
		private GameData.GenericAbilityGameData m_selectedObject;
		public GameData.GenericAbilityGameData SelectedObject
		{
			get { return m_selectedObject; }
			set
			{
				// Assigning the same spell again returns early, so neither the event nor Reload
				// runs.
				if (m_selectedObject != value)
				{
					m_selectedObject = value;
					OnSelectedObjectChanged.Trigger();

					Reload();
				}
			}
		}

		OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
		public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

		UIMultiSpriteImageButton m_button;

		ISelectAnObject<CharacterStats> m_parentSelector;
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			
			// This lookup runs once. If no ancestor offers a CharacterStats selector, it stays
			// null and the known frame never lights.
			m_parentSelector = UIWindowManager.FindParentISelectAnObject<CharacterStats>(transform);

			Reload();
		}

		private void Reload()
		{
			// This runs before the null check, so an empty slot also passes its null spell as
			// tooltip content.
			ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(m_sprite.gameObject).SetTooltipContent(SelectedObject);

			// The button is fetched on every call, so Reload finds it whether it is reached from
			// OnyxAwake or from the setter.
			m_button = GetComponent<UIMultiSpriteImageButton>();
			
			if (m_selectedObject != null)
			{
				// We have a valid spell, so unpause the sprite button
				m_button.SetEnabled(true);

				// Determine if this spell is already known by the Adventurer
				// Turn on a frame around the sprite if it is known
                bool isAlreadyKnown = (m_parentSelector != null && m_parentSelector.SelectedObject != null && m_parentSelector.SelectedObject.AbilityList.HasAbilityPermanently(SelectedObject));
				m_alreadyHaveFrame.SetActive(isAlreadyKnown);
				
				SelectedObject.GetSpriteIcon().CopyDataToSprite(m_sprite);
				m_sprite.alpha = 1f;

				m_label.text = m_selectedObject.GetDisplayName();
			}
			else
			{
				// We don't have a valid spell, so pause the sprite button
				m_button.SetEnabled(false);
				
				m_alreadyHaveFrame.SetActive(false);

				// An alpha of 0 hides the icon while its object stays active. The filled branch
				// restores it to 1.
				m_sprite.alpha = 0f;

				m_label.text = String.Empty;
			}
		}
	}
}
