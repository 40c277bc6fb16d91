/*
 * One key with its modifiers (Shift, Ctrl, Alt), as bound to a control. Written as text like
 * "Ctrl+Shift+K": ToString gives that form and the constructor reads it back; ParseNatural also
 * accepts what a player types ("ctrl k", "shift-f5"), in any case.
 */
using System;
using UnityEngine;

namespace Game
{
	[Serializable]
	public struct KeyControl : IEquatable<KeyControl>
	{
		public KeyCode KeyCode;
		public bool Shift;
		public bool Ctrl;
		public bool Alt;

		public KeyControl(KeyCode keyCode, bool shift = false, bool ctrl = false, bool alt = false)
		{
			KeyCode = keyCode;
			Shift = shift;
			Ctrl = ctrl;
			Alt = alt;
		}

		public KeyControl(string text) : this(KeyCode.None)
		{
			this = ParseNatural(text);
		}

		public static KeyControl ParseNatural(string text)
		{
			var control = new KeyControl(KeyCode.None);
			if (string.IsNullOrEmpty(text)) return control;
			foreach (string part in text.Split(new[] { '+', '-', ' ' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string word = part.Trim();
				if (word.Equals("shift", StringComparison.OrdinalIgnoreCase)) control.Shift = true;
				else if (word.Equals("ctrl", StringComparison.OrdinalIgnoreCase) || word.Equals("control", StringComparison.OrdinalIgnoreCase)) control.Ctrl = true;
				else if (word.Equals("alt", StringComparison.OrdinalIgnoreCase)) control.Alt = true;
				else
				{
					KeyCode code;
					if (word.Length == 1 && char.IsDigit(word[0])) word = "Alpha" + word;
					if (Enum.TryParse(word, true, out code)) control.KeyCode = code;
				}
			}
			return control;
		}

		public bool IsEmpty { get { return KeyCode == KeyCode.None; } }

		/// <summary>True while the key and exactly these modifiers are held.</summary>
		public bool ModifiersHeld()
		{
			return Shift == GameInput.GetShiftkey() && Ctrl == GameInput.GetControlkey() && Alt == (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt));
		}

		public bool Equals(KeyControl other)
		{
			return KeyCode == other.KeyCode && Shift == other.Shift && Ctrl == other.Ctrl && Alt == other.Alt;
		}

		public override bool Equals(object obj) { return obj is KeyControl && Equals((KeyControl)obj); }

		public override int GetHashCode() { return ((int)KeyCode << 3) | (Shift ? 1 : 0) | (Ctrl ? 2 : 0) | (Alt ? 4 : 0); }

		/// <summary>The text that the constructor reads back.</summary>
		public string GetSerialString() { return ToString(); }

		public override string ToString()
		{
			return (Ctrl ? "Ctrl+" : string.Empty) + (Shift ? "Shift+" : string.Empty) + (Alt ? "Alt+" : string.Empty) + KeyCode;
		}
	}
}
