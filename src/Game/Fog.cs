/*
 * Renders screen-space volumetric, depth and vertical fog from a singleton that registers itself
 * with PostProcessFog on start. Each frame OnyxUpdate scrolls the noise offsets with the wind and
 * normalizes the octave weights. DrawFogDensity must run before DrawFog because it creates or
 * resizes every fog render target and rasterizes the registered FogVolume boxes and spheres into a
 * density buffer. DrawFog flips between two fog buffers, uploads all shader parameters and
 * ray-marches into the current buffer, reading the other buffer as the previous frame. GatherFog
 * then blurs that result in two passes, and CurrentFogRT exposes the blurred or raw buffer
 * depending on enableGather.
 */
using UnityEngine;
using System.Collections.Generic;
using Onyx;
using Game;

namespace Game
{
    public class Fog : SingletonBehavior<Fog>
    {
		/// <summary>
		/// Count of jittered light-cone sample offsets; DrawFog uploads exactly six _ConeNoise
		/// vectors and divides the light ray into this many steps, so changing it also means
		/// changing those uploads.
		/// </summary>
		private const int NumConeSamples = 6;

		[Tooltip("Wind direction in degrees"), Range(0,360)]
		public float windDirection;
		[HideInInspector]
		public Color skyColor;

        [Header("Noise Textures")]
		[Tooltip("Main 3D noise texture")]
		public Texture3D noiseTexMain;
        [Tooltip("High frequency 3D noise texture")]
		public Texture3D noiseTexMinor;
        [Tooltip("2D curl noise texture")]
		public Texture2D noiseTexCurl;

		[Range(0.0f, 0.5f)]
		public float minDepthFogDensity;
		[Range(-40.0f, 50.0f)]
		public float verticalBase;

		[Header("Debugging")]
		public bool debugShowFog;
		public DebugMode debugMode;
		public UpsampleDebugMode debugModeUpsample;

		private Material m_fogMaterial;
			
		/// <summary>
		/// Pair of ray-marched fog buffers, indexed by m_currentBufferIndex; the other slot holds
		/// last frame's result for temporal blending.
		/// </summary>
		public RenderTexture[] m_fogRT;
		/// <summary>
		/// Blur buffers for GatherFog: the vertical pass writes the slot not in use, and the
		/// horizontal pass writes the current slot, which is the one CurrentFogRT returns.
		/// </summary>
		public RenderTexture[] m_fogBlurRT;
		public RenderTexture m_fogDensityRT;
		private Mesh m_cubeMesh;
		private Mesh m_sphereMesh;
		private GameObject m_sun;

		private List<FogVolume> m_fogVolumes = new List<FogVolume>();

		/// <summary>
		/// Last frame's view-projection matrix; DrawFog uploads it before overwriting it, so the
		/// shader can reproject into the previous buffer.
		/// </summary>
		private Matrix4x4 m_prevViewProjectionMatrix;

		[Header("Volume Fog")]
		public bool enableVolumeFog = true;
		public Color fogColor = Color.grey;
		[Tooltip("Overall density of the fog volumes"), Range(0.0f, 10.0f)]
		public float density = 1.0f;

		[Tooltip("Controls the brightness of the fog volumes"), Range(0.01f, 20.0f)]
		public float lightAbsorption = 1.0f;

		[Tooltip("The noise function is clipped at this threshold"), Range(0.0f, 1.0f)]
		public float noiseClip = 0.3f;
		[Tooltip("The noise is faded up from the clip threshold over this range"), Range(0.0f, 1.0f)]
		public float noiseFeather = 0.2f;
		[Tooltip("Base frequency for the noise"), Range(0.0001f, 1.0f)]
		public float noiseFrequency = 1.0f;
		[Tooltip("Persistence controls the amplitude falloff with successive octaves"), Range(0.0f, 1.0f)]
		public float noisePersistence = 0.5f;

		[Tooltip("Controls the frequency of the turbulence (curl noise)"), Range(0.001f, 2.0f)]
		public float turbulenceFrequency = 1.0f;
		[Tooltip("Controls the strength of the turbulence (curl noise)"), Range(0.01f, 10.0f)]
		public float turbulenceAmplitude = 1.0f;
		[Tooltip("Controls how much the wind strength affects the motion of the turbulence texture"), Range(0.0f, 1.0f)]
		public float turbulenceWindStrength = 0.1f;

