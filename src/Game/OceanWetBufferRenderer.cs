/*
 * Renders a half-resolution single-channel wet and foam mask for the Ceto ocean and publishes it
 * as a global shader texture. As a serializable plain class, it relies on its owner to call
 * OnEnable first, which resolves property IDs, allocates the buffer array and builds both
 * materials. The owner then calls RenderWetBuffer once per camera frame and OnDisable to release
 * the textures. Each render recreates targets if needed and projects the level's background quad
 * onto the ocean plane for shadow globals. It then draws the wet pass into buffer 0 and ping-pongs
 * blur passes so the result ends back in buffer 0.
 */
using System;
using UnityEngine;

using Ceto;

namespace Game
{
	[Serializable]
	public class OceanWetBufferRenderer
	{
		[Range(1.0f, 2000.0f)]
		[Tooltip("Controls the influence of neighboring pixels based on depth when blurring")]
		public float blurDepthFalloff = 100.0f;

		/// <summary>
		/// These are two ping-pong targets, and index 0 holds the finished mask after
		/// RenderWetBuffer.
		/// </summary>
		public RenderTexture[] m_wetBuffers;
		private Material m_wetBufferMaterial;

		private Material m_foamBlurMaterial;
		/// <summary>
		/// Holds the view-projection of the previous RenderWetBuffer call, and its default value on
		/// the first call.
		/// </summary>
		private Matrix4x4 m_prevViewProjectionMatrix;

		// Shader property IDs
		private int m_PrevViewProjectionMatrix = -1;
		private int m_DryingAmount = -1;
		private int m_EdgeFoamAttenuation = -1;
		private int m_FoamFadeAmount = -1;
		private int m_WetBuffer = -1;
		private int m_Ceto_TORMEREN_WetMask = -1;
		private int m_Ceto_TORMEREN_ShadowParam0 = -1;
		private int m_Ceto_TORMEREN_ShadowParam1 = -1;

		private int m_BlendMaskSrc = -1;
		private int m_BlendMaskBlurred = -1;
		private int m_BlurParams = -1;
		private int m_BlurOffsets = -1;
		private int m_screenWidth;
		private int m_screenHeight;

		private Vector3 m_oceanPlaneCorner00;
		private Vector3 m_oceanPlaneCorner10;
		private Vector3 m_oceanPlaneCorner01;

		/// <summary>
		/// Seven taps from -3 to 3 pixels along x; the vertical table mirrors them along y.
		/// </summary>
		private readonly Vector4[] m_horizontalBlurOffsets = new Vector4[]
		{
			new Vector4(-3,0,0,0),
			new Vector4(-2,0,0,0),
			new Vector4(-1,0,0,0),
			new Vector4(-0,0,0,0),
			new Vector4(1,0,0,0),
			new Vector4(2,0,0,0),
			new Vector4(3,0,0,0),
		};

		private readonly Vector4[] m_verticalBlurOffsets = new Vector4[]
		{
			new Vector4(0,-3,0,0),
			new Vector4(0,-2,0,0),
			new Vector4(0,-1,0,0),
			new Vector4(0,0,0,0),
			new Vector4(0,1,0,0),
			new Vector4(0,2,0,0),
			new Vector4(0,3,0,0),
		};

		public Vector3 OceanPlaneCorner00()
		{
			return m_oceanPlaneCorner00;
		}

		public Vector3 OceanPlaneCorner10()
		{
			return m_oceanPlaneCorner10;
		}

		public Vector3 OceanPlaneCorner01()
		{
			return m_oceanPlaneCorner01;
		}

		public Vector3 OceanPlaneCorner11()
		{
			// This equals 10 + 01 - 00, the fourth corner of the parallelogram: 00 (0,0,0), 10
			// (4,0,0) and 01 (0,0,3) give (4,0,3). It is meaningful only after RenderWetBuffer has
			// set the corners.
			Vector3 corner11 = m_oceanPlaneCorner00 + (m_oceanPlaneCorner10 - m_oceanPlaneCorner00) + (m_oceanPlaneCorner01 - m_oceanPlaneCorner00);
			return corner11; 
		}
				
