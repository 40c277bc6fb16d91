/*
 * Tells whether a parallax layer should show: only when the mirrored object exists and its
 * activeSelf equals m_enableIfActive.
 */
using UnityEngine;

public class UIParallaxStateMirror : MonoBehaviour
{
	[SerializeField]
	private GameObject m_objectToMirror;

	[SerializeField]
	private bool m_enableIfActive = true;

	public bool ShouldShow()
	{
		if (m_objectToMirror != null && m_objectToMirror.activeSelf == m_enableIfActive)
		{
			return true;
		}
		return false;
	}
}
