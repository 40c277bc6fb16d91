/*
 * An arrow at the edge of the screen pointing towards an object that is off screen (a party
 * member, the player's ship...), drawn in the look of another object (visualsFrom) when given. It
 * hides while the object is on screen.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIOffscreenObjectPointer : OnyxBehavior
	{
		public UITexture IconTexture;
		[Tooltip("Distance kept from the screen's edge, in pixels.")]
		public float EdgeMargin = 32f;

		public UIOffscreenObjectManager.Style Style { get; private set; }
		public GameObject Target { get; private set; }
		public GameObject VisualsFrom { get; private set; }
		public bool IsOffscreen { get; private set; }

		public virtual void Set(UIOffscreenObjectManager.Style style, GameObject target, GameObject visualsFrom)
		{
			Style = style;
			Target = target;
			VisualsFrom = visualsFrom != null ? visualsFrom : target;
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			Camera world = Camera.main, ui = UICamera.mainCamera;
			if (Target == null || world == null || ui == null)
				return;
			Vector3 screen = world.WorldToScreenPoint(Target.transform.position);
			IsOffscreen = screen.z < 0f || screen.x < 0f || screen.y < 0f || screen.x > Screen.width || screen.y > Screen.height;
			foreach (Transform child in transform)
				child.gameObject.SetActive(IsOffscreen);
			if (!IsOffscreen)
				return;
			if (screen.z < 0f)
				screen = new Vector3(Screen.width - screen.x, Screen.height - screen.y, 0f);
			float x = Mathf.Clamp(screen.x, EdgeMargin, Screen.width - EdgeMargin);
			float y = Mathf.Clamp(screen.y, EdgeMargin, Screen.height - EdgeMargin);
			Vector3 p = ui.ScreenToWorldPoint(new Vector3(x, y, 0f));
			transform.position = new Vector3(p.x, p.y, transform.position.z);
			Vector2 dir = new Vector2(screen.x - Screen.width * 0.5f, screen.y - Screen.height * 0.5f);
			transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
		}
	}
}
