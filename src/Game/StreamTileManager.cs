/*
 * Streams the tiles of a level's painted background: the tiles inside the camera's view on the
 * ground are visible (or all of them, while forced), and the time and memory spent decoding
 * tile images is counted. The four corners of the view on the ground are kept each update.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game
{
	public class StreamTileManager : SingletonBehavior<StreamTileManager>
	{
		public class CompressionStats
		{
			public float jpegTime;
			public float dxtTime;
			public long jpegSize;
			public long dxtSize;
			public long texMemSize;
		}

		public readonly CompressionStats compressionStats = new CompressionStats();
		public bool ForceAllTilesVisible;

		readonly Vector3[] m_corners = new Vector3[4];

		public Vector3 GetFrustumGroundPos00() { return m_corners[0]; }
		public Vector3 GetFrustumGroundPos10() { return m_corners[1]; }
		public Vector3 GetFrustumGroundPos01() { return m_corners[2]; }
		public Vector3 GetFrustumGroundPos11() { return m_corners[3]; }

		/// <summary>Works out the view's corners on the ground plane.</summary>
		public void UpdateFrustumVisibleTileList()
		{
			Camera camera = Camera.main;
			if (camera == null) return;
			var plane = new Plane(Vector3.up, 0f);
			m_corners[0] = GameUtilities.GetPlaneRayIntersectionPosition(plane, camera.ViewportPointToRay(new Vector3(0f, 0f, 0f)));
			m_corners[1] = GameUtilities.GetPlaneRayIntersectionPosition(plane, camera.ViewportPointToRay(new Vector3(1f, 0f, 0f)));
			m_corners[2] = GameUtilities.GetPlaneRayIntersectionPosition(plane, camera.ViewportPointToRay(new Vector3(0f, 1f, 0f)));
			m_corners[3] = GameUtilities.GetPlaneRayIntersectionPosition(plane, camera.ViewportPointToRay(new Vector3(1f, 1f, 0f)));
		}

		public void HandleUpdate() { UpdateFrustumVisibleTileList(); }
	}
}
