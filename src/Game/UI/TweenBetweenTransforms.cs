/*
 * Moves this object between the local positions of two transforms; factor 0.5 puts it at their
 * midpoint, and unchanged values are not reassigned.
 */
using UnityEngine;

namespace Game.UI
{
	public class TweenBetweenTransforms : UITweener
	{
		public Transform from;
		public Transform to;

		protected override void OnUpdate(float factor, bool isFinished)
		{
			var val = from.transform.localPosition * (1.0f - factor) + to.transform.localPosition * factor;
			if (val != transform.localPosition)
				transform.localPosition = val;
		}
	}
}
