/*
 * Singleton that collects every ParallaxLayer beneath it. On each late update it scrolls them by
 * the point where the main camera's screen centre meets the ground. That point is split along the
 * camera's right and up directions, both flattened onto the ground, so each layer scrolls
 * horizontally and vertically at its own rates. It also runs in the editor.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;
using Onyx;

[ExecuteInEditMode]
public class ParallaxManager : Onyx.SingletonBehavior<ParallaxManager> 
{
	
	private Camera m_mainCamera;
	
	private List<ParallaxLayer> m_layers = new List<ParallaxLayer>();
	
	public List<ParallaxLayer> Layers
	{
		get
		{
			return m_layers;
		}
	}
	
	[Range(0, 20)]
	public int _BackgroundBlurRadius;
	public const int k_BlurResolution = 1920;
	
	protected override void OnyxAwake()
	{
		base.OnyxAwake();
		
		m_mainCamera = OnyxMainCamera.MainCamera;
		
		m_layers.Clear();
		m_layers.AddRange(GetComponentsInChildren<ParallaxLayer>(true));
		for(int i = 0; i < m_layers.Count; ++i)
		{
			// Outside play mode every layer is deactivated, whatever its StartVisible setting.
			bool visbile = Application.isPlaying && m_layers[i].StartVisible;
			if (m_layers[i].gameObject.activeSelf != visbile)
			{
				m_layers[i].gameObject.SetActive(visbile);
			}
		}
	}
	
	protected override void OnyxLateUpdate()
	{
		base.OnyxLateUpdate();
		
		UpdateParallaxLayers();
	}
	
#region Public Methods

	public GameObject AddParallaxLayer()
	{
		GameObject obj = new GameObject("Layer " + (m_layers.Count + 1));
		ParallaxLayer parallaxLayer = obj.AddComponent<ParallaxLayer>();
		obj.AddComponent<InstanceID>();
		obj.transform.parent = transform;
		// The name uses the count before adding, so a layer added to two existing ones is named
		// "Layer 3".
		m_layers.Add(parallaxLayer);
		return obj;
	}

	public GameObject RemoveParallaxLayer(int layerIndex)
	{
		if ((layerIndex < 0) || (layerIndex >= m_layers.Count))
			return null;
		
		ParallaxLayer pl = m_layers[layerIndex];		
		m_layers.RemoveAt(layerIndex);
		// The layer is only taken out of the list; its GameObject is neither destroyed nor
		// detached here.
		return pl.gameObject;
	}
	
	public void Prune()
	{
		// Walks backwards so RemoveAt does not shift entries not yet checked; the null test also
		// catches layers that have been destroyed.
		for (int pp = m_layers.Count - 1; pp >= 0; --pp)
		{
			if (m_layers[pp] == null)
			{
				m_layers.RemoveAt(pp);
			}
		}		
	}
#endregion
	
#region Private Methods

	public void UpdateParallaxLayers()
	{
		if (m_mainCamera != null && CameraControl.Instance != null)
		{
			Vector3 screenCenter = CameraControl.Instance.ProjectScreenCenterToGroundPlane(m_mainCamera);
			
			Vector3 cameraX = m_mainCamera.transform.right;
			// Flattening before normalizing keeps the offsets on the ground plane. A camera
			// looking level has a vertical up vector, which flattens to zero and yields no
			// vertical offset.
			cameraX.y = 0;
			cameraX.Normalize();
			
			Vector3 cameraY = m_mainCamera.transform.up;
			cameraY.y = 0;
			cameraY.Normalize();
			
			Vector3 horizontalOffset = Vector3.Project(screenCenter, cameraX);
			Vector3 verticalOffset = Vector3.Project(screenCenter, cameraY);
			
			for(int i = 0; i < m_layers.Count; ++i)
			{
				m_layers[i].UpdatePosition(horizontalOffset, verticalOffset);
			}
		}
	}
#endregion

}
