/*
 * Text plug-in component for text in the world or in the game's UI: a TMP_Text laid out in the
 * width of its TextContainer (lineWidth), telling listeners of each new text.
 */
using System;
using Game.UI;
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : TMP_Text, IUIText
	{
		public event Action<string> OnChanged;

		public override string text
		{
			get { return base.text; }
			set
			{
				string old = base.text;
				base.text = value;
				if (old != base.text) OnChanged?.Invoke(base.text);
			}
		}

		public TextContainer textContainer
		{
			get
			{
				TextContainer c = GetComponent<TextContainer>();
				return c != null ? c : gameObject.AddComponent<TextContainer>();
			}
		}

		public int lineWidth
		{
			get { return (int)textContainer.width; }
			set
			{
				textContainer.width = value;
				IUILayoutExtender.SetDirty(this, 0, DependencyTypeFlags.Size);
			}
		}

		public Vector2 GetSize() { return bounds.size; }
	}
}
