/*
 * Drives a water material. Awake bakes a 256x1 color lookup texture from ColorGradient and writes
 * static shader vectors derived from the material's own float properties. Each frame, including in
 * edit mode, Update writes three scrolling flow vectors. UpdateMaterialStatic must run first,
 * because the flow math divides by the bump sizes and multiplies by the bump speeds that it
 * caches. Inspector edits rebake the texture, and OnDestroy releases it.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class Water : MonoBehaviour
{
    /// <summary>
    /// Property IDs are looked up once so the per-frame SetVector calls pass integers instead of
    /// names.
    /// </summary>
    private class PID
    {
        public static int Flow1;
        public static int Flow2;
        public static int Flow3;
    }

    [Tooltip("Sets water color and density")]
    public Gradient ColorGradient = new Gradient();

    [Tooltip("Biases the Gradient lookup")]
    [Range(-1, 1)]
    public float ColorDepthBias = 0.0f;

	[Tooltip("Scales the water depth to the Gradient")]
	[Range(0, 100)]
	public float ColorDepthScale = 1.0f;
	const float RefractionUVScale = 0.01f;
	const float ReflectionScale = 0.01f;
	const float BumpSpeedScale = 0.5f;
	/// <summary>
	/// Texel count of the gradient lookup. UpdateColorMap samples it at i/255, so the first texel
	/// reads gradient position 0 and the last reads 1.
	/// </summary>
	const int ColorMapWidth = 256;
    Texture2D m_colorMap;
	Vector4 m_bumpSize = Vector4.zero;
    Vector4 m_bumpSpeed = Vector4.zero;

	void Awake()
	{
		PID.Flow1 = Shader.PropertyToID("_Flow1");
		PID.Flow2 = Shader.PropertyToID("_Flow2");
		PID.Flow3 = Shader.PropertyToID("_Flow3");

		// Linear color, no mipmaps, and clamp wrap, so lookups past either end return the end
		// colors.
		m_colorMap = new Texture2D(ColorMapWidth, 1, TextureFormat.ARGB32, false, true);
		m_colorMap.name = "WaterColorMap";
		m_colorMap.filterMode = FilterMode.Bilinear;
		m_colorMap.anisoLevel = 0;
		m_colorMap.wrapMode = TextureWrapMode.Clamp;
		UpdateColorMap();

		var rend = GetComponent<Renderer>();
		var mtl = rend.sharedMaterial;
		UpdateMaterialStatic(mtl);
	}

	/// <summary>
	/// Evaluate the Gradient to update the color lookup texture
	/// </summary>
	void UpdateColorMap()
    {
		var colors = new Color[ColorMapWidth];

        for (int i = 0; i < ColorMapWidth; ++i)
        {
			colors[i] = ColorGradient.Evaluate(i / 255.0f);
        }

		// Apply uploads the new pixels to the GPU; without it the shader keeps the old colors.
		m_colorMap.SetPixels(colors);
		m_colorMap.Apply();
    }

    void Update()
    {
		// A missing renderer or material skips the frame. Otherwise the renderer is forced on
		// every frame.
		var rend = GetComponent<Renderer>();
		if (!rend)
			return;
		rend.enabled = true;

		var mtl = rend.sharedMaterial;
		if (!mtl)
			return;

		UpdateMaterialDynamic(mtl);
	}

	void OnDrawGizmos()
    {
		Gizmos.color = new Color(0.2f, 0.6f, 1.0f, 1.0f);
		if (GetComponent<Renderer>() == null)
		{
			return;
		}
		var bounds = GetComponent<Renderer>().bounds;
		Gizmos.DrawWireCube(bounds.center, GetComponent<Renderer>().bounds.size);
	}

    void OnValidate()
    {
        // The texture exists only after Awake, and OnValidate may run earlier, so the rebake waits
        // for it.
        if (m_colorMap)
        {
            UpdateColorMap();
        }
    }

    void OnDestroy()
    {
        if (m_colorMap)
        {
            // The immediate variant is used when not playing, since the component also runs in
            // edit mode.
            if (Application.isPlaying)
                Game.ResourceManager.DestroyTexture(m_colorMap);
            else
                Game.ResourceManager.DestroyTextureImmediate(m_colorMap);
            m_colorMap = null;
        }
    }

    Vector3 SphericalCoordsToDir(float thetaDegrees, float phiDegrees, float r)
    {
        const float Deg2Rad = Mathf.PI / 180.0f;

        var theta = Deg2Rad * thetaDegrees;
        var phi = Deg2Rad * phiDegrees;

        // Computes r * (sin θ cos φ, cos θ, sin θ sin φ), with θ measured from +Y and φ around Y.
        // For example, θ 0 gives (0, r, 0), and θ 90 with φ 0 gives (r, 0, 0).
        var cosTheta = Mathf.Sin(theta);
        var sinTheta = Mathf.Cos(phi);
        var cosPhi = Mathf.Sin(phi);

        return new Vector3(cosTheta * sinTheta, Mathf.Cos(theta), cosTheta * cosPhi) * r;
    }

	void UpdateMaterialStatic(Material mtl)
    {
		// Refraction
		var uvScale = mtl.GetFloat("_RefractionUVScale");
		var depthScale = mtl.GetFloat("_RefractionDepthScale");
		// y holds the reciprocal of the depth scale; for example, 4 becomes 0.25.
		mtl.SetVector("_Refraction", new Vector4(RefractionUVScale * uvScale, 1.0f / depthScale, 0, 0));

        // Color
		mtl.SetVector("_ColorMapScaleBias", new Vector4(ColorDepthScale, ColorDepthBias, 0, 0));
		mtl.SetTexture("_GradMap", m_colorMap);

		// Reflection
		var reflectionScale = mtl.GetFloat("_ReflectionScale");
		mtl.SetVector("_Reflection", new Vector4(ReflectionScale * reflectionScale, 0, 0, 0));
        var fresnelMin = mtl.GetFloat("_FresnelMin");
        var fresnelMax = mtl.GetFloat("_FresnelMax");
        var fresnelpow = mtl.GetFloat("_FresnelPower");
        mtl.SetVector("_Fresnel", new Vector4(fresnelMin, fresnelMax, fresnelpow, 0));

        // Sun
        var sunDir = SphericalCoordsToDir(
            mtl.GetFloat("_SunHorizontal"),
            mtl.GetFloat("_SunVertical"), 
            1
        );
        // w carries the sun power alongside the direction.
        mtl.SetVector("_SunDirection", new Vector4(sunDir.x, sunDir.y, sunDir.z, mtl.GetFloat("_SunPower")));

        // Bumps
        m_bumpSize.x = mtl.GetFloat("_BumpSize1");
		m_bumpSize.y = mtl.GetFloat("_BumpSize2");
		m_bumpSize.z = mtl.GetFloat("_BumpSize3");
		m_bumpSize.w = 1.0f;
		mtl.SetVector("_BumpSize", m_bumpSize);

		m_bumpSpeed.x = mtl.GetFloat("_BumpSpeed1");
		m_bumpSpeed.y = mtl.GetFloat("_BumpSpeed2");
		m_bumpSpeed.z = mtl.GetFloat("_BumpSpeed3");
		// These halved speeds are not sent to the material here; UpdateMaterialDynamic reuses them
		// every frame.
		m_bumpSpeed *= BumpSpeedScale;

		var bumpScale = new Vector4();
		bumpScale.x = mtl.GetFloat("_BumpScale1");
		bumpScale.y = mtl.GetFloat("_BumpScale2");
		bumpScale.z = mtl.GetFloat("_BumpScale3");
		bumpScale.w = 0;
		mtl.SetVector("_BumpScale", bumpScale);

		var shallowBumpWeights = new Vector4(
			mtl.GetFloat("_BumpShallowWeight1"),
			mtl.GetFloat("_BumpShallowWeight2"),
			mtl.GetFloat("_BumpShallowWeight3"),
			0);
		mtl.SetVector("_ShallowBumpWeights", shallowBumpWeights);

		var deepBumpWeights = new Vector4(
			mtl.GetFloat("_BumpDeepWeight1"),
			mtl.GetFloat("_BumpDeepWeight2"),
			mtl.GetFloat("_BumpDeepWeight3"),
			0);
		mtl.SetVector("_DeepBumpWeights", deepBumpWeights);

		// Depth fade
		var shallowDepthStart = mtl.GetFloat("_ShallowDepthStart");
		var shallowDepthEnd = mtl.GetFloat("_ShallowDepthEnd");
		// Maps depth d to (d - start)/(end - start). Start 1 and end 3 give x 0.5 and y -0.5, so
		// depth 2 yields 0.5. The 0.001 floor keeps the divisor positive when end is not above
		// start.
		var invShallowDepthExtent = 1.0f / Mathf.Max(0.001f, shallowDepthEnd - shallowDepthStart);
		var shallowDepth = new Vector4(invShallowDepthExtent, -shallowDepthStart * invShallowDepthExtent, 1.0f / mtl.GetFloat("_SoftEdgeDepth"), 0);
		mtl.SetVector("_ShallowDepth", shallowDepth);
	}

	void UpdateMaterialDynamic(Material mtl)
	{
		// Update dynamic parameters
		var time = Time.timeSinceLevelLoad;

		// Phase per layer is time / bump size * cached speed, so larger bumps scroll more slowly.
		// For example, time 10, size 2 and cached speed 0.5 give 2.5.
		var flow_time = new Vector4(
			time / m_bumpSize.x,
			time / m_bumpSize.y,
			time / m_bumpSize.z,
			0);
		flow_time.Scale(m_bumpSpeed);

		var flow1 = new Vector4
		{
			x = Mathf.Repeat(flow_time.x, 1),
			y = Mathf.Repeat(flow_time.x + 0.5f, 1),
		};
		// x and y are phases half a cycle apart in [0,1). z = |2(y - round(y))| is a triangle wave
		// that is 1 right after x wraps and 0 right after y wraps. For example, x 0.2 gives y 0.7
		// and z 0.6.
		flow1.z = Mathf.Abs(2.0f * (flow1.y - Mathf.Floor(flow1.y + 0.5f)));
		flow1.w = 0;
		mtl.SetVector(PID.Flow1, flow1);

		var flow2 = new Vector4
		{
			x = Mathf.Repeat(flow_time.y, 1),
			y = Mathf.Repeat(flow_time.y + 0.5f, 1),
		};
		flow2.z = Mathf.Abs(2.0f * (flow2.y - Mathf.Floor(flow2.y + 0.5f)));
		flow2.w = 0;
		// Same construction for the second layer.
		mtl.SetVector(PID.Flow2, flow2);

		var flow3 = new Vector4
		{
			x = Mathf.Repeat(flow_time.z, 1),
			y = Mathf.Repeat(flow_time.z + 0.5f, 1),
		};
		flow3.z = Mathf.Abs(2.0f * (flow3.y - Mathf.Floor(flow3.y + 0.5f)));
		flow3.w = 0;
		// Same construction for the third layer.
		mtl.SetVector(PID.Flow3, flow3);
    }
}