		[Tooltip("Length of ray used to sample lighting"), Range(0.0f, 20.0f)]
		public float lightRayLength = 1.0f;
		[Tooltip("Spread of the cone used to sample lighting"), Range(0.0f, 4.0f)]
		public float lightConeSpread = 1.0f;

		[Tooltip("Wind strength in meters per minute"), Range(0.0f, 10.0f)]
		public float windStrength = 0.1f;

		[HideInInspector]
		[Tooltip("Controls the directionality of the light scattering (phase function)"),Range(-1.0f, 1.0f)]
		public float scatteringAnisotropy = 0.6f;

		[HideInInspector, Range(0.0f, 10.0f)]
		public float sunIntensity = 1.0f;

		[Header("Volume Fog Quality")]
        [Tooltip("Controls the amount of the previous frame computation to use (if available)"), Range(0.0f, 1.0f)]
        public float temporalAlpha = 0.1f;

		[Range(1, 4)]
		public int fogDensityDownsample = 2;
		[Range(1, 100)]
		public int numRaySteps = 64;
        public bool enableTemporalSampling = true;
        public bool enableGather = true;
        [Range(1, 32)]
        public int numTemporalFrames = 16;

		[Header("Depth Fog")]
		public bool enableDepthFog = true;
		public Color depthFogColor = Color.grey;
        [Tooltip("Controls the depth fog falloff curve"), Range(0.1f, 8.0f)]
        public float depthFogFalloff = 3.0f;
        [Range(0.0f, 0.5f)]
		public float depthFogDensity = 1.0f;
		[Range(0.0f, 4.0f)]
		public float depthFogRange = 1.6f;

		[Header("Vertical Fog")]
		public bool enableVerticalFog = true;
		[Range(0.0f, 100.0f)]
		public float verticalFogHeightRange = 100.0f;
		[Range(0.0f, 0.5f)]
		public float verticalFogDensity = 0.04f;
		[Range(0.01f, 5.0f)]
		public float verticalFogPower = 1.0f;

		public Vector3 SunDir()
		{
			// Falls back to straight up when no sun exists or it has no Light component.
			if (m_sun == null || m_sun.GetComponent<Light>() == null)
			{
				return Vector3.up;
			}

			// Negated forward, so the vector points from the scene toward the light rather than
			// along its beams.
			return m_sun.transform.forward * -1.0f;
		}

		public Color SunColor()
		{
			if (m_sun == null)
			{
				return Color.white;
			}

			Light light = m_sun.GetComponent<Light>();
			if (light == null)
			{
				return Color.white;
			}

			// Scales color by intensity, so a white light at intensity 2 yields (2,2,2).
			return light.color * light.intensity;
		}

		public Material FogMaterial
		{
			get
			{
				// Created on first access and then cached; DrawFog uses pass 0 and GatherFog uses
				// pass 1 of this same material.
				if (null == m_fogMaterial)
				{
					Shader shader = ResourceManager.LoadShader("Game/SceneFog");
					m_fogMaterial = new Material(shader);
					if(null == m_fogMaterial)
					{
						Debug.LogError("Failed to load fogmaterial Game/SceneFog");
					}
				}

				return m_fogMaterial;
			}
		}

		public float BaseFrequency
		{
			get
			{
				// With noiseFrequency 1 this gives 0.1, so one noise period covers 10 world units.
				return noiseFrequency * 0.1f;
			}
		}

		public float HighFrequency
		{
			get
			{
				// Six times the base, so 0.6 for the default noise frequency.
				return BaseFrequency * 6.0f;
			}
		}

		public RenderTexture CurrentFogRT
		{
			get
			{
				// Returns the slot written this frame, so it is only meaningful after DrawFog, and
				// after GatherFog when gathering is enabled.
				if (enableGather)
				{
					return m_fogBlurRT[m_currentBufferIndex];
				}
				else
				{
					return m_fogRT[m_currentBufferIndex];
				}
			}
		}

		private float CurlFrequency
		{
			get
			{
				float curlFrequency = turbulenceFrequency * 0.1f;
				return curlFrequency;
			}
		}

		private float CurlScale
		{
			get
			{
				float curlScale = turbulenceAmplitude * 0.1f;
				return curlScale;
			}
		}

