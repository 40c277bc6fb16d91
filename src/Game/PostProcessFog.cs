/*
 * A camera component that composites volumetric and depth fog over the frame. A Fog object hands
 * itself over through RegisterFog. Each frame, OnRenderImage runs the fog's density, draw and
 * gather passes. It then sets the depth and vertical fog shader parameters from the streamed
 * ground frustum and blits the scene through the fog material. Without an active fog, the frame is
 * copied unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using Onyx;
using Math = System.Math;


namespace Game
{
	[RequireComponent(typeof(Camera))]
	public class
	PostProcessFog : MonoBehaviour
	{
		private static PostProcessFog	s_instance;

		public static PostProcessFog
		Instance { get { return s_instance; } }

		// **********************************************************

		Fog						m_fog;
		Camera					m_camera;
		PostProcessingBehaviour m_postProcessingBehaviour;

		// **********************************************************

		void
		Awake()
		{
			// Both Awake and Start assign the singleton, so the last instance to run either one
			// wins, and duplicates are not checked.
			s_instance = this;
		}

		// **********************************************************

		void
		Start()
		{
			s_instance = this;
			m_camera = GetComponent<Camera>();
			m_postProcessingBehaviour = GetComponent<PostProcessingBehaviour>();
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
		}

		// **********************************************************

		public void
		RegisterFog(Fog fog)
		{
			// Passing null clears the fog, so later frames fall through to the plain copy in
			// OnRenderImage.
			m_fog = fog;
			if (m_fog != null)
			{
				if (m_fog.noiseTexMain)
					m_fog.noiseTexMain.filterMode = FilterMode.Bilinear;
				if (m_fog.noiseTexMinor)
					m_fog.noiseTexMinor.filterMode = FilterMode.Bilinear;
			}
		}

		// **********************************************************

		void
		OnPreRender()
		{
			if (m_postProcessingBehaviour && m_postProcessingBehaviour.profile)
				m_postProcessingBehaviour.profile.antialiasing.enabled = (RenderTargets.Current.Samples == 1);
		}

		// **********************************************************

		void
		OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			// The incoming source is replaced, so the frame is always read from the current render
			// target's color map.
			source = RenderTargets.Current.ColorMap;

			if (null == m_fog || !m_fog.isActiveAndEnabled)
			{
				UnityEngine.Graphics.Blit(source, destination);
				return;
			}

			// These three passes run in this order and leave the result in CurrentFogRT, which
			// both paths below read.
			m_fog.DrawFogDensity(m_camera);
			m_fog.DrawFog(m_camera);
			m_fog.GatherFog();

			if (m_fog.debugShowFog)
			{
				UnityEngine.Graphics.Blit(m_fog.CurrentFogRT, destination);
				return;
			}

			var mat = m_fog.FogMaterial;
			SetDepthFogShaderParameters();
			mat.SetTexture("_FogVolumeTex", m_fog.CurrentFogRT);
			mat.SetInt("_DebugModeUpSample", (int)m_fog.debugModeUpsample);
			// Pass 2 of the fog material blends CurrentFogRT and the depth and vertical fog over
			// the scene.
			UnityEngine.Graphics.Blit(source, destination, mat, 2);
		}

		// **********************************************************

		void
		SetDepthFogShaderParameters()
		{
			var mat = m_fog.FogMaterial;
			var grender = GameRender.Instance;

			// Do most of the computation on the CPU, GPU gets cranky allocating the extra variables.
			Vector3 camDirection = grender.GetCameraDirection();
			var streamTile = grender.GetStreamTileManager();
			Vector3 frustumGroundFar = streamTile.GetFrustumGroundPos00();
			Vector3 frustumGroundNear = streamTile.GetFrustumGroundPos10();
			Vector3 frustumGroundLeft = streamTile.GetFrustumGroundPos01();
			Vector3 frustumGroundRight = streamTile.GetFrustumGroundPos11();
			// One midpoint lies between ground points 00 and 10, the other between 01 and 11.
			// Their distance divided by zoom gives the width; for example, a distance of 40 at
			// zoom 2 gives 20.
			Vector3 cameraPosition = Vector3.Lerp(frustumGroundFar, frustumGroundNear, 0.5f);
			Vector3 frustumCenter = Vector3.Lerp(frustumGroundLeft, frustumGroundRight, 0.5f);
			float frustumHorizontalWidth = (frustumCenter - cameraPosition).magnitude;
			var orthoSettings = grender.GetSyncCameraOrthoSettings();
			float zoomLevel = orthoSettings.GetZoomLevel();
			frustumHorizontalWidth /= zoomLevel;

			// Pass things on the the depth material to do the actual computation.
			float minFogDensity = m_fog.enableDepthFog ? m_fog.minDepthFogDensity : 0.0f;
			float depthFogDensity = m_fog.enableDepthFog ? m_fog.depthFogDensity : 0.0f;
			// The w component stores a reciprocal so the shader can multiply. A range of 0.5 with
			// a width of 20 gives 1/10 = 0.1, and a zero range or width gives infinity.
			var depthFogControls = new Vector4(m_fog.depthFogFalloff, minFogDensity, depthFogDensity, 1.0f / (m_fog.depthFogRange * frustumHorizontalWidth));

			mat.SetVector("_DepthFogControls", depthFogControls);
			// Alpha carries the depth fog enable flag as 1 or 0.
			mat.SetVector("_DepthFogColor", new Vector4(m_fog.depthFogColor.r, m_fog.depthFogColor.g, m_fog.depthFogColor.b, m_fog.enableDepthFog ? 1.0f : 0.0f));
			float verticalFogDensity = m_fog.enableVerticalFog ? m_fog.verticalFogDensity : 0.0f;
			var verticalFogControls = new Vector4(m_fog.verticalBase, 1.0f / m_fog.verticalFogHeightRange, verticalFogDensity, m_fog.verticalFogPower);
			
			mat.SetVector("_VerticalFogControls", verticalFogControls);

			// The view direction is flattened onto the XZ plane. A camera looking straight down
			// gives a zero vector, which Normalize leaves at zero.
			Vector2 camDirection2D = new Vector2(camDirection.x, camDirection.z);
			camDirection2D.Normalize();
			var camPosAndDirection2D = new Vector4(cameraPosition.x, cameraPosition.z, camDirection2D.x, camDirection2D.y);
			mat.SetVector("_CamPosAndDirection2D", camPosAndDirection2D);
		}

		// **********************************************************

		Vector3
		ComputeFrustumPosition(Vector4 frustumEdge, float cameraDepth)
		{
			var cameraPos = new Vector3(frustumEdge.x, frustumEdge.y, frustumEdge.z);

			// Only xyz of frustumEdge is used, offset cameraDepth units along the camera's
			// direction.
			Vector3 framePos = cameraPos + cameraDepth * GameRender.Instance.GetCameraDirection();
			return framePos;
		}

		// **********************************************************

		Vector2
		GetVectorFromAngle(float degrees)
		{
			Vector2 direction;
			// Turns degrees into a unit vector on the XY plane, so 90 gives roughly (0, 1).
			direction.x = (float)Math.Cos(degrees * Mathf.Deg2Rad);
			direction.y = (float)Math.Sin(degrees * Mathf.Deg2Rad);
			return direction;
		}
	}
}
