/*
 * One row of an inspect window's effects: the names of the targets (or conditions) it applies to
 * and the text of the effects. GetEffectsString joins a list of effects into that text.
 */
using System.Collections.Generic;
using System.Text;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIItemInspectStringEffect : OnyxBehavior
	{
		public TMP_Text NameLabel;
		public TMP_Text TextLabel;

		private readonly List<string> m_names = new List<string>();

		public void SetName(string name)
		{
			m_names.Clear();
			AddName(name);
		}

		public void AddName(string name)
		{
			m_names.Add(name);
			if (NameLabel)
				NameLabel.text = string.Join(GuiStringTable.Comma(), m_names);
		}

		public void SetText(string text)
		{
			if (TextLabel)
				TextLabel.text = text;
		}

		/// Each effect's text in its own format, separated by commas.
		public static string GetEffectsString(CharacterStats character, AttackBase attack, List<StringEffect> effects, StatusEffectContext context)
		{
			StringBuilder text = new StringBuilder();
			foreach (StringEffect effect in effects)
			{
				if (string.IsNullOrEmpty(effect.Effect))
					continue;
				if (text.Length > 0)
					text.Append(GuiStringTable.Comma());
				text.Append(string.Format(string.IsNullOrEmpty(effect.EffectPostFormat) ? "{0}" : effect.EffectPostFormat, effect.Effect));
			}
			return text.ToString();
		}
	}
}
