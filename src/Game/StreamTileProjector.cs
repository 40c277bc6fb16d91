/*
 * Draws a Unity Projector's effect as a mesh volume rendered with a copy of the projector's
 * material, instead of through the projector itself. Start disables the projector, copies a
 * primitive cube's mesh, and adds a hidden MeshRenderer and a hidden camera with a culling mask of
 * zero, so that camera only supplies matrices. Each Update copies the projector's settings into
 * that camera and unprojects the cube corners to shape the volume. It then pushes a
 * world-to-projector matrix, direction, color, render queue and blend state to the material.
 * Update relies on the fields Start creates, so Start must run first.
 */
using Game;
using Onyx;
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Game
{

	[RequireComponent(typeof(Projector))]
	public class StreamTileProjector : MonoBehaviour
	{
		
		public enum BlendMode
		{
			Add,
			Alpha,
			PremultipliedAlpha,
			SoftAdd,
			Multiply,
			Opaque
		}

		/// <summary>
		/// Added to 1945 to form the material's render queue, so -24 gives 1921 and 25 gives 1970;
		/// the Range attribute limits only the inspector.
		/// </summary>
		[Tooltip("Lower values draw first"), Range(-24f, 25f)]
		public int drawPriority = 0;

		private Projector m_projector;
		/// <summary>
		/// The untouched cube corners; Update always transforms from these rather than from the
		/// mesh's current vertices, so the transforms never accumulate.
		/// </summary>
		private Vector3[] m_meshVertices;
		private MeshFilter m_meshFilter;
		private MeshRenderer m_meshRenderer;
		private Material m_material;
		private Camera m_camera;

		public BlendMode blendMode = BlendMode.Alpha;
		[Tooltip("Control brightness"), Range(0f, 5f)]
		public float brightness = 1.0f;
		[Range(0f, 1f)]
		public float fade = 1.0f;

		/// <summary>
		/// Reused every frame so Update doesn't allocate; a Unity primitive cube has 24 vertices,
		/// which fits within the initial capacity.
		/// </summary>
		List<Vector3> m_verticesList = new List<Vector3>(50);
		/// <summary>
		/// These IDs stay at -1 until Start looks them up.
		/// </summary>
		private int m_WorldToProjectorId = -1;
		private int m_ProjectorWorldDirId = -1;
		private int m_ColorId = -1;
		private int m_SrcBlendId = -1;
		private int m_DstBlendId = -1;

		/// <summary>
		/// Returns null until Start has run.
		/// </summary>
		public Projector GetProjector()
		{
			return m_projector;
		}
		
		void Start()
		{
			m_WorldToProjectorId = Shader.PropertyToID("_WorldToProjector");
			m_ProjectorWorldDirId = Shader.PropertyToID("_ProjectorWorldDir");
			m_ColorId = Shader.PropertyToID("_Color");
			m_SrcBlendId = Shader.PropertyToID("_SrcBlend");
			m_DstBlendId = Shader.PropertyToID("_DstBlend");
			
			m_projector = GetComponent<Projector>();
			// disable the projector (so it doesn't get drawn)
			m_projector.enabled = false;

			// copy the material from the projector so it stays in sync with any changes
			m_material = new Material(m_projector.material);

			// create a primitive cube as a projection volume
			GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
			Mesh cubeMesh = cube.GetComponent<MeshFilter>().sharedMesh;
			
			// create a new copy of the mesh
			Mesh projectorMesh = new Mesh();
			// Copying vertices and triangles gives a separate mesh, so editing it each frame
			// leaves the cube's shared mesh unchanged.
			projectorMesh.vertices = cubeMesh.vertices;
			projectorMesh.triangles = cubeMesh.triangles;
			m_meshVertices = projectorMesh.vertices;

			// get rid of the cube
			ResourceManager.DestroyGameObject(cube);

			// add a mesh filter to the projector and set it to the new mesh
			m_meshFilter = ResourceManager.AddComponent<MeshFilter>(gameObject);
			// HideAndDontSave keeps the added components out of the hierarchy and out of saved
			// scenes.
			m_meshFilter.hideFlags = HideFlags.HideAndDontSave;
			m_meshFilter.mesh = projectorMesh;

			// add a mesh renderer with the projector material
			m_meshRenderer = ResourceManager.AddComponent<MeshRenderer>(gameObject);
			m_meshRenderer.hideFlags = HideFlags.HideAndDontSave;
			m_meshRenderer.material = m_material;
			// Flush the material cache
			MaterialCache.Invalidate(m_meshRenderer);
			
			// set our shadow mode to off
			m_meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

			// add a camera component
			m_camera = ResourceManager.AddComponent<Camera>(gameObject);
			m_camera.hideFlags = HideFlags.HideAndDontSave;
			//-------------------------------------------------------------------------------------
			// This camera is used only to generate the projection matrix
			// It is not intended to actually be used to render
			// We set the cullingMask to 0 so it never renders anything
			//-------------------------------------------------------------------------------------
			m_camera.cullingMask = 0;
			m_camera.enabled = false;
			
			// Move us into the background layer
			gameObject.layer = LayerUtility.BackgroundLayerIndex;
		}

		/// <summary>
		/// Builds an orthographic matrix from the camera's size, aspect ratio and clip planes,
		/// scaled by worldScale. For example, worldScale 2, orthographicSize 1 and aspect 1.5 give
		/// halfHeight 2 and halfWidth 3, so with a zero offset the bounds are left -3, right 3,
		/// bottom -2, top 2.
		/// </summary>
		private static Matrix4x4 GetOrthographicProjectionMatrix(Camera camera, float worldScale, Vector2 offset)
		{
			// scale to world
			float halfHeight = worldScale * camera.orthographicSize;
			float halfWidth = halfHeight;
			// convert to aspect ratio
			halfWidth *= camera.aspect;
			// shift projected center
			offset.x *= halfWidth / (0.5f * camera.pixelWidth);
			// The offset is in pixels and becomes world units through the half-extent per
			// half-screen ratio.
			offset.y *= halfHeight / (0.5f * camera.pixelHeight);
			// calc bounds
			float left = offset.x - halfWidth;
			float right = offset.x + halfWidth;
			float bottom = offset.y - halfHeight;
			float top = offset.y + halfHeight;

			return Matrix4x4.Ortho(left, right, bottom, top, camera.nearClipPlane, camera.farClipPlane);
		}

		void Update()
		{
			// update our camera every frame
			// this means any projector properties the designers set up can be changed at runtime
			// they will be buffered into this camera

			// query the projector component for changes and update the camera
			m_camera.aspect = m_projector.aspectRatio;
			// Copied every frame so runtime edits to the projector reshape both the volume and the
			// matrices.
			m_camera.nearClipPlane = m_projector.nearClipPlane;
			m_camera.farClipPlane = m_projector.farClipPlane;
			m_camera.fieldOfView = m_projector.fieldOfView;
			m_camera.orthographic = m_projector.orthographic;
			m_camera.orthographicSize = m_projector.orthographicSize;

			// create an inverse projection matrix
			// we will use this to transform the cube verts into projector space
			var inverseProjectionMatrix = m_camera.projectionMatrix.inverse;

			// transform the verts of the projector cube into projector space
			int vertsCount = m_meshVertices.Length;
			// Clear keeps the list's capacity, so refilling it allocates nothing.
			m_verticesList.Clear();
			for(int i = 0; i < vertsCount; i++)
			{
				// cube verts are set to unit cube, multiply by 2 to get -1 to 1
				Vector4 vert = m_meshVertices[i] * 2.0f;
				// A w of 1 makes the corner a point that the inverse projection can move.
				vert.w = 1.0f;

				// convert to projector space
				Vector4 v = inverseProjectionMatrix * vert;

				// Normalize
				v /= v.w;

				// Flip z
				v.z = -v.z;

				// set the new vertex
				m_verticesList.Add(v);
			}

			// assign the new verts to the projection mesh
			m_meshFilter.mesh.SetVertices(m_verticesList);
			// Bounds are recomputed so that culling uses the new volume rather than the unit cube.
			m_meshFilter.mesh.RecalculateBounds();

			// get the world scale of the projector from its x axis
			Vector3 xAxis = transform.localToWorldMatrix.GetRow(0);
			// This is the length of the first row's xyz, with translation ignored; a uniform scale
			// of 3 with no rotation gives 3.
			float worldScale = new Vector3(xAxis.x, xAxis.y, xAxis.z).magnitude;

			// get the custom projection matrix
			Matrix4x4 customProjectionMatrix = GetOrthographicProjectionMatrix(m_camera, worldScale, Vector2.zero);

			// create a bias matrix so that the texture lookup matches within the projector volume
			// bias matrix transforms into 0 to 1 space by multiplying by 0.5 and adding 0.5
			Vector3 biasMatrix = new Vector3(0.5f, 0.5f, 0.5f);
			// A translation of 0.5 and a scale of 0.5 map -1..1 to 0..1, so -1 becomes 0, 0
			// becomes 0.5 and 1 becomes 1.
			Matrix4x4 biasMatrix44 = Matrix4x4.TRS(biasMatrix, Quaternion.identity, biasMatrix);

			// concat the matrices to get a final projection matrix
			// then just assign it to the projector shader
			var projectorMatrix = biasMatrix44 * customProjectionMatrix * m_camera.worldToCameraMatrix;

			// The matrices apply from right to left: world to camera, then projection, then bias.
			m_material.SetMatrix(m_WorldToProjectorId, projectorMatrix);

			// Useful for directional functions
			Vector3 projDir = -1.0f * m_camera.transform.forward;
			// A w of 0 marks the value as a direction, not a position.
			m_material.SetVector(m_ProjectorWorldDirId, new Vector4(projDir.x, projDir.y, projDir.z, 0.0f));
			
			// Send color brightness and fade affects through to shader.  Use original target in case it's changed by user
			Color colorWithBrightnessAndFade = m_projector.material.GetColor(m_ColorId);
			colorWithBrightnessAndFade.r *= brightness;
			colorWithBrightnessAndFade.g *= brightness;
			colorWithBrightnessAndFade.b *= brightness;
			colorWithBrightnessAndFade.a = fade;
			m_material.SetColor(m_ColorId, colorWithBrightnessAndFade);

			m_material.renderQueue = 1945 + drawPriority;
			// Applied every frame so blend mode changes in the inspector take effect at runtime.
			SetBlendMode(m_material, blendMode);
		}
		
		/// <summary>
		/// Handles vfx material keyword swaps for different additional blend modes
		/// </summary>
		void SetBlendMode(Material mat, BlendMode blendMode)
		{
			// Both flags start false, so each keyword is disabled unless a case sets it, which
			// clears the previous mode's keyword when modes change. DISTANCE_FADE_RGB is set for
			// Add, PremultipliedAlpha and SoftAdd, BLEND_MULTIPLY only for Multiply, and neither
			// for Alpha or Opaque.
			bool usePremultipliedAlpha = false;
			bool useMultiply = false;
			switch (blendMode)
			{
				// With source and destination factors both One, the result is source plus
				// destination.
				case BlendMode.Add:
					mat.SetInt(m_SrcBlendId, (int)UnityEngine.Rendering.BlendMode.One);
					mat.SetInt(m_DstBlendId, (int)UnityEngine.Rendering.BlendMode.One);
					usePremultipliedAlpha = true;
					break;
				case BlendMode.Alpha:
					mat.SetInt(m_SrcBlendId, (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
					mat.SetInt(m_DstBlendId, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
					break;
				case BlendMode.PremultipliedAlpha:
					mat.SetInt(m_SrcBlendId, (int)UnityEngine.Rendering.BlendMode.One);
					mat.SetInt(m_DstBlendId, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
					usePremultipliedAlpha = true;
					break;
				case BlendMode.SoftAdd:
					mat.SetInt(m_SrcBlendId, (int)UnityEngine.Rendering.BlendMode.OneMinusDstColor);
					mat.SetInt(m_DstBlendId, (int)UnityEngine.Rendering.BlendMode.One);
					usePremultipliedAlpha = true;
					break;
				case BlendMode.Multiply:
					// DstColor and Zero give source times destination.
					mat.SetInt(m_SrcBlendId, (int)UnityEngine.Rendering.BlendMode.DstColor);
					mat.SetInt(m_DstBlendId, (int)UnityEngine.Rendering.BlendMode.Zero);
					useMultiply = true;
					break;
				case BlendMode.Opaque:
					mat.SetInt(m_SrcBlendId, (int)UnityEngine.Rendering.BlendMode.One);
					mat.SetInt(m_DstBlendId, (int)UnityEngine.Rendering.BlendMode.Zero);
					break;
			}

			if(usePremultipliedAlpha)
			{
				mat.EnableKeyword("DISTANCE_FADE_RGB");
			}
			else
			{
				mat.DisableKeyword("DISTANCE_FADE_RGB");
			}
			
			if(useMultiply)
			{
				mat.EnableKeyword("BLEND_MULTIPLY");
			}
			else
			{
				mat.DisableKeyword("BLEND_MULTIPLY");
			}
		}
	}
}