		protected override void OnyxDisable()
		{
			base.OnyxDisable();

			// Both arrays are allocated together with length 2, so one loop releases both; nulling
			// the entries makes the next density draw recreate them.
			for (int i = 0; i < m_fogRT.Length; i++)
			{
				if (m_fogRT[i] != null)
				{
					m_fogRT[i].Release();
					m_fogRT[i] = null;
				}

				if (m_fogBlurRT[i] != null)
				{
					m_fogBlurRT[i].Release();
					m_fogBlurRT[i] = null;
				}
			}

			if (m_fogDensityRT != null)
			{
				m_fogDensityRT.Release();
				m_fogDensityRT = null;
			}
		}

        protected override void OnyxStart()
		{
			base.OnyxStart();

			PostProcessFog.Instance.RegisterFog(this);

			// Four octave weights, matching the four components of _NoiseAmplitude1.
			m_noiseAmplitudes = new float[4];
			m_coneNoise = new Vector3[NumConeSamples];

			for (int i = 0; i < m_coneNoise.Length; i++)
			{
				// Random jitter in [-1,1] per axis, chosen once per start and reused every frame.
				m_coneNoise[i] = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
			}

			m_fogRT = new RenderTexture[2];
			m_fogBlurRT = new RenderTexture[2];

			// Stored as a GameObject so SunDir and SunColor can re-read the Light's transform and
			// intensity every frame.
			Light sun = GameRender.FindSceneDirectionalLight();
			m_sun = sun.gameObject;
		}	

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			// Load volume meshes
			GameObject boxObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
			// The primitives exist only to borrow Unity's built-in cube and sphere meshes; the
			// shared mesh reference is kept after its GameObject is destroyed.
			m_cubeMesh = boxObject.GetComponent<MeshFilter>().sharedMesh;
			ResourceManager.DestroyGameObject(boxObject);

			GameObject sphereObject = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			m_sphereMesh =  sphereObject.GetComponent<MeshFilter>().sharedMesh;
			ResourceManager.DestroyGameObject(sphereObject);

			// Create density shader
			Shader shader = ResourceManager.LoadShader("Game/FogVolumeDensity");
			m_fogDensityMaterial = new Material(shader);

			// Property IDs are resolved once here so the per-frame setters avoid string lookups;
			// every ID field stays -1 until this runs.
			m_SunLightDirectionId = Shader.PropertyToID("_SunLightDirection");
			m_SunLightRayStepId = Shader.PropertyToID("_SunLightRayStep");
			m_SunLightColorId = Shader.PropertyToID("_SunLightColor");
			m_DebugModeId = Shader.PropertyToID("_DebugMode");
			m_ViewProjectionId = Shader.PropertyToID("_ViewProjection");
			m_PrevViewProjectionMatrixId = Shader.PropertyToID("_PrevViewProjectionMatrix");
			m_CurlControlsId = Shader.PropertyToID("_CurlControls");
			m_CurlControls2Id = Shader.PropertyToID("_CurlControls2");
			m_FogDensityTexId = Shader.PropertyToID("_FogDensityTex");
			m_FogPlaneRay00Id = Shader.PropertyToID("_FogPlaneRay00");
			m_FogPlaneRay10Id = Shader.PropertyToID("_FogPlaneRay10");
			m_FogPlaneRay01Id = Shader.PropertyToID("_FogPlaneRay01");
			m_FogPlaneRay11Id = Shader.PropertyToID("_FogPlaneRay11");
			m_FogColorId = Shader.PropertyToID("_FogColor");
			m_FogControlsId = Shader.PropertyToID("_FogControls");
			m_PrevFogTexId = Shader.PropertyToID("_PrevFogTex");
			m_NoiseTexMainId = Shader.PropertyToID("_NoiseTexMain");
			m_NoiseTexMinorId = Shader.PropertyToID("_NoiseTexMinor");
			m_NoiseTexCurlId = Shader.PropertyToID("_NoiseTexCurl");
			m_NoiseOffsetFrequency1Id = Shader.PropertyToID("_NoiseOffsetFrequency1");
			m_NoiseOffsetFrequency2Id = Shader.PropertyToID("_NoiseOffsetFrequency2");
			m_NoiseAmplitude1Id = Shader.PropertyToID("_NoiseAmplitude1");
			m_IsotropicLightTopId = Shader.PropertyToID("_IsotropicLightTop");
			m_HenyeyGreensteinId = Shader.PropertyToID("_HenyeyGreenstein");
			m_ShlickId = Shader.PropertyToID("_Shlick");
			m_BlurParamsId = Shader.PropertyToID("_BlurParams");
			m_RayParamsId = Shader.PropertyToID("_RayParams");
			m_TemporalControlsId = Shader.PropertyToID("_TemporalControls");
			m_ConeNoise0Id = Shader.PropertyToID("_ConeNoise0");
			m_ConeNoise1Id = Shader.PropertyToID("_ConeNoise1");
			m_ConeNoise2Id = Shader.PropertyToID("_ConeNoise2");
			m_ConeNoise3Id = Shader.PropertyToID("_ConeNoise3");
			m_ConeNoise4Id = Shader.PropertyToID("_ConeNoise4");
			m_ConeNoise5Id = Shader.PropertyToID("_ConeNoise5");
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			
			// Scroll noise
			float dt = Time.deltaTime;

