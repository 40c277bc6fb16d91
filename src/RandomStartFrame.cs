/*
 * Each time the object is enabled, restarts its Animator's current base-layer state at a
 * normalized time taken from OEIRandom; without an Animator it does nothing.
 */
using UnityEngine;

public class RandomStartFrame : MonoBehaviour
{
	void OnEnable()
	{
		Animator animator = GetComponent<Animator>();
		if(animator == null)
		{
			return;
		}
		var info = animator.GetCurrentAnimatorStateInfo(0);
		animator.Play(info.fullPathHash, 0, OEIRandom.FloatValueInclusive());
	}
}
