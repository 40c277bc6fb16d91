/*
 * Builds the row of color swatches for one color type whenever the subrace changes. For each color
 * in the list that fits the current subrace and this picker's type, it activates one setter clone
 * on the populator and hands it that type and color. If the subrace does not use this color type,
 * no swatches are added and the optional label is hidden.
 */
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(UIPopulator))]
	public class UICharacterCreationColorPopulator : UICharacterCreationElement
	{
		public CharacterColorType PickerType;
		public UIPopulator Populator;

		[SerializeField]
		private GameObject m_label;

		private bool m_initialized;

		public override void SignalValueChanged(CharacterCreationValueType type)
		{
			// Only the subrace flag matters here: other value types are ignored, and the base
			// handling runs only when the subrace changes.
			if ((type & CharacterCreationValueType.Subrace) != 0)
			{
				base.SignalValueChanged(type);
				// Both branches refresh the list, so every subrace change rebuilds it; the Major
				// and Minor types also set m_initialized on their first pass.
				if (PickerType == CharacterColorType.Major || PickerType == CharacterColorType.Minor)
				{
					if (!m_initialized)
					{
						RefreshColorList();
						m_initialized = true;
						return;
					}
				}
				RefreshColorList();
			}
		}

		private void RefreshColorList()
		{
			Populator.Populate(0);
			bool usesColorType = GameData.NPCAppearanceOptionsGameData.Instance.GetSubraceAppearanceData(m_character.Subrace).UsesColorType(PickerType);
			// The label follows usesColorType alone, so it stays visible even when no color list
			// exists for the subrace.
			if (usesColorType)
			{
				ColorList colorList = ColorListManager.GetColorList(PickerType, m_character.Subrace);
				if (colorList != null)
				{
					foreach (Color color in colorList)
					{
						UICharacterCreationColorSetter colorSetter = Populator.ActivateClone<UICharacterCreationColorSetter>();
						// A clone without a color setter gets a logged error and is left
						// unconfigured, and the loop moves on to the next color.
						if ((bool)colorSetter)
						{
							colorSetter.PickerType = PickerType;
							colorSetter.ColorSelection = color;
						}
						else
						{
							Debug.LogError("Error: RootPopulatedObject on populator '" + Populator.name + "' has no UICharacterCreationColorSetter component!", Populator);
						}
					}
				}
			}
			if (m_label != null)
			{
				m_label.gameObject.SetActive(usesColorType);
			}
		}
	}
}
