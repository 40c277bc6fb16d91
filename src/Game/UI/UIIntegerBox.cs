/*
 * A box for typing a whole number between Min and Max: typed text is read when submitted, clamped
 * into the range and shown back; each change is raised through OnValueChanged. A disabled box
 * ignores input.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIIntegerBox : OnyxBehavior
	{
		public UIInput Input;
		public OnyxInt Min = 0;
		public OnyxInt Max = 999;

		public readonly OnyxEvent<UIIntegerBox, OnyxInt> OnValueChanged = new OnyxEvent<UIIntegerBox, OnyxInt>();

		private OnyxInt m_value;
		private bool m_enabled = true;

		public OnyxInt Value
		{
			get { return m_value; }
			set
			{
				OnyxInt clamped = Mathf.Clamp(value, Min, Max);
				bool changed = clamped != m_value;
				m_value = clamped;
				if (Input)
					Input.text = ((int)clamped).ToString();
				if (changed)
					OnValueChanged.Trigger(this, clamped);
			}
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			if (Input)
				Input.onSubmit += Submit;
		}

		/// Sets the range and the value without raising OnValueChanged.
		public void Set(OnyxInt value, OnyxInt min, OnyxInt max)
		{
			Min = min;
			Max = max;
			m_value = Mathf.Clamp(value, min, max);
			if (Input)
				Input.text = ((int)m_value).ToString();
		}

		public void SetEnabled(bool state)
		{
			m_enabled = state;
			if (Input)
				Input.enabled = state;
		}

		/// The player typed a number.
		public void Submit(string text)
		{
			int typed;
			if (m_enabled && int.TryParse(text, out typed))
				Value = typed;
			else if (Input)
				Input.text = ((int)m_value).ToString();
		}
	}
}