			// Rotates +X about the world up axis by windDirection degrees, so 0 blows along +X.
			Vector3 windDir = Quaternion.AngleAxis(windDirection, Vector3.up) * Vector3.right;

			// For example windStrength 0.1 at 60 fps moves the noise by 0.1/60/60, about 0.0000278
			// units per frame.
			float scroll = dt * windStrength / 60.0f; // Wind strength is in meters per minute

			m_noiseOffset += scroll * windDir;
			m_noiseOffset2 += scroll * windDir;
			// The 2D curl offset follows the horizontal wind (x, z), scaled down by
			// turbulenceWindStrength.
			m_curlOffset += scroll * turbulenceWindStrength * new Vector2(windDir.x, windDir.z);

			// Wrapping each offset into one period, 1/frequency, keeps it small over long
			// sessions; at BaseFrequency 0.1 the range is [0,10).
			float repeat = 1.0f / BaseFrequency;
			m_noiseOffset.x = Mathf.Repeat(m_noiseOffset.x, repeat);
			m_noiseOffset.y = Mathf.Repeat(m_noiseOffset.y, repeat);
			m_noiseOffset.z = Mathf.Repeat(m_noiseOffset.z, repeat);

			repeat = 1.0f / HighFrequency;
			m_noiseOffset2.x = Mathf.Repeat(m_noiseOffset2.x, repeat);
			m_noiseOffset2.y = Mathf.Repeat(m_noiseOffset2.y, repeat);
			m_noiseOffset2.z = Mathf.Repeat(m_noiseOffset2.z, repeat);

			repeat = 1.0f / CurlFrequency;
			m_curlOffset.x = Mathf.Repeat(m_curlOffset.x, repeat);
			m_curlOffset.y = Mathf.Repeat(m_curlOffset.y, repeat);

			// Compute noise amplitudes
			m_noiseAmplitudes[0] = 1.0f;
			// Octave i gets persistence^i; with persistence 0.5 the raw weights are 1, 0.5, 0.25,
			// 0.125, summing to 1.875.
			float sum = m_noiseAmplitudes[0];
			for (int i = 1; i < m_noiseAmplitudes.Length; i++)
			{
				m_noiseAmplitudes[i] = m_noiseAmplitudes[i - 1] * noisePersistence;
				sum += m_noiseAmplitudes[i];
			}

			// Normalize
			for (int i = 0; i < m_noiseAmplitudes.Length; i++)
			{
				// Dividing by the sum makes the weights total 1, giving about 0.533, 0.267, 0.133,
				// 0.067 in the example above.
				m_noiseAmplitudes[i] /= sum;
			}
		}

		public void Add(FogVolume fogVolume)
		{
			m_fogVolumes.Add(fogVolume);
		}

		public void Remove(FogVolume fogVolume)
		{
			// Removing a volume that was never added only logs an error; the list is unchanged.
			bool found = m_fogVolumes.Remove(fogVolume);
			if (found == false)
			{
				Debug.LogError("Fog::Remove() - fogVolume not found");
			}
		}

		public void DrawFogDensity(Camera cam)
		{
			// When both fog kinds are off, no buffers are created or drawn, and DrawFog depends on
			// the buffers this method creates.
			if (!enableVolumeFog && !enableDepthFog)
			{
				return;
			}

			CreateFogDensityBuffersIfNecessary(cam);		

			// Write fog density of volumes to alpha channel
			UnityEngine.Graphics.SetRenderTarget(m_fogDensityRT);
			// Clears color to black and depth to 0 before the back faces are drawn.
			GL.Clear(true, true, Color.black, 0.0f);

			// First draw the backfaces
			m_fogDensityMaterial.SetPass(0);
			DrawVolumes();

			// Then front faces
			UnityEngine.Graphics.SetRenderTarget(m_fogDensityRT);
			// Clears depth only, so the back-face values written by pass 0 stay in the color
			// channels while the front faces get a fresh depth test.
			GL.Clear(true, false, Color.black);

			m_fogDensityMaterial.SetPass(1);
			DrawVolumes();
		}

