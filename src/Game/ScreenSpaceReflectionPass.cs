/*
 * Keeps a half-resolution reflection texture and two square, mip-mapped glossy textures, and
 * rebuilds them whenever the screen size changes. It also publishes the reflection settings as
 * global shader values. Start must run first, because it sets the static Instance, loads the blur
 * material and fetches the camera that later calls read. GetRenderTexture_SSR and OnRenderImage
 * use the same size check, so whichever runs first after a resize rebuilds the targets.
 */
using System;
using UnityEngine;

namespace Game
{
	public class ScreenSpaceReflectionPass : MonoBehaviour
	{
		public enum ShaderDebugMode
		{
			None,
			WorldNormal,
			RayLength,
			RayDir,
			HitUV,
			CameraDir,
			MAX
		}
 
		/// <summary>
		/// Set in Start, and cleared in OnDestroy only by the instance that set it.
		/// </summary>
		public static ScreenSpaceReflectionPass Instance;
		public ShaderDebugMode shaderDebugMode;
		[Range(0, 10f)] public float glossyBlurScale = 1f;
		[Range(0.01f, 3f)] public float oceanNormalStrength = 0.5f;
		[Range(-3f, 3f)] public float heightBias = -0.1f;
		public float pixelThickness = 0.02f;
		public RenderTexture m_ssrTexture;
		/// <summary>
		/// Index 0 receives the finished blur for each mip; index 1 holds the horizontal-pass
		/// result.
		/// </summary>
		public RenderTexture[] m_glossy;

		[Header("Raycast:")]
		[Range(1, 300)] public int iterations = 20;
		public bool enableBinarySearch = true;
		[Range(0, 32)] public int binarySearchIterations = 20;
		[Range(1, 64)] public int pixelStride = 1;
		public float pixelStrideZCutoff = 100;
		public float pixelZSizeOffset = 0.1f;
		public float maxRayDistance = 10.0f;
		[Range(0.01f, 10f)] public float coneTraceBlurScale = 1f;
		[Range(0.01f, 2f)] public float coneTraceFadeAmount = 1f;

		[Header("Reflection Fading:")]
		[Range(0, 1f)] public float screenEdgeFadeStart = 0.75f; 
		[Range(0, 1f)] public float eyeFadeStart;
		[Range(0, 1f)] public float eyeFadeEnd = 1f;
		/// <summary>
		/// The shader buffer size is the camera pixel size divided by ssrDownsample + 1, so 0 means
		/// full size.
		/// </summary>
		[Range(0, 4)] public int ssrDownsample;
		
		private Material m_glossyBlurMaterial;
		private Camera m_camera;
		private int m_screenWidth;
		private int m_screenHeight;

		public RenderTexture GetRenderTexture_SSR()
		{
			// Rebuilds when the texture is missing, its GPU resource is gone, or the screen size
			// differs from the recorded one.
			if ( m_ssrTexture == null || !m_ssrTexture.IsCreated() || (Screen.width != m_screenWidth || Screen.height != m_screenHeight)  )
			{
				CreateRenderTargets(Screen.width, Screen.height);
			}

			return m_ssrTexture;
		}

