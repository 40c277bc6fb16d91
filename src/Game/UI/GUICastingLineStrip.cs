/*
 * Builds a mesh of small squares about one unit apart along a polyline, tints squares red past the
 * available distance, and fills a second UV channel whose u runs from 0 to 1 across the squares
 * within the valid distance. Create reuses one shared instance, stores the points and distances,
 * and calls Initialize on it. Hide only disables the renderer.
 */
using System.Collections.Generic;
using UnityEngine;
using Onyx;

namespace Game.UI
{
	public class GUICastingLineStrip : GUICastingElement
	{
		/// <summary>
		/// The one instance every Create call returns; it is made under the casting manager on
		/// first use.
		/// </summary>
		private static GUICastingLineStrip s_useLine;
		private Vector3[] m_points;
		private float m_lineWidth;
		private float m_validDistance;
		private float m_availableDistance;
		/// <summary>
		/// Four entries per square, in the same order as the vertices.
		/// </summary>
		private List<Vector2> uv2 = new List<Vector2>();

		public GUICastingLineStrip()
		{
		}

		protected override void FillBuffers()
		{
			ClearBuffers();
			int count = 0;
			float distance = 0f;
			Vector3 previousPoint = m_points[0];
			int validSquareCount = 0;
			for (int i = 0; i < m_points.Length - 1; i++)
			{
				Vector3 segmentStart = m_points[i];
				Vector3 segmentEnd = m_points[i + 1];
				Vector3 segmentDirection = (segmentEnd - segmentStart).normalized;
				float segmentLength = Vector3.Distance(segmentStart, segmentEnd);
				// A 3.4-long segment rounds to 3 steps, so squares go at 0, 1 and 2 along it.
				int stepCount = Mathf.Max(1, Mathf.RoundToInt(segmentLength));
				for (int j = 0; j < stepCount; j++)
				{
					Vector3 stepPoint = segmentStart + segmentDirection * j;
					distance += Vector3.Distance(previousPoint, stepPoint);
					previousPoint = stepPoint;
					// The path's start point gets no square.
					if (stepPoint != m_points[0])
					{
						CreateSquare(stepPoint, segmentDirection, ref count, GetVertexColor(distance));
					}
					// Counts the squares, including the one just made, when the distance first
					// passes the valid distance; if no square exists yet, this stays 0 and the
					// check repeats.
					if (validSquareCount == 0 && distance > m_validDistance)
					{
						validSquareCount = count / 4;
					}
				}
			}
			Vector3 lastPoint = m_points[m_points.Length - 1];
			// Needs at least two points, which Create enforces.
			Vector3 secondLastPoint = m_points[m_points.Length - 2];
			Vector3 lastDirection = (lastPoint - secondLastPoint).normalized;
			distance += Vector3.Distance(previousPoint, lastPoint);
			CreateSquare(lastPoint, lastDirection, ref count, GetVertexColor(distance));
			int squareCount = m_vertList.Count / 4;
			// If the whole path is in range, the mask spans every square.
			if (validSquareCount == 0)
			{
				validSquareCount = squareCount;
			}
			for (int k = 0; k < squareCount; k++)
			{
				AddTravelMaskUV(k, validSquareCount);
			}
		}

		protected override void ClearBuffers()
		{
			base.ClearBuffers();
			uv2.Clear();
		}

		protected override void LoadBuffers()
		{
			base.LoadBuffers();
			m_Mesh.SetUVs(1, uv2);
		}

		private Color GetVertexColor(float distance)
		{
			if (distance > m_availableDistance)
			{
				return Color.red;
			}
			return Color.white;
		}

		private void AddTravelMaskUV(int subMeshIndex, int endWhiteIndex)
		{
			// With endWhiteIndex 5, square 2 gets u from 0.4 to 0.6, and squares past the valid
			// range get u above 1.
			uv2.Add(new Vector2(subMeshIndex / (float)endWhiteIndex, 0f));
			uv2.Add(new Vector2(subMeshIndex / (float)endWhiteIndex, 1f));
			uv2.Add(new Vector2((subMeshIndex + 1f) / endWhiteIndex, 0f));
			uv2.Add(new Vector2((subMeshIndex + 1f) / endWhiteIndex, 1f));
		}

		private void CreateSquare(Vector3 center, Vector3 forward, ref int index, Color color)
		{
			// Each corner is forward turned about the vertical axis, placed half the line width
			// from the center.
			Vector3 offset45 = Quaternion.Euler(0f, 45f, 0f) * forward;
			Vector3 offset135 = Quaternion.Euler(0f, 135f, 0f) * forward;
			Vector3 offset225 = Quaternion.Euler(0f, 225f, 0f) * forward;
			Vector3 offset315 = Quaternion.Euler(0f, 315f, 0f) * forward;
			Vector3 corner45 = center + (offset45 * m_lineWidth / 2f);
			Vector3 corner135 = center + (offset135 * m_lineWidth / 2f);
			Vector3 corner225 = center + (offset225 * m_lineWidth / 2f);
			Vector3 corner315 = center + (offset315 * m_lineWidth / 2f);
			Vert(corner135, new Vector2(0f, 0f), color);
			Vert(corner45, new Vector2(0f, 1f), color);
			Vert(corner225, new Vector2(1f, 0f), color);
			Vert(corner315, new Vector2(1f, 1f), color);
			Triangle(index, index + 1, index + 3);
			Triangle(index, index + 2, index + 3);
			index += 4;
		}

		public static GUICastingLineStrip Create(Vector3[] points, Material material, float validDistance, float availableDistance)
		{
			if (points.Length <= 1)
			{
				return null;
			}
			if (s_useLine == null)
			{
				GameObject lineStripObject = NGUITools.AddChild(GUICastingManager.Instance.gameObject);
				lineStripObject.name = "LineStrip0000";
				s_useLine = ResourceManager.AddComponent<GUICastingLineStrip>(lineStripObject);
			}
			// Rebuilds only when a different array is passed; the same array keeps the old mesh
			// and distances.
			if (s_useLine.m_points != points)
			{
				s_useLine.m_points = points;
				s_useLine.m_validDistance = validDistance;
				s_useLine.m_availableDistance = availableDistance;
				s_useLine.m_lineWidth = 1f;
				s_useLine.Initialize();
			}
			s_useLine.transform.position = Vector3.zero;
			s_useLine.m_Renderer.sharedMaterial = material;
			s_useLine.m_Renderer.enabled = true;
			return s_useLine;
		}

		public static void Hide()
		{
			if (s_useLine != null)
			{
				s_useLine.m_Renderer.enabled = false;
			}
		}
	}
}
