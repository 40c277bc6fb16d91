/*
 * Scrolls its content upwards at a steady speed (the credits); the player speeds it up or slows
 * it down with the scroll wheel, between the given steps. Each change raises OnSpeedChanged.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIScrollController : OnyxBehavior
	{
		[Tooltip("Pixels per second at normal speed.")]
		public float BaseSpeed = 40f;
		public float[] SpeedMultipliers = { 0.5f, 1f, 2f, 4f };
		public int SpeedIndex = 1;

		public event Action OnSpeedChanged;

		public float GetYSpeedMultiplier()
		{
			return SpeedMultipliers[Mathf.Clamp(SpeedIndex, 0, SpeedMultipliers.Length - 1)];
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			transform.localPosition += new Vector3(0f, BaseSpeed * GetYSpeedMultiplier() * Time.unscaledDeltaTime, 0f);
		}

		private void OnScroll(float delta)
		{
			int index = Mathf.Clamp(SpeedIndex + (delta > 0f ? 1 : delta < 0f ? -1 : 0), 0, SpeedMultipliers.Length - 1);
			if (index == SpeedIndex)
				return;
			SpeedIndex = index;
			if (OnSpeedChanged != null)
				OnSpeedChanged();
		}
	}
}