		/// <summary>
		/// Toggles between 0 and 1 at the start of each DrawFog.
		/// </summary>
		private int m_currentBufferIndex = 0;
        /// <summary>
        /// Cycles 0 to numTemporalFrames-1 and drives the temporal sample phase.
        /// </summary>
        private int m_frameCounter = 0;

        public void DrawFog(Camera cam)
		{
			// Flipping first makes the current slot the target for this frame and leaves last
			// frame's output in the other slot.
			m_currentBufferIndex = 1 - m_currentBufferIndex;

			// Compute the fog plane rays
			ComputeFogPlaneRays(cam);

			Material fogMat = FogMaterial;

			Vector3 sunDir = SunDir();
			Vector3 sunDirWS = sunDir;
			fogMat.SetVector(m_SunLightDirectionId, new Vector4(sunDirWS.x, sunDirWS.y, sunDirWS.z, lightRayLength));

			// The light ray length is split into NumConeSamples steps; lightConeSpread rides in
			// the w component.
			Vector3 lightRayStep = sunDirWS * lightRayLength * (1.0f / NumConeSamples);
			fogMat.SetVector(m_SunLightRayStepId, new Vector4(lightRayStep.x, lightRayStep.y, lightRayStep.z, lightConeSpread));
			fogMat.SetVector(m_ConeNoise0Id, m_coneNoise[0]);
			fogMat.SetVector(m_ConeNoise1Id, m_coneNoise[1]);
			fogMat.SetVector(m_ConeNoise2Id, m_coneNoise[2]);
			fogMat.SetVector(m_ConeNoise3Id, m_coneNoise[3]);
			fogMat.SetVector(m_ConeNoise4Id, m_coneNoise[4]);
			fogMat.SetVector(m_ConeNoise5Id, m_coneNoise[5]);
			
			fogMat.SetInt(m_DebugModeId, (int)debugMode);
			fogMat.SetTexture(m_NoiseTexMainId, noiseTexMain);
			fogMat.SetTexture(m_NoiseTexMinorId, noiseTexMinor);
			fogMat.SetTexture(m_NoiseTexCurlId, noiseTexCurl);

			Matrix4x4 viewProjectionMatrix = GL.GetGPUProjectionMatrix(cam.projectionMatrix, true) * cam.worldToCameraMatrix;
			fogMat.SetMatrix(m_ViewProjectionId, viewProjectionMatrix);
			fogMat.SetMatrix(m_PrevViewProjectionMatrixId, m_prevViewProjectionMatrix);
			m_prevViewProjectionMatrix = viewProjectionMatrix;

			float curlFrequency = CurlFrequency;

			// The w component premultiplies absorption by ray length, so lightAbsorption 1 and
			// lightRayLength 2 give 2.
			fogMat.SetVector(m_CurlControlsId, new Vector4(curlFrequency, curlFrequency, CurlScale, lightAbsorption * lightRayLength));
			fogMat.SetVector(m_CurlControls2Id, new Vector4(m_curlOffset.x, m_curlOffset.y));

			// By default, assume that the density is 0.
			fogMat.SetTexture(m_FogDensityTexId, enableVolumeFog ? m_fogDensityRT : Texture2D.blackTexture);
			fogMat.SetVector(m_FogPlaneRay00Id, m_fogPlaneRay00);
			fogMat.SetVector(m_FogPlaneRay10Id, m_fogPlaneRay10);
			fogMat.SetVector(m_FogPlaneRay01Id, m_fogPlaneRay01);
			fogMat.SetVector(m_FogPlaneRay11Id, m_fogPlaneRay11);

			Vector4 fogColorWithDepthFogDensity = new Vector4(fogColor.r, fogColor.g, fogColor.b, 0.0f);
			fogMat.SetColor(m_FogColorId, fogColorWithDepthFogDensity);

			fogMat.SetVector(m_NoiseOffsetFrequency1Id, new Vector4(m_noiseOffset.x, m_noiseOffset.y, m_noiseOffset.z, BaseFrequency));
			fogMat.SetVector(m_NoiseOffsetFrequency2Id, new Vector4(m_noiseOffset2.x, m_noiseOffset2.y, m_noiseOffset2.z, HighFrequency));
			fogMat.SetVector(m_NoiseAmplitude1Id, new Vector4(m_noiseAmplitudes[0], m_noiseAmplitudes[1], m_noiseAmplitudes[2], m_noiseAmplitudes[3]));

			const float k1Div4Pi = 1.0f / (4.0f * 3.14159265f);
			Color sunColor = SunColor();

			// Ambient term: sky color plus sun color divided by 4π; a white sun of intensity 1
			// adds about 0.0796 per channel.
			Color isotropicLightTop = skyColor + sunColor * k1Div4Pi;
			fogMat.SetColor(m_IsotropicLightTopId, isotropicLightTop);
			fogMat.SetColor(m_SunLightColorId, sunColor);

			float w = scatteringAnisotropy;
			// For anisotropy 0.6 this uploads (0.64, 1.36, -1.2).
			fogMat.SetVector(m_HenyeyGreensteinId, new Vector4(1.0f - w * w, 1.0f + w * w, -2.0f * w));

			float k = scatteringAnisotropy;
			// For anisotropy 0.6 this uploads (0.6, 0.64).
			fogMat.SetVector(m_ShlickId, new Vector4(k, 1.0f - k * k));

			// The z and w components are the clip threshold and clip plus feather, each clamped to
			// [0,1]; defaults give 0.3 and 0.5, while clip 0.9 with feather 0.2 gives 0.9 and 1.0.
			Vector4 controls = new Vector4(density,
				0.0f,
				Mathf.Clamp01(noiseClip),
				Mathf.Clamp01(noiseClip + noiseFeather));
			fogMat.SetVector(m_FogControlsId, controls);
			
			m_frameCounter = (m_frameCounter + 1) % numTemporalFrames;
			// With 64 steps and 16 temporal frames this is (64, 1/64, 1024, 1/1024).
			fogMat.SetVector(m_RayParamsId, new Vector4(numRaySteps, 1.0f / numRaySteps, numRaySteps * numTemporalFrames, 1.0f / (numRaySteps * numTemporalFrames)));
			
			fogMat.SetTexture(m_PrevFogTexId, m_fogRT[1 - m_currentBufferIndex]);
			// The y component spreads the frame counter over [0,1]; with 16 frames it steps by
			// 1/15, and Max keeps the divisor at 1 when only one frame is used.
			fogMat.SetVector(m_TemporalControlsId, new Vector4(temporalAlpha,
				(m_frameCounter / (float)Mathf.Max(1, numTemporalFrames - 1)),
	                numTemporalFrames,
	                enableTemporalSampling ? 1.0f : 0.0f));


			UnityEngine.Graphics.SetRenderTarget(m_fogRT[m_currentBufferIndex]);
			// Clears color to transparent black while leaving depth untouched, then pass 0 fills
			// the whole target.
			GL.Clear(false, true, new Color(0.0f, 0.0f, 0.0f, 0.0f));

			UnityEngine.Graphics.Blit(null, m_fogRT[m_currentBufferIndex], fogMat, 0);
		}

