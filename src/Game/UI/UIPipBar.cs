/*
 * Shows progress as a row of pips. Progress is a 0-1 value and decides how many pips are active.
 * The last active pip gets a partial fill for the remainder. SetPipQuantity rebuilds the pips and
 * can resize them so that the row, with padding, spans m_stretchToWidth.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Onyx;

namespace Game.UI
{
	/// <summary>
	/// Populates a bunch of UIPipBarPip widgets, with the option to gradually fill one of them.
	/// </summary>
	public class UIPipBar : UIPopulator
	{
		/// <summary>
		/// [0-1] how full the bar is to be.
		/// </summary>
		public float Progress
		{
			get { return m_progress; }
			set
			{
				m_progress = Mathf.Clamp01(value);
				UpdateActivePips();
			}
		}

		/// <summary>
		/// The number of pips that will appear active based on the progress.
		/// </summary>
		public int ActivePips
		{
			get
			{
				// Rounds up so a partly filled pip counts as active. Example: progress 0.55 with 4
				// pips gives 2.2, which becomes 3.
				return Mathf.CeilToInt(m_progress * ActiveChildCount);
			}
			set
			{
				// Example: setting 3 with 4 pips stores progress 0.75.
				m_progress = Mathf.Clamp01(((float)value) / ActiveChildCount);
				UpdateActivePips();
			}
		}

		[Tooltip("If set, the pips will be stretched so the entire with of the bar is this many pixels.")]
		[SerializeField]
		private float m_stretchToWidth;
		
		[Tooltip("The number of pips on the bar.")]
		[SerializeField]
		private int m_startingPipQuantity;

		private float m_progress;
		private bool m_hasQuantity;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			// Skips the serialized count if SetPipQuantity already ran before Awake.
			if (!m_hasQuantity)
			{
				SetPipQuantity(m_startingPipQuantity);
			}
		}

		public void SetPipQuantity(int quantity)
		{
			m_hasQuantity = true;
			Populate(quantity);
			UpdateActivePips();

			// If we want to perform some adjustments here...
			if (m_stretchToWidth != 0)
			{
				// Find the distance between each bar.
				// Assumes vertical alignment.
				UITable table = GetComponent<UITable>();
				// Reads padding.x from a UITable on this object and uses 0 when there is none.
				float verticalPadding = !table ? 0 : table.padding.x;
				// Subtract the padding between the bars, then divide the remaining space by the # of bars to find this new width.
				float finalLength = (m_stretchToWidth - (quantity - 1) * verticalPadding) / quantity;

				// Resize each pip.
				for (int i = 0; i < ActiveChildCount; i++)
				{
					UIPipBarPip pip = m_clones[i].GetComponent<UIPipBarPip>();
					// Width is applied through localScale.x, and y and z are kept.
					pip.transform.localScale = new Vector3(finalLength, pip.transform.localScale.y, pip.transform.localScale.z);
				}
			}
		}

		private void UpdateActivePips()
		{
			int activatedPips = ActivePips;
			for (int i = 0; i < ActiveChildCount; i++)
			{
				UIPipBarPip pip = m_clones[i].GetComponent<UIPipBarPip>();
				pip.IsActive = (i < activatedPips);

				if (i == activatedPips - 1)
				{
					// Fractional part of the filled amount, with exact multiples giving 1.
					// Example: 0.55 with 4 pips gives 2.2 - 3 + 1 = 0.2 for pip 2, and 0.5 with 4
					// pips gives 2 - 2 + 1 = 1.
					float subProgress = m_progress * ActiveChildCount - Mathf.Ceil(m_progress * ActiveChildCount) + 1;
					pip.SubProgress = subProgress;
				}
				else
				{
					// Pips before the last active one are full and pips after it are empty.
					pip.SubProgress = pip.IsActive ? 1 : 0;
				}
			}
		}

		public void SetPipActiveColor(Color color)
		{
			foreach (var clone in m_clones)
			{
				UIPipBarPip pip = clone.GetComponent<UIPipBarPip>();
				pip.SetActiveColor(color);
			}
			{
				// RootPopulatedObject is recolored as well as the entries in m_clones.
				UIPipBarPip pip = RootPopulatedObject.GetComponent<UIPipBarPip>();
				pip.SetActiveColor(color);
			}
		}
	}
}
