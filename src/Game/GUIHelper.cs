/*
 * Debug drawing in the scene: lines, arrows, circles, targeting cones and labels, drawn with the
 * engine's debug lines (and gizmo colour for the gizmo forms), flat on the ground.
 */
using UnityEngine;

namespace Game
{
	public static class GUIHelper
	{
		const int CircleSegments = 32;

		public static void DrawLine(Vector3 a, Vector3 b, Color color) { Debug.DrawLine(a, b, color); }

		public static void DrawArrow(Vector3 from, Vector3 to, Color color)
		{
			Debug.DrawLine(from, to, color);
			Vector3 back = (from - to).normalized * 0.3f;
			Debug.DrawLine(to, to + Quaternion.Euler(0f, 25f, 0f) * back, color);
			Debug.DrawLine(to, to + Quaternion.Euler(0f, -25f, 0f) * back, color);
		}

		public static void DrawCircle(Vector3 center, float radius, Color color) { DrawArc(center, Vector3.forward, radius, 360f, color); }

		static void DrawArc(Vector3 center, Vector3 forward, float radius, float angle, Color color)
		{
			forward.y = 0f;
			if (forward.sqrMagnitude < 1e-6f) forward = Vector3.forward;
			forward.Normalize();
			Vector3 previous = center + Quaternion.Euler(0f, -angle * 0.5f, 0f) * forward * radius;
			for (int i = 1; i <= CircleSegments; ++i)
			{
				Vector3 next = center + Quaternion.Euler(0f, -angle * 0.5f + angle * i / CircleSegments, 0f) * forward * radius;
				Debug.DrawLine(previous, next, color);
				previous = next;
			}
		}

		public static void DrawTargetingCone(Vector3 origin, Vector3 forward, float radius, float angle, Color color)
		{
			DrawArc(origin, forward, radius, angle, color);
			Debug.DrawLine(origin, origin + Quaternion.Euler(0f, -angle * 0.5f, 0f) * forward.normalized * radius, color);
			Debug.DrawLine(origin, origin + Quaternion.Euler(0f, angle * 0.5f, 0f) * forward.normalized * radius, color);
		}

		/// <summary>The cone between an inner and an outer radius.</summary>
		public static void DrawTargetingConeOuter(Vector3 origin, Vector3 forward, float innerRadius, float outerRadius, float angle, Color color)
		{
			DrawArc(origin, forward, innerRadius, angle, color);
			DrawTargetingCone(origin, forward, outerRadius, angle, color);
		}

		/// <summary>Marks where the label goes (text is not drawn by debug lines); pixelOffset shifts a label line on screen.</summary>
		public static void DrawLabel(Vector3 position, string text, Color color, float pixelOffset = 0f)
		{
			Debug.DrawLine(position, position + Vector3.up * 0.5f, color);
		}

		public static void GizmoDrawCircle(Vector3 center, float radius) { DrawCircle(center, radius, Gizmos.color); }

		public static void GizmoDrawCircleOnNavMesh(Vector3 center, float radius) { DrawCircle(ProjectDownToNav(center), radius, Gizmos.color); }

		public static void GizmoDrawTextShadowed(Vector3 position, string text, Color shadowColor) { DrawLabel(position, text, shadowColor); }

		/// <summary>The point straight below (or above) on the walkable ground, else the point itself.</summary>
		public static Vector3 ProjectDownToNav(Vector3 position)
		{
			RaycastHit hit;
			if (Physics.Raycast(position + Vector3.up * 10f, Vector3.down, out hit, 50f, LayerUtility.WalkableLayersMask)) return hit.point;
			return position;
		}
	}
}