		public void GatherFog()
		{
			RenderTexture origRT = RenderTexture.active;

			Material fogMat = FogMaterial;

			// Ensure render target is restored
			UnityEngine.Graphics.SetRenderTarget(origRT);

			// One texel of the blur buffer; all fog buffers share the density buffer's size, so
			// this matches the fog buffers too.
			float offsetX = 1.0f / m_fogBlurRT[0].width;
			float offsetY = 1.0f / m_fogBlurRT[0].height;

			int inputBufferIndex = m_currentBufferIndex;
			int outputBufferIndex = 1 - m_currentBufferIndex;

			// First pass blurs vertically from the freshly drawn fog buffer into the spare blur
			// slot.
			fogMat.SetVector(m_BlurParamsId, new Vector4(0.0f, offsetY, 0.0f, 0.0f));
			fogMat.mainTexture = m_fogRT[inputBufferIndex];
			
			UnityEngine.Graphics.SetRenderTarget(m_fogBlurRT[outputBufferIndex]);
			Blit(fogMat, 1);

			UnityEngine.Graphics.SetRenderTarget(origRT);
		
			// Second pass blurs horizontally from that spare slot back into the current blur slot,
			// where CurrentFogRT reads it.
			fogMat.SetVector(m_BlurParamsId, new Vector4(offsetX, 0.0f, 0.0f, 0.0f));
			fogMat.mainTexture = m_fogBlurRT[outputBufferIndex];

			UnityEngine.Graphics.SetRenderTarget(m_fogBlurRT[inputBufferIndex], 0);
			Blit(fogMat, 1);
		}

