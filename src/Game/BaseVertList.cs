/*
 * Keeps an editable list of local-space points and draws them in the editor as connected gizmo
 * lines, optionally through a preview point and back to the start. Subclasses choose the drawing
 * plane, colour, closure and matrices; enumeration yields the stored points.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game {
	public abstract class BaseVertList : Onyx.OnyxBehavior, IEnumerable<Vector3>, IEnumerable {
		[System.NonSerialized] [HideInInspector]
		public bool DrawPreview;

		[System.NonSerialized] [HideInInspector]
		public Vector3 PreviewPoint;

		[Tooltip("The list of vertices forming this shape.")]
		public List<Vector3> VertList = new List<Vector3>();

		public abstract Plane GetDrawPlane();
		public virtual IEnumerator<Vector3> GetEnumerator() { return VertList.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
		public virtual Color GetVertListGizmoColor() { return Color.red; }
		public virtual bool IsVertListClosed() { return true; }

		protected virtual void OnDrawGizmos() {
			if (VertList.Count > 0) {
				Vector3 lastPoint = VertList[0];

				// Points are stored in local space, so this matrix places the lines in the world;
				// overriding the matrix getters moves the whole drawing.
				Gizmos.matrix = GetLocalToWorldMatrix();
				Gizmos.color = GetVertListGizmoColor();

				for (int i = 1, imax = VertList.Count; i < imax; ++i) {
					Vector3 point = VertList[i];
					Gizmos.DrawLine(lastPoint, point);
					lastPoint = point;
				}

				// The preview segment starts at the last stored point, so a closed outline then
				// returns from the preview point to the first one.
				if (DrawPreview) {
					Gizmos.DrawLine(lastPoint, PreviewPoint);
					lastPoint = PreviewPoint;
				}

				if (IsVertListClosed()) {
					Gizmos.DrawLine(lastPoint, VertList[0]);
				}
			}
		}

		public virtual Matrix4x4 GetLocalToWorldMatrix() { return transform.localToWorldMatrix; }
		public virtual Matrix4x4 GetWorldToLocalMatrix() { return transform.worldToLocalMatrix; }
	}
}
