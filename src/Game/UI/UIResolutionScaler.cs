/*
 * Scales its object so the UI keeps its designed size at any screen resolution: the scale is the
 * screen's size over the size the UI was laid out for.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIResolutionScaler : OnyxBehavior
	{
		public Vector2 DesignResolution = new Vector2(1920f, 1080f);

		public float GetScaleX()
		{
			return Screen.width / DesignResolution.x;
		}

		public float GetScaleY()
		{
			return Screen.height / DesignResolution.y;
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			transform.localScale = new Vector3(GetScaleX(), GetScaleY(), 1f);
		}
	}
}