		/// <summary>
		/// Draws a full-target quad with UVs 0 to 1 into whatever render target is active; pushing
		/// and popping the matrix restores the caller's transforms.
		/// </summary>
		private static void Blit(Material mat, int pass)
		{
			GL.PushMatrix();
			GL.LoadOrtho();

			mat.SetPass(pass);

			GL.Begin(GL.QUADS);
			GL.TexCoord2(0.0f, 0.0f); 
			GL.Vertex3(0.0f, 0.0f, 0.1f); // BL
			GL.TexCoord2(1.0f, 0.0f); 
			GL.Vertex3(1.0f, 0.0f, 0.1f); // BR
			GL.TexCoord2(1.0f, 1.0f); 
			GL.Vertex3(1.0f, 1.0f, 0.1f); // TR
			GL.TexCoord2(0.0f, 1.0f); 
			GL.Vertex3(0.0f, 1.0f, 0.1f); // TL

			GL.End();
			GL.PopMatrix();
		}

		private void CreateFogDensityBuffersIfNecessary(Camera cam)
		{
			// Create fog render textures and depth buffers
			int downsampledWidth = cam.pixelWidth / fogDensityDownsample;
			int downsampledHeight = cam.pixelHeight / fogDensityDownsample;
			// All five targets are rebuilt together whenever the size changes, so they always
			// share one resolution.
			if ((null == m_fogDensityRT) ||
				(m_fogDensityRT.width != downsampledWidth) || (m_fogDensityRT.height != downsampledHeight))
			{
				for (int i = 0; i < m_fogRT.Length; i++)
				{
					if (m_fogRT[i] != null) m_fogRT[i].Release();
					if (m_fogBlurRT[i] != null) m_fogBlurRT[i].Release();
				}
				if (m_fogDensityRT != null) m_fogDensityRT.Release();

				m_fogRT[0] = CreateFogBuffer(downsampledWidth, downsampledHeight);
				m_fogRT[1] = CreateFogBuffer(downsampledWidth, downsampledHeight);

				m_fogBlurRT[0] = CreateFogBuffer(downsampledWidth, downsampledHeight);
				m_fogBlurRT[1] = CreateFogBuffer(downsampledWidth, downsampledHeight);

				m_fogDensityRT = CreateFogDensityBuffer(downsampledWidth, downsampledHeight);
			}
		}

		private RenderTexture CreateFogBuffer(int width, int height)
		{
			// Half-float color in linear space; clamp wrapping keeps blur taps at the edges from
			// pulling in texels from the opposite side.
			RenderTexture rt = new RenderTexture(width, height, 24, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.Linear);
			rt.name = "FogBuffer";
			rt.filterMode = FilterMode.Bilinear;
			rt.wrapMode = TextureWrapMode.Clamp;
			rt.useMipMap = false;
			return rt;
		}

		private RenderTexture CreateFogDensityBuffer(int width, int height)
		{
			// Two float channels, filled by the back-face and front-face passes of the density
			// material.
			RenderTextureFormat format = RenderTextureFormat.RGFloat;

			RenderTexture rt = new RenderTexture(width, height, 24, format);
			rt.name = "FogDensityBuffer";
			rt.filterMode = FilterMode.Bilinear;
			rt.wrapMode = TextureWrapMode.Clamp;
			rt.useMipMap = false;
			return rt;
		}

		private void DrawVolumes()
		{
			// Uses whatever pass the caller set with SetPass; volume types other than Box and
			// Sphere are skipped.
			for (int i = 0; i < m_fogVolumes.Count; i++)
			{
				FogVolume fogVolume = m_fogVolumes[i];
				if (fogVolume.type == FogVolumeType.Box)
				{
					UnityEngine.Graphics.DrawMeshNow(m_cubeMesh, fogVolume.transform.localToWorldMatrix);
				}
				else if (fogVolume.type == FogVolumeType.Sphere)
				{
					UnityEngine.Graphics.DrawMeshNow(m_sphereMesh, fogVolume.transform.localToWorldMatrix);
				}
			}
		}