		public void SetShaderParameters_SSR()
		{
			Vector3 cameraUpVector = new Vector3(0,1,0);
			cameraUpVector = m_camera.worldToCameraMatrix.MultiplyVector(cameraUpVector);

			// Reflects view-space +Z about the camera-space up vector; with an untilted camera, up
			// is (0,1,0) and the result stays (0,0,1).
			Vector3 v = Vector3.Reflect(new Vector3(0f, 0f, 1f), cameraUpVector);

			// m_glossy[0] is null until CreateRenderTargets has run.
			ResourceManager.SetGlobalShaderTexture("SSR_SceneTexture", m_glossy[0]);
			if( Ceto.Ocean.Instance != null )
				ResourceManager.SetGlobalShaderTexture("SSR_EnvCubeMap", Ceto.Ocean.Instance.environmentCubemap);

			ResourceManager.SetGlobalShaderMatrix("SSR_ViewProjectionMatrix", m_camera.projectionMatrix * m_camera.worldToCameraMatrix);

			//Buffer parameters
			int d = ssrDownsample + 1;
			// Example: 1920 pixels with ssrDownsample 2 gives d = 3 and a width of 640; integer
			// division drops any remainder.
			int bufferWidth = m_camera.pixelWidth / d;
			int bufferHeight = m_camera.pixelHeight / d;

			ResourceManager.SetGlobalShaderVector( "SSR_Params0", 
				new Vector4( 
					    binarySearchIterations,
						enableBinarySearch == false? 0 : 1,
						pixelStride,
						pixelStrideZCutoff
				)
			);

			ResourceManager.SetGlobalShaderVector( "SSR_Params1", 
				new Vector4(
						maxRayDistance,
						screenEdgeFadeStart,
						eyeFadeStart,
						eyeFadeEnd
				)
			);

			// Sends the reciprocal with the count, so 20 iterations gives 20 and 0.05.
			ResourceManager.SetGlobalShaderVector( "SSR_Params2", 
				new Vector4(
                        iterations,
						(1f / iterations),
						0f,
						0f
				)
			);

			ResourceManager.SetGlobalShaderVector( "SSR_Params3", 
				new Vector4(
						oceanNormalStrength,
						heightBias,
						pixelThickness,
                		0f
				)
			);
			ResourceManager.SetGlobalShaderVector("SSR_BufferSize", 
				new Vector4(
                        bufferWidth,
                        bufferHeight,
						(1f / bufferWidth),
						(1f / bufferHeight)
				)
			);

			ResourceManager.SetGlobalShaderVector("SSR_ViewSpaceReflectVector", v);
			ResourceManager.SetGlobalShaderVector("SSR_CameraDir", m_camera.transform.forward);
			ResourceManager.SetGlobalShaderInt("SSR_DebugMode", (int)shaderDebugMode);
		}

		void OnRenderImage( RenderTexture source, RenderTexture destination )
		{
			if (m_ssrTexture == null || !m_ssrTexture.IsCreated() || (Screen.width != m_screenWidth || Screen.height != m_screenHeight))
			{
				CreateRenderTargets(Screen.width, Screen.height);
			}

			ResourceManager.SetGlobalShaderTexture("Ceto_OEI_SSRTexture", m_ssrTexture);

			UnityEngine.Graphics.Blit(source, destination);
		}

		private void BlurGlossy(RenderTexture source)
		{
			int numMipMaps = NumMipMaps(m_glossy[0]);

			RenderTexture temp = RenderTexture.active;

			for (int i = 0; i < numMipMaps; ++i)
			{
				UnityEngine.Graphics.SetRenderTarget(temp);

				// The horizontal pass reads the level above, so i = 3 samples mip 2 and writes mip
				// 3 of m_glossy[1]; at i = 0 it reads the source.
				int mipLevel2 = i != 0 ? i - 1 : 0;

				//Horizontal pass
				float pixelWidth = 1f / (m_glossy[0].width >> mipLevel2);
				float pixelHeight = 1f / (m_glossy[0].width >> mipLevel2);
				m_glossyBlurMaterial.SetVector("_BlurParams", new Vector4(pixelWidth, pixelHeight, mipLevel2, glossyBlurScale));
				//on the first pass we use the scene texture
				if (i == 0)
				{
					m_glossyBlurMaterial.mainTexture = source;
				}
				else
				{
					//from here on we use the previous level of the glossy texture
					m_glossyBlurMaterial.mainTexture = m_glossy[0];
				}
				//render to mip level i from the buffer
				UnityEngine.Graphics.SetRenderTarget(m_glossy[1], i);
				Blit(m_glossyBlurMaterial, 0);//blur horizontal

				//Vertical pass
				UnityEngine.Graphics.SetRenderTarget(temp);
				// The vertical pass reads the horizontal result at the same level i, so its texel
				// size uses level i.
				pixelWidth = 1f / (m_glossy[0].width >> i);
				pixelHeight = 1f / (m_glossy[0].width >> i);
				m_glossyBlurMaterial.SetVector("_BlurParams", new Vector4(pixelWidth, pixelHeight, i, glossyBlurScale));
				m_glossyBlurMaterial.mainTexture = m_glossy[1];

				//render to mip level i
				UnityEngine.Graphics.SetRenderTarget(m_glossy[0], i);
				Blit(m_glossyBlurMaterial, 1);//blur vertical
			}
		}

