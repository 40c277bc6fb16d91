/*
 * Shows how much of one class's accrued resource the selected character has. It polls every frame
 * but rewrites the text only when the value changes. SetCharacterClass chooses the class, sets the
 * background sprite from it and refreshes the label. OnTooltip shows the amount against the
 * maximum.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterAccruedPowerSourceQuantityLabel : UIParentSelectorListener<CharacterStats>
	{
		public TextMeshPro Label;

		public UISprite Background;

		[SerializeField]
		private CharacterClassGameDataReference m_characterClass = new CharacterClassGameDataReference();

		/// <summary>
		/// Starting at -1 makes the first update always write the text, because the amount is 0
		/// when nothing is selected.
		/// </summary>
		private OnyxInt m_lastResourceValue = (OnyxInt)(-1);

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			if (Label == null)
			{
				// Falls back to a TextMeshPro on the same object when none is assigned.
				Label = GetComponent<TextMeshPro>();
			}
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			UpdateQuantityLabel();
		}

		private void OnTooltip(bool over)
		{
			if (over)
			{
				CharacterClassGameData data = m_characterClass.Data;
				// For an amount of 3 and a maximum of 5, "3/5" is inserted into GuiStringTable
				// string 1731 after the resource name.
				string message = data.GetAccruedResourceName() + GuiStringTable.Format(1731, GetResourceAmount().ToStringObfuscate() + "/" + GetResourceMax().ToStringObfuscate());
				UIActionBarTooltip.GlobalShow(Background, message);
			}
			else
			{
				UIBaseTooltip.GlobalHide();
			}
		}

		public void SetCharacterClass(CharacterClassGameData characterClass)
		{
			m_characterClass.Assign(characterClass);
			if (Background != null)
			{
				Background.spriteName = GetAccruedResourceSpriteName(m_characterClass.Data);
			}
			UpdateQuantityLabel();
		}

		private static string GetAccruedResourceSpriteName(CharacterClassGameData resourceClass)
		{
			// Builds the name from the class's DebugName; for example, a DebugName of "Wizard"
			// gives "actionbar_resourcetab_Wizard".
			return "actionbar_resourcetab_" + resourceClass.DebugName;
		}

		protected override void NotifySelectionChanged(CharacterStats selection)
		{
			base.NotifySelectionChanged(selection);
			UpdateQuantityLabel();
		}

		private void UpdateQuantityLabel()
		{
			OnyxInt resourceAmount = GetResourceAmount();
			if (m_lastResourceValue != resourceAmount)
			{
				m_lastResourceValue = resourceAmount;
				Label.text = resourceAmount.ToStringObfuscate();
			}
		}

		private OnyxInt GetResourceAmount()
		{
			if (ParentSelector.SelectedObject != null)
			{
				return ParentSelector.SelectedObject.GetAccruedResource(m_characterClass.Data);
			}
			return (OnyxInt)0;
		}

		private OnyxInt GetResourceMax()
		{
			if (ParentSelector.SelectedObject != null)
			{
				AccruedResourceTrait accruedResourceTrait = ParentSelector.SelectedObject.GetAccruedResourceTrait(m_characterClass.Data);
				// Gives 0 both when nothing is selected and when the character has no trait for
				// this class.
				return (accruedResourceTrait != null) ? accruedResourceTrait.GetResourceMax() : (OnyxInt)0;
			}
			return (OnyxInt)0;
		}
	}
}
