/*
 * Describes a rectangular region, from a serialized Bounds, that anchors and stretches can target.
 * It marks itself dirty on enable, on validation and in SetBounds. In late update it compares its
 * local scale and position in x and y with the last values seen, and raises Size or Position for
 * whichever changed.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Defines a region in the UI. Can be used as a target for anchors and stretches.")]
	public class UIContainer : UILayoutComponent, IUIContainer
	{
		public override DependencyTypeFlags IListenFor
		{
			get
			{
				return UILayoutData.DependencySizeAndPosition;
			}
		}

		public override bool IsLayout
		{
			get { return false; }
		}

		/// <summary>
		/// Position is not recorded on enable, so a container away from the origin reports a
		/// position change on its first late update.
		/// </summary>
		private Vector3 m_oldLocalPosition;
		private Vector3 m_oldLocalScale;
		
		[SerializeField]
		private Bounds Bounds = new Bounds(Vector3.zero, Vector3.one);

		protected override void OnyxEnable()
		{
			IUILayoutExtender.SetDirty(this, 0, DependencyTypeFlags.Size);
			m_oldLocalScale = transform.localScale;
			base.OnyxEnable();
		}
		
		protected override void OnyxValidate()
		{
			IUILayoutExtender.SetDirty(this, 0, UILayoutData.DependencySizeAndPosition);
			base.OnyxValidate();
		}

		protected override void OnyxLateUpdate()
		{
			base.OnyxLateUpdate();
			Transform t = transform;
			DependencyTypeFlags flags = 0;
			// The Vector2 casts drop z, so depth and z scale changes never flag anything.
			if(!Math.Approximately((Vector2)t.localScale, (Vector2)m_oldLocalScale))
			{
				flags |= DependencyTypeFlags.Size;
				m_oldLocalScale = t.localScale;
			}
			if(!Math.Approximately((Vector2)t.localPosition, (Vector2)m_oldLocalPosition))
			{
				flags |= DependencyTypeFlags.Position;
				m_oldLocalPosition = t.localPosition;
			}
			if(flags != 0)
			{
				IUILayoutExtender.SetDirty(this, 0, flags);
			}
		}

		public override void Reposition() { }
		
		public void SetBounds(Bounds bounds)
		{
			Bounds = bounds;
			IUILayoutExtender.SetDirty(this, 0, UILayoutData.DependencySizeAndPosition);
		}
		
		public Bounds GetBounds()
		{
			// The centre is moved back half a unit in x and y, then scaled by local scale; the
			// size is not scaled. For example, centre (0.5, 0.5, 0) gives a zero centre at any
			// scale.
			return new Bounds(Vector3.Scale(Bounds.center - new Vector3(0.5f, 0.5f), transform.localScale), Bounds.size);
		}
		
		private void OnDrawGizmosSelected()
		{
			Gizmos.color = Color.green;
			// Drawn in local space, so the gizmo shows Bounds scaled by the transform.
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.DrawWireCube(Bounds.center, Bounds.size);
		}
	}
}
