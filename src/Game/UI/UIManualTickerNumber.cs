/*
 * A ticker whose target is pushed in through SetCurrentValue; the base class tweens toward it, and
 * the shown number is formatted with a qualifier and then placed into a format string.
 */
using UnityEngine;
using Onyx;
using TMPro;

namespace Game.UI
{
	public class UIManualTickerNumber : UITickerNumber
	{
		public override float CurrentValue { get { return m_currentValue; } }

		private float m_currentValue = 0f;
		private string m_formatString = "{0}";
		private string m_formatQualfier = "#0"; 

		public void SetFormatString( string format, string qualifier )
		{
			m_formatString = format;
			m_formatQualfier = qualifier;

			// The label is fetched here when needed, since SetFormatString may be called before
			// OnyxAwake has run.
			if ( m_label == null )
			{
				m_label = GetComponent<TextMeshPro>();
			}

			UpdateText();
		}

		public void SetCurrentValue( float value )
		{
			m_currentValue = value;
		}

		protected override void UpdateText()
		{
			m_label.text = StringUtility.Format( m_formatString, FloatUtils.ToStringObfuscate( DisplayedValue, m_formatQualfier ) );
		}
	}
}