		public void RenderWetBuffer(Camera cam)
		{
			if( null == Ceto.Ocean.Instance )
			{
				return;
			}

			Ceto.Ocean ocean = Ceto.Ocean.Instance;

			CreateRenderTargetsIfNecessary();

			SetOceanShadowShaderParameters( cam );

			// Per-frame amounts come from per-second rates, so at 60 fps drying is 0.01/60, about
			// 0.00017.
			float dryingAmount = 0.01f * Time.deltaTime;
			float foamFade = ocean.foamFadePerSecond * Time.deltaTime;

			m_wetBufferMaterial.SetMatrix( m_PrevViewProjectionMatrix, m_prevViewProjectionMatrix );
			m_wetBufferMaterial.SetFloat( m_DryingAmount, dryingAmount );
			m_wetBufferMaterial.SetFloat( m_EdgeFoamAttenuation, ocean.edgeFoamAttenuation );
			m_wetBufferMaterial.SetFloat( m_FoamFadeAmount, foamFade );
			// The wet pass is given a black texture as _WetBuffer, not the previous mask.
			m_wetBufferMaterial.SetTexture( m_WetBuffer, Texture2D.blackTexture );

			int wetBufferIndex = 0;
			UnityEngine.Graphics.SetRenderTarget(m_wetBuffers[wetBufferIndex]);
			Blit( m_wetBufferMaterial, 0 );

			// do the blurs
			m_prevViewProjectionMatrix = cam.projectionMatrix * cam.worldToCameraMatrix;

			// Outside high quality the ocean's pass count is capped at 3, so a setting of 5 gives
			// 5 on high and 3 otherwise.
			int numBlurPasses = GameRender.OceanMaskQualityHigh ? ocean.numFoamBlurPasses : Mathf.Min( 3, ocean.numFoamBlurPasses );
			for( int i = 0; i < numBlurPasses; ++i )
			{
				Blur( wetBufferIndex );
			}

			// Set the global for the wet buffer for things like the terrain surfaces to use it
			ResourceManager.SetGlobalShaderTexture( m_Ceto_TORMEREN_WetMask, m_wetBuffers[wetBufferIndex] );
		}

		
		public void OnEnable()
		{
			m_PrevViewProjectionMatrix = Shader.PropertyToID("_PrevViewProjectionMatrix");
			m_DryingAmount = Shader.PropertyToID("_DryingAmount");
			m_EdgeFoamAttenuation = Shader.PropertyToID("_EdgeFoamAttenuation");
			m_FoamFadeAmount = Shader.PropertyToID("_FoamFadeAmount");
			m_WetBuffer = Shader.PropertyToID("_WetBuffer");
			m_Ceto_TORMEREN_WetMask = Shader.PropertyToID("Ceto_TORMEREN_WetMask");
			m_Ceto_TORMEREN_ShadowParam0 = Shader.PropertyToID("Ceto_TORMEREN_ShadowParam0");
			m_Ceto_TORMEREN_ShadowParam1 = Shader.PropertyToID("Ceto_TORMEREN_ShadowParam1");
			m_BlendMaskSrc = Shader.PropertyToID("_BlendMaskSrc");
			m_BlendMaskBlurred = Shader.PropertyToID("_BlendMaskBlurred");
			m_BlurParams = Shader.PropertyToID("_BlurParams");
			m_BlurOffsets = Shader.PropertyToID("_BlurOffsets");

			m_wetBuffers = new RenderTexture[2];

			if( null != m_wetBufferMaterial ) UnityEngine.Object.Destroy( m_wetBufferMaterial );
			if( null != m_foamBlurMaterial ) UnityEngine.Object.Destroy( m_foamBlurMaterial );
			m_wetBufferMaterial = new Material( ResourceManager.LoadShader( "Game/OceanWetBufferShader" ) );
			m_foamBlurMaterial = new Material( ResourceManager.LoadShader( "Game/OceanFoamBlur") );
		}

		public void OnDisable()
		{
			ReleaseWetBuffers();
		}