		//render a quad
		private static void Blit( Material mat, int pass)
		{
			// LoadOrtho maps 0..1 onto the current target, so the quad covers it fully; PushMatrix
			// and PopMatrix restore the caller's matrices.
			GL.PushMatrix();
			GL.LoadOrtho();
			mat.SetPass(pass);
			GL.Begin(GL.QUADS);
			GL.TexCoord2(0, 0);
			GL.Vertex3(0, 0, 0.1f);
			GL.TexCoord2(1, 0);
			GL.Vertex3(1, 0, 0.1f);
			GL.TexCoord2(1, 1);
			GL.Vertex3(1, 1, 0.1f);
			GL.TexCoord2(0, 1);
			GL.Vertex3(0, 1, 0.1f);
			GL.End();
			GL.PopMatrix();
		}

		private int NumMipMaps(RenderTexture rt)
		{
			int miplevel = 0;
			// Counts halvings down to 1, so width 512 gives 512, 256, ..., 1, which is 10 levels;
			// only the width is read.
			for (int i = rt.width; i >= 1; i >>= 1)
			{
				++miplevel;
			}

			return miplevel;
		}

		private void Start()
		{
			Instance = this;

			m_glossy = new RenderTexture[2];

			m_glossyBlurMaterial = new Material(ResourceManager.LoadShader("Game/SSR_BlurMips"));

			// Requires a Camera on the same object, because SetShaderParameters_SSR dereferences
			// it.
			m_camera = this.GetComponent<Camera>();
		}

		void OnDestroy()
		{
			if (Instance == this)
				Instance = null;

			ReleaseTexture(m_ssrTexture);
			if (m_glossy != null)
			{
				ReleaseTexture(m_glossy[0]);
				ReleaseTexture(m_glossy[1]);
			}

			ComponentUtils.NullOutObjectReferences(this);
		}

		private void CreateRenderTargets(int screenWidth, int screenHeight)
		{
			if (m_ssrTexture && m_ssrTexture.IsCreated())
			{
				m_ssrTexture.Release();
			}

			if (m_glossy != null && null != m_glossy[0] && m_glossy[0].IsCreated())
			{
				m_glossy[0].Release();
			}

			if (m_glossy != null && null != m_glossy[1] && m_glossy[1].IsCreated())
			{
				m_glossy[1].Release();
			}

			// Example: 1920x1080 gives a 960x540 SSR texture and a glossy size of
			// NextPowerOfTwo(480) = 512.
			int size = screenWidth / 2;
			int h = screenHeight / 2;

			//first render target, scene
			m_ssrTexture = new RenderTexture(size, h, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
			m_ssrTexture.name = "SsrRenderTexture";
			m_ssrTexture.filterMode = FilterMode.Bilinear;
			m_ssrTexture.wrapMode = TextureWrapMode.Clamp;
			m_ssrTexture.useMipMap = false;
			m_ssrTexture.autoGenerateMips = false;

			// glossy
			m_glossy = new RenderTexture[2];
			int glossSize = Mathf.NextPowerOfTwo(size / 2);
			m_glossy[0] = CreateGlossyRenderTexture(glossSize);
			m_glossy[1] = CreateGlossyRenderTexture(glossSize);

			// Recorded last, so the size check stops triggering only after all the targets exist.
			m_screenWidth = screenWidth;
			m_screenHeight = screenHeight;
		}

		private static void ReleaseTexture(RenderTexture rt)
		{
			if (rt == null)
				return;
			rt.Release();
			Destroy(rt);
		}

		private RenderTexture CreateGlossyRenderTexture(int size)
		{
			RenderTexture rt = new RenderTexture(size, size, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
			rt.name = "SsrGlossyRenderTexture";
			rt.filterMode = FilterMode.Trilinear;
			rt.wrapMode = TextureWrapMode.Clamp;
			rt.useMipMap = true;
			rt.autoGenerateMips = false;
			return rt;
		}

	}
}
