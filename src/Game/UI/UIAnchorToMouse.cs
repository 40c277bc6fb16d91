/*
 * Each frame, moves this object to the mouse pointer converted through the NGUI camera. It keeps
 * its own z and writes only when the position differs.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIAnchorToMouse : MonoBehaviour
	{
		public void Update()
		{
			if(InGameUIManager.NGUICamera != null)
			{
				Vector3 mousePos = InGameUIManager.NGUICamera.ScreenToWorldPoint(GameInput.MousePosition);
				var newPos = new Vector3(mousePos.x, mousePos.y, transform.position.z);
				if(transform.position != newPos)
				{
					transform.position = newPos;
				}
			}
		}
	}
}