		private void CreateRenderTargetsIfNecessary()
		{
			// Rebuilds when the first buffer is missing or no longer created, or when the screen
			// size has changed since the last build.
			if( null == m_wetBuffers[0] || !m_wetBuffers[0].IsCreated() || Screen.width != m_screenWidth || Screen.height != m_screenHeight )
			{
				ReleaseWetBuffers();

				m_wetBuffers = new RenderTexture[2];
				var format = RenderTextureFormat.R8;

				for( int i = 0; i < m_wetBuffers.Length; ++i )
				{
					// half res
					int width = Screen.width/2;
					int height = Screen.height/2;
					
					m_wetBuffers[i] = new RenderTexture(width, height, 0, format, RenderTextureReadWrite.Linear);
					m_wetBuffers[i].name = "OceanWetBufferRenderTexture " + i;
					m_wetBuffers[i].filterMode = FilterMode.Bilinear;
					m_wetBuffers[i].wrapMode = TextureWrapMode.Clamp;
					m_wetBuffers[i].useMipMap = false;
				}

				m_screenWidth = Screen.width;
				m_screenHeight = Screen.height;
				
			}
		}

		private void ReleaseWetBuffers()
		{
			// Only textures that are created are released and nulled.
			for( int i = 0; i < 2; ++i )
			{
				if( null != m_wetBuffers[i] && m_wetBuffers[i].IsCreated() )
				{
					m_wetBuffers[i].Release();
					m_wetBuffers[i] = null;
				}
			}
		}

		private void Blur( int sourceBufferIndex )
		{
			Ceto.Ocean ocean = Ceto.Ocean.Instance;

			RenderTexture currentRt = RenderTexture.active;
			UnityEngine.Graphics.SetRenderTarget( currentRt );			

			// The reciprocal size turns pixel offsets into UV steps, so a 960-wide buffer gives
			// 1/960.
			float weight0 = 1.0f / m_wetBuffers[0].width;
			float weight1 = 1.0f / m_wetBuffers[0].height;

			int sourceBuffer = sourceBufferIndex;
			// The horizontal pass reads the source into the other buffer, and the vertical pass
			// reads it back into the source. One call therefore leaves its result at the index it
			// was given.
			int targetBuffer = 1 - sourceBufferIndex;
			float blurAmount = ocean.foamBlurAmount;

			m_foamBlurMaterial.SetVector( m_BlendMaskSrc, new Vector4(0,0,1,1));
			m_foamBlurMaterial.SetVector( m_BlendMaskBlurred, new Vector4(1,1,0,0));
			m_foamBlurMaterial.SetVector( m_BlurParams, new Vector4(weight0,weight1,blurAmount,blurDepthFalloff));
			m_foamBlurMaterial.SetVectorArray( m_BlurOffsets, m_horizontalBlurOffsets);

			m_foamBlurMaterial.mainTexture = m_wetBuffers[sourceBuffer];
			UnityEngine.Graphics.SetRenderTarget( m_wetBuffers[targetBuffer] );
			Blit( m_foamBlurMaterial, 0 );

			UnityEngine.Graphics.SetRenderTarget( currentRt );
			m_foamBlurMaterial.SetVector( m_BlurParams, new Vector4(weight0,weight1,blurAmount,blurDepthFalloff) );
			m_foamBlurMaterial.SetVectorArray( m_BlurOffsets, m_verticalBlurOffsets);
			m_foamBlurMaterial.mainTexture = m_wetBuffers[targetBuffer];
			UnityEngine.Graphics.SetRenderTarget( m_wetBuffers[sourceBuffer], 0 );
			Blit( m_foamBlurMaterial, 0 );
		}

		private static void Blit( Material mat, int pass )
		{
			// Draws one quad covering the 0 to 1 orthographic space with matching UVs, running the
			// given pass over the whole current target. Push and pop keep the caller's GL
			// matrices.
			GL.PushMatrix();
			GL.LoadOrtho();
			mat.SetPass( pass );
			GL.Begin( GL.QUADS );
			
			GL.TexCoord2( 0.0f, 0.0f );
			GL.Vertex3( 0.0f, 0.0f, 0.1f );
			GL.TexCoord2( 1.0f, 0.0f );
			GL.Vertex3( 1.0f, 0.0f, 0.1f );
			GL.TexCoord2( 1.0f, 1.0f );
			GL.Vertex3( 1.0f, 1.0f, 0.1f );
			GL.TexCoord2( 0.0f, 1.0f );
			GL.Vertex3( 0.0f, 1.0f, 0.1f );
			
			GL.End();
			GL.PopMatrix();
		}

