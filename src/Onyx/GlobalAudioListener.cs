/*
 * Sends this object's transform to the Wwise engine as the position and orientation of the
 * listener numbered ListenerID. It runs every frame but only calls the engine when position,
 * forward or up has changed.
 */
using UnityEngine;

namespace Onyx
{
	// ===============================================================================
	// Global Audio Listener
	// ===============================================================================
	public class GlobalAudioListener : MonoBehaviour
	{
		// ===============================================================================
		// Public Data Members
		// ===============================================================================
		public int ListenerID = 0;
		
		// ===============================================================================
		// Unity Events
		// ===============================================================================
		void Update()
		{
			UpdateTransform();
		}
		
		// ===============================================================================
		// Exposed Methods
		// ===============================================================================
		public void UpdateTransform()
		{
			// The cache starts as zero vectors, and a transform's forward is always unit length,
			// so the first call always sends.
			if (m_position == this.transform.position && m_front == this.transform.forward && m_top == this.transform.up)
			{
				return;
			}
			
			// Cached before sending, so later frames compare against the last transform sent.
			m_position = this.transform.position;
			m_front = this.transform.forward;
			m_top = this.transform.up;
			
			Vector3 forward = this.transform.forward;
			// Arguments go forward, then up, then position. ListenerID is cast to uint, so a
			// negative value wraps to a large number.
			AkSoundEngine.SetListenerPosition(
				forward.x, this.transform.forward.y, this.transform.forward.z,
				this.transform.up.x, this.transform.up.y, this.transform.up.z,
				this.transform.position.x, this.transform.position.y, this.transform.position.z,
				(uint)ListenerID);
		}
		
		// ===============================================================================
		// Privdate Data Members
		// ===============================================================================
		Vector3 m_position;
		Vector3 m_top;
		Vector3 m_front;
	}
}
