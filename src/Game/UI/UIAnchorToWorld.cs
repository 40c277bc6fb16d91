/*
 * Keeps a UI element over a point of the world: an object (Anchor) or a fixed position
 * (AnchorPosition), seen through the game camera and placed at that screen point by the UI camera,
 * moved by PixelOffset. It follows the point every frame, after the world has moved.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIAnchorToWorld : OnyxBehavior
	{
		public GameObject Anchor;
		public Vector2 PixelOffset;

		[SerializeField] private Vector3 m_anchorPosition;

		/// The followed point: the anchor object's position while there is one.
		public Vector3 AnchorPosition
		{
			get { return Anchor ? Anchor.transform.position : m_anchorPosition; }
			set { m_anchorPosition = value; Anchor = null; }
		}

		protected override void OnyxLateUpdate()
		{
			base.OnyxLateUpdate();
			Camera world = Camera.main;
			Camera ui = UICamera.mainCamera;
			if (world == null || ui == null)
				return;
			Vector3 screen = world.WorldToScreenPoint(AnchorPosition);
			screen.x += PixelOffset.x;
			screen.y += PixelOffset.y;
			Vector3 position = ui.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
			position.z = transform.position.z;
			transform.position = position;
		}
	}
}
