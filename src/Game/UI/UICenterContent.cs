/*
 * Each frame, in edit mode too, shifts this transform by the negated centre of its child widgets'
 * bounds on the chosen axes. At unit scale, this centres the content on the parent origin.
 */
using UnityEngine;

namespace Game.UI
{
	[ExecuteInEditMode]
	public class UICenterContent : MonoBehaviour
	{
		public bool CenterX = true;
		public bool CenterY = true;

		private void Update()
		{
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
			transform.localPosition = new Vector3(
				CenterX ? -bounds.center.x : transform.localPosition.x,
				CenterY ? -bounds.center.y : transform.localPosition.y,
				transform.localPosition.z);
		}
	}
}
