/*
 * Rewinds the sibling UITweener to its start each time this object is enabled.
 */
using UnityEngine;
namespace Game.UI
{
	[RequireComponent ( typeof(UITweener) )]
	public class ResetTweenOnEnable : MonoBehaviour
	{
		void OnEnable()
		{
			GetComponent<UITweener>().ResetToStart();
		}
	}
}
