/*
 * Base of the shapes drawn on the ground while casting or sneaking (lines, rings, view cones): a
 * mesh built each time from lists of vertices, UVs, colours and triangles. Subclasses fill the
 * lists in FillBuffers through Vert and Triangle; LoadBuffers copies them into the mesh shown by
 * the renderer, with the subclass's default material.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public abstract class GUICastingElement : OnyxBehavior
	{
		protected readonly List<Vector3> m_vertList = new List<Vector3>();
		protected readonly List<Vector2> m_uvList = new List<Vector2>();
		protected readonly List<Color> m_colorList = new List<Color>();
		protected readonly List<int> m_triangleList = new List<int>();

		protected Mesh m_Mesh;
		protected MeshRenderer m_Renderer;

		/// Makes the mesh and its renderer (once) and builds the shape.
		public void Initialize()
		{
			if (m_Mesh == null)
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null)
					filter = gameObject.AddComponent<MeshFilter>();
				m_Renderer = GetComponent<MeshRenderer>();
				if (m_Renderer == null)
					m_Renderer = gameObject.AddComponent<MeshRenderer>();
				m_Mesh = new Mesh();
				filter.sharedMesh = m_Mesh;
				Material material = GetDefaultMaterial();
				if (material != null)
					m_Renderer.sharedMaterial = material;
			}
			FillBuffers();
			LoadBuffers();
		}

		protected abstract void FillBuffers();

		protected virtual Material GetDefaultMaterial()
		{
			return null;
		}

		protected void Vert(Vector3 position, Vector2 uv, Color color)
		{
			m_vertList.Add(position);
			m_uvList.Add(uv);
			m_colorList.Add(color);
		}

		protected void Triangle(int a, int b, int c)
		{
			m_triangleList.Add(a);
			m_triangleList.Add(b);
			m_triangleList.Add(c);
		}

		protected virtual void ClearBuffers()
		{
			m_vertList.Clear();
			m_uvList.Clear();
			m_colorList.Clear();
			m_triangleList.Clear();
		}

		protected virtual void LoadBuffers()
		{
			if (m_Mesh == null)
				return;
			m_Mesh.Clear();
			m_Mesh.SetVertices(m_vertList);
			m_Mesh.uv = m_uvList.ToArray();
			m_Mesh.colors = m_colorList.ToArray();
			m_Mesh.triangles = m_triangleList.ToArray();
			m_Mesh.RecalculateBounds();
		}
	}
}
