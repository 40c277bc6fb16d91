/*
 * Writes WorldScale and WorldBias into the renderer's material once, at Start; later changes to
 * either field are not applied.
 */
using Game;
using Onyx;
using System;
using UnityEngine;

public class TranslucentSettings : MonoBehaviour
{
	[Tooltip("Biases object thickness Gradient lookup"), Range(-1f, 1.0f)]
	public float  WorldBias = 0.0f;
	[Tooltip("Scales object thickness to the Gradient"), Range(0.0f, 10.0f)]
	public float  WorldScale = 1.0f;
	
	private int m_WorldScaleId = -1;
	private int m_WorldBiasId = -1;
	
	/// <summary>
	/// Reading r.material gives this renderer its own material instance, so other objects sharing
	/// the material keep their values.
	/// </summary>
	private void UpdateMaterial()
	{
		Renderer r = GetComponent<Renderer>();
		if(r)
		{
			Material material = r.material;
			if(material)
			{
				material.SetFloat(m_WorldScaleId, WorldScale);
				material.SetFloat(m_WorldBiasId, WorldBias);
			}
		}
	}
	void Start()
	{
		// The IDs must be set before UpdateMaterial runs, or the floats would be written with ID
		// -1.
		m_WorldScaleId = Shader.PropertyToID("_WorldScale");
		m_WorldBiasId = Shader.PropertyToID("_WorldBias");
		
		UpdateMaterial();
	}
}
