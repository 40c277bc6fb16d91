/*
 * A timer whose end can be decided by a list of status effects instead of by its own duration.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Game.AI
{
	public class StatusEffectInstanceParams : TimerParams
	{
		public List<StatusEffectInstance> StatusEffects = new List<StatusEffectInstance>();

		public StatusEffectInstanceParams()
			: base()
		{
		}

		public string GetEffectName()
		{
			if(StatusEffects.Count > 0) {
				return StatusEffects[0].GetName();
			}

			return string.Empty;
		}

		public override void Reset()
		{
			base.Reset();

			StatusEffects.Clear();
		}

		public void AddStatusEffect(StatusEffectInstance statusEffect)
		{
			StatusEffects.Add(statusEffect);
		}

		/// <summary>
		/// Returns the longest of Duration and every effect's TotalDuration; for example, Duration
		/// 2 with effects of 3 and 5 gives 5.
		/// </summary>
		public override float GetDuration()
		{
			float duration = Duration;

			for(int i = 0; i < StatusEffects.Count; ++i) {
				duration = Mathf.Max(duration, StatusEffects[i].TotalDuration);
			}

			return duration;
		}

		/// <summary>
		/// When effects are listed, the scan runs from the end and removes expired effects until it
		/// meets one still applied, which returns false. A list emptied this way returns true, and
		/// with no effects the plain timer decides.
		/// </summary>
		public override bool IsTime()
		{
			if(StatusEffects.Count > 0) {
				for(int i = StatusEffects.Count - 1; i >= 0; --i) {
					if(StatusEffects[i].IsApplied) {
						return false;
					}

					StatusEffects.RemoveAt(i);
				}

				return true;
			}

			return base.IsTime();
		}

		public override string GetDebugText()
		{
			return "StatusEffect Timed\nTimer - " + Timer;
		}
	}
}
