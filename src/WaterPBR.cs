/*
 * Feeds a water material with a depth colour ramp and scrolling flow phases. Start caches shader
 * property IDs, bakes ColorGradient into a 256 by 1 texture and writes the static parameters once,
 * reading the size and speed floats back from the material. Update then pushes two time-driven
 * flow vectors each frame. The shared material is written, so every renderer using it sees these
 * values.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WaterPBR : MonoBehaviour
{
	[Tooltip( "Sets water color and density" )]
	public Gradient ColorGradient = new Gradient();
	[Range( 0.0f, 50.0f )]
	[Tooltip( "Scales the water depth to the Gradient" )]
	public float ColorDepthScale = 1.0f;
	[Range( -1.0f, 1.0f )]
	[Tooltip( "Biases the Gradient lookup" )]
	public float ColorDepthBias;

	[Range( -0.01f, 0.02f )]
	[Tooltip( "Level Shadow Depth Bias" )]
	public float LevelShadowDepthBias = 0.0001f;

	private const float RefractionUVScale = 0.01f;
	private const float ReflectionScale = 0.01f;
	private const float BumpSpeedScale = 0.5f;
	private const int ColorMapWidth = 256;

	private Texture2D m_colorMap;
	private Vector4 m_bumpSize = Vector4.one;
	private Vector4 m_bumpSpeed = Vector4.one;

	private class PID {
		public static int Flow1;
		public static int Flow2;
		public static int ColorMapScaleBias;
		public static int GradMap;
		public static int BumpSize;
		public static int WaveSize;
		public static int BumpSpeed;
		public static int WaveSpeed;
		public static int LevelShadowDepthBias;
	};

	void Start()
	{
		PID.Flow1 = Shader.PropertyToID("_Flow1");
		PID.Flow2 = Shader.PropertyToID("_Flow2");
		PID.ColorMapScaleBias = Shader.PropertyToID("_ColorMapScaleBias");
		PID.GradMap = Shader.PropertyToID("_GradMap");
		PID.BumpSize = Shader.PropertyToID("_BumpSize");
		PID.WaveSize = Shader.PropertyToID("_WaveSize");
		PID.BumpSpeed = Shader.PropertyToID("_BumpSpeed");
		PID.WaveSpeed = Shader.PropertyToID("_WaveSpeed");
		PID.LevelShadowDepthBias = Shader.PropertyToID("_LevelShadowDepthBias");

		m_colorMap = new Texture2D(ColorMapWidth, 1, TextureFormat.RGBA32, false);
		m_colorMap.name = "WaterColorMap";
		m_colorMap.filterMode = FilterMode.Bilinear;
		m_colorMap.anisoLevel = 0;
		m_colorMap.wrapMode = TextureWrapMode.Clamp;

		UpdateColorMap();

		Renderer renderer = GetComponent<Renderer>();
		if (!renderer)
		{
			return;
		}
		Material mtl = renderer.sharedMaterial;
		if (!mtl)
		{
			return;
		}

		UpdateMaterialStatic(mtl);
	}

	void OnDestroy()
	{
		if (m_colorMap)
		{
			if (Application.isPlaying)
			{
				Game.ResourceManager.DestroyTexture(m_colorMap);
			}
			else
			{
				Game.ResourceManager.DestroyTextureImmediate(m_colorMap);
			}
		}
		m_colorMap = null;
	}

	void UpdateColorMap()
	{
		var colors = new Color[ColorMapWidth];
		for (int i = 0; i < ColorMapWidth; i++)
		{
			// Dividing by 255 spans the whole gradient: texel 0 is its start and texel 255 its
			// end, and clamp wrapping holds the end colours for lookups beyond the range.
			colors[i] = ColorGradient.Evaluate(i / (ColorMapWidth - 1.0f));
		}

		m_colorMap.SetPixels(colors);
		m_colorMap.Apply();
	}

	void Update()
	{
		Renderer renderer = GetComponent<Renderer>();
		if (!renderer)
		{
			return;
		}
		renderer.enabled = true;

		Material mtl = renderer.sharedMaterial;
		if (!mtl)
		{
			return;
		}

		UpdateMaterialDynamic(mtl);
	}

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.2f, 0.6f, 1, 1);

		if (GetComponent<Renderer>() == null)
		{
			return;
		}

		Bounds b = GetComponent<Renderer>().bounds;
		Gizmos.DrawWireCube(b.center, GetComponent<Renderer>().bounds.size);
	}

	void OnValidate()
	{
		// The ramp texture exists only after Start, so edits made earlier are picked up when Start
		// bakes it.
		if (m_colorMap)
		{
			UpdateColorMap();
		}
	}

	void UpdateMaterialStatic(Material mtl)
	{
		mtl.SetVector(PID.ColorMapScaleBias, new Vector4(ColorDepthScale, ColorDepthBias, 0, 0));
		mtl.SetTexture(PID.GradMap, m_colorMap);

		// The x slot comes from _BumpSize and y from _WaveSize, while z and w keep 1.
		// UpdateMaterialDynamic divides time by these, so this must run first.
		m_bumpSize[0] = mtl.GetFloat(PID.BumpSize);
		m_bumpSize[1] = mtl.GetFloat(PID.WaveSize);

		mtl.SetVector(PID.BumpSize, m_bumpSize);

		m_bumpSpeed[0] = mtl.GetFloat(PID.BumpSpeed);
		m_bumpSpeed[1] = mtl.GetFloat(PID.WaveSpeed);
		// The speed is halved only once, here: a _BumpSpeed of 2 is stored as 1.
		m_bumpSpeed *= BumpSpeedScale;

		mtl.SetFloat(PID.LevelShadowDepthBias, LevelShadowDepthBias);
	}

	void UpdateMaterialDynamic(Material mtl)
	{
		float t = Time.timeSinceLevelLoad;
		// Each phase is time divided by size, times scaled speed: t 10, size 4 and speed 1 give
		// 2.5.
		Vector4 flow = new Vector4(t / m_bumpSize[0], t / m_bumpSize[1], t / m_bumpSize[2], 0);

		flow.Scale(m_bumpSpeed);

		Vector4 offset = Vector4.zero;
		offset[0] = Mathf.Repeat(flow[0], 1.0f);
		offset[1] = Mathf.Repeat(flow[0] + 0.5f, 1.0f);
		// This is a triangle weight taken from offset[1]. It is 1 when offset[0] is 0 and 0 when
		// offset[0] is 0.5, so a flow of 0.3 gives offsets 0.3 and 0.8 and a weight of 0.4.
		offset[2] = Mathf.Abs(2.0f * (offset[1] - Mathf.Floor(offset[1] + 0.5f)));
		offset[3] = 0;
		mtl.SetVector(PID.Flow1, offset);

		offset[0] = Mathf.Repeat(flow[1], 1.0f);
		offset[1] = Mathf.Repeat(flow[1] + 0.5f, 1.0f);
		offset[2] = Mathf.Abs(2.0f * (offset[1] - Mathf.Floor(offset[1] + 0.5f)));
		offset[3] = 0;
		mtl.SetVector(PID.Flow2, offset);
	}
}
