/*
 * Stamps baked depth data into a light's shadow map, choosing a path from the attached Light's
 * type at start. Point and spot lights get a mesh, a material and a command buffer. Directional
 * lights get a shadow-format render texture and a projection matrix. The command buffer runs after
 * the light's shadow map is rendered and draws the baked depth into the active target. OnyxUpdate
 * keeps the material's position and range parameters current each frame, DepthTarget and DepthMVP
 * expose the directional results, and OnyxDestroy detaches the buffer and frees what the start
 * path created.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Onyx;

public class ShadowProbe : OnyxBehavior
{
	/// <summary>
	/// Only DepthCube and DepthTex are read by this class; the albedo and normal assets are not
	/// used here.
	/// </summary>
	public Cubemap DepthCube;
	public Cubemap AlbedoCube;
	public Cubemap NormalCube;

	public Texture2D DepthTex;
	public Texture2D AlbedoTex;
	public Texture2D NormalTex;

	/// <summary>
	/// Range, NearClip and OrthoSize feed the _LightParams vector and the far plane, near plane and
	/// orthographic size of the directional projection.
	/// </summary>
	[HideInInspector]
	public float Range;
	[HideInInspector]
	public float NearClip;
	[HideInInspector]
	public float OrthoSize;

	Light m_light;
	CommandBuffer m_commandBuffer;

	Mesh m_mesh;
	Material m_material;

	RenderTexture m_depthTarget;

	/// <summary>
	/// A zero-scale TRS collapses every point to the origin, so DepthMVP stays degenerate unless
	/// StartDir replaces it.
	/// </summary>
	Matrix4x4 m_depthMVP = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.zero);

	public RenderTexture DepthTarget
	{
		get { return m_depthTarget; }
	}

	public Matrix4x4 DepthMVP
	{
		get { return m_depthMVP; }
	}

	/// <summary>
	/// Shader property IDs are cached in OnyxStart so the per-frame updates avoid string lookups;
	/// they stay -1 until then.
	/// </summary>
	int m_WorldPosId = -1;
	int m_LightParamsId = -1;

	protected override void OnyxStart()
	{
		base.OnyxStart();

		m_WorldPosId = Shader.PropertyToID("_WorldPos");
		m_LightParamsId = Shader.PropertyToID("_LightParams");

		m_light = GetComponent<Light>();

		// An unsupported type only logs, leaving mesh, material and buffer null, so update and
		// destroy skip them.
		switch (m_light.type)
		{
			case LightType.Point: StartPoint(); break;
			case LightType.Spot: StartSpot(); break;
			case LightType.Directional: StartDir(); break;
			default: Debug.LogError("Unsupported light type"); break;
		}
	}

	protected override void OnyxUpdate()
	{
		base.OnyxUpdate();

		// The material is null when start bailed on a missing texture or an unsupported light. For
		// example, Range 20 and NearClip 0.5 give (20, 0.5, 19.5, 0), replacing the (Range, 0, 0,
		// 0) set at start.
		if (m_material != null)
		{
			Vector4 wpos = transform.position;
			wpos.w = 1;

			m_material.SetVector(m_WorldPosId, wpos);
			m_material.SetVector(m_LightParamsId, new Vector4(Range, NearClip, Range - NearClip, 0.0f));
		}
	}

	protected override void OnyxDestroy()
	{
		// The buffer is detached from the light before it is released, so the light never keeps a
		// released buffer; the light check covers a light already destroyed.
		if (m_commandBuffer != null)
		{
			if (m_light)
				m_light.RemoveCommandBuffer(LightEvent.AfterShadowMap, m_commandBuffer);
			m_commandBuffer.Release();
			m_commandBuffer = null;
		}

		// GPU memory is released first, then the texture object itself is destroyed.
		if (m_depthTarget)
		{
			m_depthTarget.Release();
			Game.ResourceManager.DestroyTexture(m_depthTarget);
			m_depthTarget = null;
		}

		if (m_mesh)
		{
			Game.ResourceManager.DestroyMesh(m_mesh);
			m_mesh = null;
		}

		if (m_material)
		{
			Game.ResourceManager.DestroyMaterial(m_material);
			m_material = null;
		}

		base.OnyxDestroy();
	}

	void StartPoint()
	{
		if (!DepthCube)
		{
			Debug.LogError("Missing DepthCube");
			return;
		}

		m_mesh = new Mesh();
		m_mesh.name = "CubeMesh";

		// There is one submesh per cube face, so each DrawMesh below can draw a single face by
		// index.
		m_mesh.subMeshCount = 6;

		// 6 faces, 4 vertices each = 24 vertices
		Vector3[] vertices = new Vector3[24];

		// Every face uses the same quad spanning -1 to 1; faces differ only in their normals,
		// which carry the cube direction for each corner.
		for (int i = 0; i < 6; i++)
		{
			vertices[0 + (i * 4)] = new Vector3(-1f, -1f, 0f);
			vertices[1 + (i * 4)] = new Vector3(1f, -1f, 0f);
			vertices[2 + (i * 4)] = new Vector3(1f, 1f, 0f);
			vertices[3 + (i * 4)] = new Vector3(-1f, 1f, 0f);
		}

		m_mesh.vertices = vertices;

		// Normals come in groups of four in face order +X, -X, +Y, -Y, +Z, -Z, matching submesh
		// index i and the CubemapFace each submesh is drawn into.
		Vector3[] normals = new Vector3[24];

		// Magic numbers increase these by the proper amount to scale the normals to be correctly out to infinity,
		// which leaves no seams between faces, even when filtering appears to grab outside the normals bounds
		normals[0] = new Vector3(1.0039f, -1f, 1f);
		normals[1] = new Vector3(1.0039f, -1f, -1f);
		normals[2] = new Vector3(1.0039f, 1f, -1f);
		normals[3] = new Vector3(1.0039f, 1f, 1f);

		normals[4] = new Vector3(-1.0039f, -1f, -1f);
		normals[5] = new Vector3(-1.0039f, -1f, 1f);
		normals[6] = new Vector3(-1.0039f, 1f, 1f);
		normals[7] = new Vector3(-1.0039f, 1f, -1f);

		normals[8] = new Vector3(-1f, 1.0039f, 1f);
		normals[9] = new Vector3(1f, 1.0039f, 1f);
		normals[10] = new Vector3(1f, 1.0039f, -1f);
		normals[11] = new Vector3(-1f, 1.0039f, -1f);

		normals[12] = new Vector3(-1f, -1.0039f, -1f);
		normals[13] = new Vector3(1f, -1.0039f, -1f);
		normals[14] = new Vector3(1f, -1.0039f, 1f);
		normals[15] = new Vector3(-1f, -1.0039f, 1f);

		normals[16] = new Vector3(-1f, -1f, 1.0039f);
		normals[17] = new Vector3(1f, -1f, 1.0039f);
		normals[18] = new Vector3(1f, 1f, 1.0039f);
		normals[19] = new Vector3(-1f, 1f, 1.0039f);

		normals[20] = new Vector3(1f, -1f, -1.0039f);
		normals[21] = new Vector3(-1f, -1f, -1.0039f);
		normals[22] = new Vector3(-1f, 1f, -1.0039f);
		normals[23] = new Vector3(1f, 1f, -1.0039f);

		m_mesh.normals = normals;

		// Each face is two triangles, 0-1-2 and 0-2-3, offset by 4 times the face index.
		for (int i = 0; i < 6; i++)
		{
			m_mesh.SetTriangles(new int[] { 
        i * 4, 1 + (i * 4), 2 + (i * 4),
				i * 4, 2 + (i * 4), 3 + (i * 4)
  }
			, i);
		}

		m_material = new Material(Game.ResourceManager.LoadShader("Game/Internal/ShadowProbeCUBE"));

		Vector4 wpos = transform.position;
		wpos.w = 1;

		m_material.SetVector("_WorldPos", wpos);
		m_material.SetVector("_LightParams", new Vector4(Range, 0.0f, 0.0f, 0.0f));
		m_material.SetTexture("_MainTex", DepthCube);
		// Point filtering stops depth values from being interpolated between texels.
		DepthCube.filterMode = FilterMode.Point;

		m_commandBuffer = new CommandBuffer();
		m_commandBuffer.name = "Add Shadow Probe";
		// Each SetRenderTarget selects one face of the currently active target, and the draw that
		// follows uses the submesh with the same index.
		m_commandBuffer.SetRenderTarget(BuiltinRenderTextureType.CurrentActive, 0, CubemapFace.PositiveX);
		m_commandBuffer.DrawMesh(m_mesh, Matrix4x4.identity, m_material, 0);
		m_commandBuffer.SetRenderTarget(BuiltinRenderTextureType.CurrentActive, 0, CubemapFace.NegativeX);
		m_commandBuffer.DrawMesh(m_mesh, Matrix4x4.identity, m_material, 1);
		m_commandBuffer.SetRenderTarget(BuiltinRenderTextureType.CurrentActive, 0, CubemapFace.PositiveY);
		m_commandBuffer.DrawMesh(m_mesh, Matrix4x4.identity, m_material, 2);
		m_commandBuffer.SetRenderTarget(BuiltinRenderTextureType.CurrentActive, 0, CubemapFace.NegativeY);
		m_commandBuffer.DrawMesh(m_mesh, Matrix4x4.identity, m_material, 3);
		m_commandBuffer.SetRenderTarget(BuiltinRenderTextureType.CurrentActive, 0, CubemapFace.PositiveZ);
		m_commandBuffer.DrawMesh(m_mesh, Matrix4x4.identity, m_material, 4);
		m_commandBuffer.SetRenderTarget(BuiltinRenderTextureType.CurrentActive, 0, CubemapFace.NegativeZ);
		m_commandBuffer.DrawMesh(m_mesh, Matrix4x4.identity, m_material, 5);
		m_light.AddCommandBuffer(LightEvent.AfterShadowMap, m_commandBuffer);
	}

	void StartSpot()
	{
		if (!DepthTex)
		{
			Debug.LogError("Missing DepthTex!");
			return;
		}

		m_mesh = new Mesh();
		m_mesh.name = "SpotMesh";

		Vector3[] vertices = new Vector3[4];
		vertices[0] = new Vector3(-1f, -1f, 0f);
		vertices[1] = new Vector3(1f, -1f, 0f);
		vertices[2] = new Vector3(1f, 1f, 0f);
		vertices[3] = new Vector3(-1f, 1f, 0f);

		m_mesh.vertices = vertices;

		// The camera exists only to turn the spot angle into four frustum corner directions at
		// viewport depth 1. Aspect 1 keeps the frustum square, and the camera is destroyed right
		// after.
		Camera cam = Game.ResourceManager.AddComponent<Camera>(gameObject);
		cam.aspect = 1.0f;
		cam.orthographic = false;
		cam.fieldOfView = m_light.spotAngle;

		Vector3[] normals = new Vector3[4];
		normals[0] = cam.ViewportPointToRay(new Vector3(0, 0, 1)).direction.normalized;
		normals[1] = cam.ViewportPointToRay(new Vector3(1, 0, 1)).direction.normalized;
		normals[2] = cam.ViewportPointToRay(new Vector3(1, 1, 1)).direction.normalized;
		normals[3] = cam.ViewportPointToRay(new Vector3(0, 1, 1)).direction.normalized;
		m_mesh.normals = normals;

		Game.ResourceManager.DestroyComponentImmediate(cam);

		// V is flipped: the bottom-left vertex (-1,-1) gets uv (0,1), so the top of DepthTex lands
		// on the bottom edge of the quad.
		Vector2[] uv = new Vector2[4];
		uv[0] = new Vector2(0, 1);
		uv[1] = new Vector2(1, 1);
		uv[2] = new Vector2(1, 0);
		uv[3] = new Vector2(0, 0);
		m_mesh.uv = uv;

		int[] triangles = new int[6];
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		triangles[3] = 0;
		triangles[4] = 2;
		triangles[5] = 3;
		m_mesh.triangles = triangles;

		m_material = new Material(Game.ResourceManager.LoadShader("Game/Internal/ShadowProbe2D"));

		Vector4 wpos = transform.position;
		wpos.w = 1;

		m_material.SetVector("_WorldPos", wpos);
		m_material.SetVector("_LightParams", new Vector4(Range, 0.0f, 0.0f, 0.0f));
		m_material.SetTexture("_MainTex", DepthTex);
		DepthTex.filterMode = FilterMode.Point;

		m_commandBuffer = new CommandBuffer();
		m_commandBuffer.name = "Add Shadow Probe";
		m_commandBuffer.SetRenderTarget(BuiltinRenderTextureType.CurrentActive);
		m_commandBuffer.DrawMesh(m_mesh, Matrix4x4.identity, m_material);
		m_light.AddCommandBuffer(LightEvent.AfterShadowMap, m_commandBuffer);
	}

	void StartDir()
	{
		if (!DepthTex)
		{
			Debug.LogError("Missing DepthTex!");
			return;
		}

		// The target is sized to DepthTex with a 16-bit depth buffer in shadow map format, and the
		// blit converts the baked depth through the ShadowProbeDir shader.
		m_depthTarget = new RenderTexture(DepthTex.width, DepthTex.height, 16, RenderTextureFormat.Shadowmap);
		m_depthTarget.name = "Shadow Probe Depth RT";

		m_material = new Material(Game.ResourceManager.LoadShader("Game/Internal/ShadowProbeDir"));
		m_material.SetTexture("_MainTex", DepthTex);

		Graphics.Blit(DepthTex, m_depthTarget, m_material);

		// Create a camera to output the depth MVP matrix
		Camera cam = Game.ResourceManager.AddComponent<Camera>(gameObject);
		// The camera is disabled and marked DontSave, so it never renders; only its projection and
		// world-to-camera matrices are read.
		cam.orthographic = true;
		cam.orthographicSize = OrthoSize;
		cam.nearClipPlane = NearClip;
		cam.farClipPlane = Range;
		cam.aspect = 1.0f;
		cam.hideFlags = HideFlags.DontSave;
		cam.enabled = false;

		// Translating and scaling by 0.5 maps each axis from -1..1 to 0..1: -1 becomes -1*0.5+0.5
		// = 0 and 1 becomes 1. DepthMVP thus takes a world point straight into depth-texture
		// coordinates.
		float sr = 0.5f;

		Matrix4x4 scaleOffset = Matrix4x4.TRS(new Vector3(sr, sr, sr), Quaternion.identity, new Vector3(sr, sr, sr));
		m_depthMVP = scaleOffset * cam.projectionMatrix * cam.worldToCameraMatrix;

		Game.ResourceManager.DestroyComponent(cam);
	}

	void OnDrawGizmosSelected()
	{
		// Only point or spot probes have a mesh, and the yellow outline of the bounds appears only
		// when the object also has a Renderer.
		if (m_mesh)
		{
			Gizmos.color = Color.yellow;

			Renderer r = GetComponent<Renderer>();
			if (r != null)
			{
				Bounds b = r.bounds;
				Gizmos.DrawWireCube(b.center, r.bounds.size);
			}
		}
	}
}
