/*
 * Reacts to character-creation change signals. It ignores any signal without the Ability flag and,
 * for ability signals, lazily caches the TextMeshPro on the same object before switching on Point.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterCreationAbilityPointGetter : UICharacterCreationElement
	{
		public enum PointType
		{
			Ability,
		}

		private TextMeshPro m_Label;

		public PointType Point;

		public override void SignalValueChanged(CharacterCreationValueType type)
		{
			base.SignalValueChanged(type);

			if ((type & CharacterCreationValueType.Ability) == 0)
			{
				return;
			}

			if (!m_Label)
			{
				m_Label = GetComponent<TextMeshPro>();
			}

			switch (Point)
			{
				case PointType.Ability:
				{
					break;
				}
			}
		}
	}
}
