/*
 * Tween contract: apply progress, report duration and time-scale use, and validate the target.
 */
using Game.UI;
namespace TMPro
{
	internal interface ITweenValue
	{
		void TweenValue(float floatPercentage);

		bool ignoreTimeScale { get; }

		float duration { get; }

		bool ValidTarget();
	}
}