		private void SetOceanShadowShaderParameters( Camera cam )
		{
			Vector3 cameraPos = cam.ScreenToWorldPoint( new Vector3( 0, 0, 0 ) );
			// This is the direction of the world-space ray through the bottom-left screen corner,
			// from depth 0 to depth 100.
			Vector3 cameraVec = cam.ScreenToWorldPoint( new Vector3( 0, 0, 100.0f ) ) - cameraPos;
			cameraVec.Normalize();

			Vector3 normal = new Vector3( 0.0f, 1.0f, 0.0f );

			Plane oceanPlane = new Plane( normal, new Vector3( 0.0f, Ceto.Ocean.Instance.level, 0.0f ) );

			Vector3 shadowQuadOrigin = LevelInfo.Instance.m_backgroundQuadOrigin;
			Vector3 shadowQuadCorner1 = LevelInfo.Instance.m_backgroundQuadOrigin + LevelInfo.Instance.m_backgroundQuadAxisX * LevelInfo.Instance.m_backgroundQuadWidth;
			Vector3 shadowQuadCorner2 = LevelInfo.Instance.m_backgroundQuadOrigin + LevelInfo.Instance.m_backgroundQuadAxisY * LevelInfo.Instance.m_backgroundQuadHeight;

			// Each background quad corner is moved 100 units back against that direction before
			// being cast along it. A corner lying up to 100 units beyond the ocean plane therefore
			// still meets it ahead of the ray origin. The three hits project the quad onto the
			// ocean along the view.
			const float rayPush = -100.0f;
			Vector3 rayOrigin  = rayPush * cameraVec;

			m_oceanPlaneCorner00 = ComputeOceanPlanePos( shadowQuadOrigin + rayOrigin, cameraVec, oceanPlane );
			m_oceanPlaneCorner10 = ComputeOceanPlanePos( shadowQuadCorner1 + rayOrigin, cameraVec, oceanPlane );
			m_oceanPlaneCorner01 = ComputeOceanPlanePos( shadowQuadCorner2 + rayOrigin, cameraVec, oceanPlane );

			Vector3 axisX = ( m_oceanPlaneCorner10 - m_oceanPlaneCorner00 ).normalized;
			Vector3 axisY = ( m_oceanPlaneCorner01 - m_oceanPlaneCorner00 ).normalized;
			// The shader globals pack the origin and axis directions in XZ only, plus the
			// reciprocal quad width and height.
			Vector4 shadowParam0 = new Vector4( m_oceanPlaneCorner00.x, m_oceanPlaneCorner00.z, axisX.x, axisX.z );
			Vector4 shadowParam1 = new Vector4( axisY.x, axisY.z, 1.0f / LevelInfo.Instance.m_backgroundQuadWidth, 1.0f / LevelInfo.Instance.m_backgroundQuadHeight );
			ResourceManager.SetGlobalShaderVector( m_Ceto_TORMEREN_ShadowParam0, shadowParam0 );
			ResourceManager.SetGlobalShaderVector( m_Ceto_TORMEREN_ShadowParam1, shadowParam1 );
		}

		private Vector3 ComputeOceanPlanePos( Vector3 rayOrigin, Vector3 rayDir, Plane plane )
		{
			Ray ray = new Ray( rayOrigin, rayDir );

			float enter = 0.0f;
			bool hit = plane.Raycast( ray, out enter );
			// Plane.Raycast gives false with enter 0 only for a ray parallel to the plane; that
			// case is logged and returns the ray origin. A crossing behind the origin gives a
			// negative enter and still yields the point where the line meets the plane.
			if( !hit && enter == 0.0f )
			{
				Debug.LogError("ComputeOceanPlanePos() - failed to find intersection with plane");
			}

			Vector3 pos = rayOrigin + enter * rayDir;
			return pos;
		}
	}
}
