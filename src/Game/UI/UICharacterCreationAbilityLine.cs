/*
 * Shows one unlockable ability as a list row. Assigning SelectedObject pushes the ability into
 * whichever of the optional icon, label, setter and tooltip trigger are bound, renames the game
 * object and then fires the change event. The row exposes the same selection and IMonoBehaviour
 * interfaces as the ability setter.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterCreationAbilityLine : OnyxBehavior, ISelectAnObjectMutable<UnlockableAbility>, ISelectAnObject<UnlockableAbility>, IMonoBehaviour
	{
		UnlockableAbility m_selectedAbility = default(UnlockableAbility);

		// Optional UI to bind to
		[SerializeField]
		UISprite m_abilityIcon = default(UISprite);
		[SerializeField]
		TextMeshPro m_label = default(TextMeshPro);
		[SerializeField]
		UICharacterCreationAbilitySetter m_setter = default(UICharacterCreationAbilitySetter);
		[SerializeField]
		UITooltipContentTrigger m_tooltipTrigger = default(UITooltipContentTrigger);

		private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		public OnyxEvent OnSelectedObjectChanged
		{
			get
			{
				return m_onSelectedObjectChanged;
			}
		}

		public UnlockableAbility SelectedObject
		{
			get
			{
				return m_selectedAbility;
			}
			set
			{
				// Null assignments are ignored entirely: the previous ability, display and object
				// name stay, and no event fires.
				if (value != null)
				{
					m_selectedAbility = value;

					// Each binding is optional, and Unity's bool conversion skips references that
					// are unassigned or destroyed.
					if (m_abilityIcon)
					{
						UnlockableAbility selectedAbility = m_selectedAbility;
						selectedAbility.GetSpriteIcon().CopyDataToSprite(m_abilityIcon);
					}

					if (m_label)
					{
						TextMeshPro label = m_label;
						UnlockableAbility selectedAbility2 = m_selectedAbility;
						label.text = selectedAbility2.GetName();
					}

					if (m_setter)
					{
						// Forwarding to the setter makes it reload its own tooltip content for the
						// same ability.
						m_setter.SelectedObject = SelectedObject;
					}

					if (m_tooltipTrigger)
					{
						m_tooltipTrigger.SetTooltipContent(m_selectedAbility);
					}

					// For example, an ability whose GetName returns "Slam" gives an object named
					// "Ability: Slam".
					this.name = "Ability: " + m_selectedAbility.GetName();

					// Fires only after all bound UI has been updated, so listeners read the final
					// state.
					OnSelectedObjectChanged.Trigger();
				}
			}
		}

		/// <summary>
		/// These explicit interface members forward to the component's own Unity properties.
		/// </summary>
		bool IMonoBehaviour.enabled
		{
			get { return this.enabled; }
			set { this.enabled = value; }
		}

		string IMonoBehaviour.name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		GameObject IMonoBehaviour.gameObject
		{
			get { return this.gameObject; }
		}

		Transform IMonoBehaviour.transform
		{
			get { return this.transform; }
		}
	}
}
