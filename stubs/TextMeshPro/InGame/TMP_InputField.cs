/*
 * Text plug-in input field: an editable text shown through its text component. Setting the text
 * raises onValueChanged; activating focuses it; submitting raises onSubmit, and leaving it raises
 * onEndEdit and onDeselect with the text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TMPro
{
	public class TMP_InputField : MonoBehaviour
	{
		/// A list of listeners called with the field's text.
		public class TextEvent
		{
			private readonly List<Action<string>> m_listeners = new List<Action<string>>();
			public void AddListener(Action<string> call) { m_listeners.Add(call); }
			public void RemoveListener(Action<string> call) { m_listeners.Remove(call); }
			public void Invoke(string value) { foreach (Action<string> call in m_listeners.ToArray()) call(value); }
		}

		public TMP_Text textComponent;
		public TextEvent onSubmit = new TextEvent();
		public TextEvent onValueChanged = new TextEvent();
		public TextEvent onEndEdit = new TextEvent();
		public TextEvent onDeselect = new TextEvent();

		[SerializeField] private string m_text = string.Empty;
		private bool m_focused;
		private bool m_wasCanceled;
		private int m_caret;

		public string text
		{
			get { return m_text; }
			set
			{
				value = value ?? string.Empty;
				if (m_text == value) return;
				m_text = value;
				m_caret = Mathf.Min(m_caret, m_text.Length);
				ForceLabelUpdate();
				onValueChanged.Invoke(m_text);
			}
		}

		public bool wasCanceled { get { return m_wasCanceled; } }

		public void ActivateInputField()
		{
			m_focused = true;
			m_wasCanceled = false;
		}

		public void DeactivateInputField()
		{
			if (!m_focused) return;
			m_focused = false;
			onEndEdit.Invoke(m_text);
			onDeselect.Invoke(m_text);
		}

		/// The player confirms the typed text.
		public void Submit()
		{
			onSubmit.Invoke(m_text);
			DeactivateInputField();
		}

		public void MoveTextEnd(bool shift) { m_caret = m_text.Length; }

		public void ForceLabelUpdate()
		{
			if (textComponent != null) textComponent.text = m_text;
		}
	}
}