		private int m_SunLightDirectionId = -1;
		private int m_SunLightRayStepId = -1;
		private int m_SunLightColorId = -1;
		private int m_DebugModeId = -1;
		private int m_ViewProjectionId = -1;
		private int m_PrevViewProjectionMatrixId = -1;
		private int m_CurlControlsId = -1;
		private int m_CurlControls2Id = -1;
		private int m_FogDensityTexId = -1;
		private int m_FogPlaneRay00Id = -1;
		private int m_FogPlaneRay10Id = -1;
		private int m_FogPlaneRay01Id = -1;
		private int m_FogPlaneRay11Id = -1;
		private int m_FogColorId = -1;
		private int m_FogControlsId = -1;
		private int m_PrevFogTexId = -1;
		private int m_NoiseTexMainId = -1;
		private int m_NoiseTexMinorId = -1;
		private int m_NoiseTexCurlId = -1;
		private int m_NoiseOffsetFrequency1Id = -1;
		private int m_NoiseOffsetFrequency2Id = -1;
		private int m_NoiseAmplitude1Id = -1;
		private int m_IsotropicLightTopId = -1;
		private int m_HenyeyGreensteinId = -1;
		private int m_ShlickId = -1;
		private int m_BlurParamsId = -1;
		private int m_RayParamsId = -1;
		private int m_TemporalControlsId = -1;
		private int m_ConeNoise0Id = -1;
		private int m_ConeNoise1Id = -1;
		private int m_ConeNoise2Id = -1;
		private int m_ConeNoise3Id = -1;
		private int m_ConeNoise4Id = -1;
		private int m_ConeNoise5Id = -1;

	    private Material m_fogDensityMaterial;
		private Vector3[] m_coneNoise;

		private Vector3 m_noiseOffset;
		private Vector3 m_noiseOffset2;
		private Vector2 m_curlOffset;
		private float[] m_noiseAmplitudes;

		// Plane rays that point to the four corners of either the near or far clip planes
		private Vector4 m_fogPlaneRay00;
		private Vector4 m_fogPlaneRay10;
		private Vector4 m_fogPlaneRay01;
		private Vector4 m_fogPlaneRay11;

		private Vector3 m_cameraDirection;

		private void ComputeFogPlaneRays(Camera cam)
		{
			// Camera direction
			Vector3 nearPos = cam.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, cam.nearClipPlane));
			// Direction through screen pixel (0,0) from the near to the far clip plane; all four
			// corner rays share this one direction.
			Vector3 farPos = cam.ScreenToWorldPoint(new Vector3(0.0f, 0.0f, cam.farClipPlane));
			m_cameraDirection = farPos - nearPos;
			m_cameraDirection.Normalize();

			// Intersect with fog plane
			Vector3 nrm = new Vector3(0.0f, 1.0f, 0.0f);
			float verticalOffset = 0.0f;
			// Horizontal plane at world height 0, facing up.
			Plane highPlane = new Plane(nrm, new Vector3(0.0f, verticalOffset, 0.0f));

			float w;
			w = cam.pixelRect.width;
			float h = cam.pixelRect.height;

			// Compute
			m_fogPlaneRay00 = ComputeFogPlaneRay(cam, 0.0f, 0.0f, highPlane);
			m_fogPlaneRay10 = ComputeFogPlaneRay(cam, w, 0.0f, highPlane);
			m_fogPlaneRay01 = ComputeFogPlaneRay(cam, 0.0f, h, highPlane);
			m_fogPlaneRay11 = ComputeFogPlaneRay(cam, w, h, highPlane);
		}

		/// <summary>
		/// Needs m_cameraDirection set first; xyz is the corner's point on the near clip plane and
		/// w is the distance d along m_cameraDirection from there to the plane.
		/// </summary>
		private Vector4 ComputeFogPlaneRay(Camera cam, float x, float y, Plane highPlane)
		{
			Vector3 rayWorldPos = cam.ScreenToWorldPoint(new Vector3(x, y, cam.nearClipPlane));

			// Compute ray from camera to the pixels: we will use this to reconstruct world position in the shader
			Ray ray = new Ray(rayWorldPos, m_cameraDirection);
			float d = 0.0f;
			// The return value is ignored, so d holds whatever Raycast writes even when it reports
			// no hit.
			highPlane.Raycast(ray, out d);
			Vector4 wsRay = new Vector4(rayWorldPos.x, rayWorldPos.y, rayWorldPos.z, d);

			return wsRay;
		}

		private Vector3 GetPlaneCorner(Vector4 ray, Vector3 camDir)
		{
			// Inverse of ComputeFogPlaneRay: origin plus direction times the stored distance gives
			// the point on the plane.
			Vector3 worldPos = new Vector3(ray.x + camDir.x * ray.w, ray.y + camDir.y * ray.w, ray.z + camDir.z * ray.w);
			return worldPos;
		}
    }
}
