/*
 * Sets one color of the character from a swatch, and it counts as selected when the character
 * already has that exact color.
 */
using UnityEngine;

namespace Game.UI
{
	public class UICharacterCreationColorSetter : UICharacterCreationToggleSetter
	{
		public CharacterColorType PickerType;

		[SerializeField]
		private UISprite m_coloredWidget;

		private UIImageButtonRevised m_imageButtonRevised;

		private Color m_colorSelection = Color.white;

		public Color ColorSelection
		{
			get
			{
				return m_colorSelection;
			}
			// Setting the color also tints the swatch and updates its button's hover colors. The
			// button component is looked up once here, because it may be absent.
			set
			{
				m_colorSelection = value;
				m_coloredWidget.color = m_colorSelection;
				if (!m_imageButtonRevised)
				{
					m_imageButtonRevised = m_coloredWidget.GetComponent<UIImageButtonRevised>();
				}
				if ((bool)m_imageButtonRevised)
				{
					m_imageButtonRevised.NeutralColor = m_colorSelection;
					HSBColor hsbColor = new HSBColor(m_colorSelection);
					// The hover color raises brightness by 0.3, capped at 1. For example, a
					// brightness of 0.5 becomes 0.8, and 0.9 becomes 1.0.
					hsbColor.b = Mathf.Clamp01(hsbColor.b + 0.3f);
					m_imageButtonRevised.MousedColor = hsbColor.ToColor();
				}
			}
		}

		protected override bool GetIsSelected()
		{
			// The match uses exact Color equality, so only a swatch whose color is identical to
			// the stored one shows as selected.
			return m_character.GetColor(PickerType).Equals(ColorSelection);
		}

		public override void Set()
		{
			m_character.SetColor(PickerType, ColorSelection);
			// The new color is stored before the owner is told, so elements that refresh on the
			// Color signal read the updated value.
			Owner.SignalValueChanged(CharacterCreationValueType.Color);
		}

		public override void SignalValueChanged(CharacterCreationValueType type)
		{
			CharacterCreationValueType relevantTypes = CharacterCreationValueType.Subrace | CharacterCreationValueType.Color;
			// Subrace and color changes can both alter which swatch is selected, so only those
			// flags are passed to the base handling.
			if ((type & relevantTypes) != 0)
			{
				base.SignalValueChanged(type);
			}
		}
	}
}
